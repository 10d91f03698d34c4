/*
 * Builds an ImageSource whose stream is downloaded in full from a URL into memory each time the
 * stream is requested.
 */
using System.Net;
using Microsoft.Maui.Controls;

namespace DralaNor.Classes.Utils;

public class ImageSourceFactory
{
	/// <summary>
	/// Nothing is fetched here, so a download failure surfaces only when the stream is opened.
	/// </summary>
	internal static ImageSource GetImageSourceWithURL(string _url)
	{
		if (DeviceInfo.Platform == DevicePlatform.Android)
		{
			return ImageSource.FromStream(
				() => { using var webClient = new WebClient(); return new MemoryStream(webClient.DownloadData(_url)); }
			);
		}
		return ImageSource.FromStream(
			() => { using var webClient = new WebClient(); return new MemoryStream(webClient.DownloadData(_url)); }
		);
	}
}
