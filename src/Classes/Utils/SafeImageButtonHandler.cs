#if ANDROID
using Google.Android.Material.ImageView;
using Microsoft.Maui.Handlers;

namespace DralaNor.Classes.Utils;

public class SafeImageButtonHandler : ImageButtonHandler
{
	/// <summary>
	/// Disconnecting an already-disposed native view throws; only that exception is swallowed here.
	/// </summary>
	protected override void DisconnectHandler(ShapeableImageView platformView)
	{
		try
		{
			base.DisconnectHandler(platformView);
		}
		catch (ObjectDisposedException) { }
	}
}
#endif
