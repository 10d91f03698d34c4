using System;
using System.Security.Cryptography;
using System.Text;

namespace DralaNor.Classes.Utils;

/// <summary>
/// AES encryption of short texts with a key derived (SHA-256) from the given string. The result is
/// Base64 of a random IV followed by the cipher text.
/// </summary>
public static class ELNELORCrypto
{
	public static string Encrypt(string text, string key)
	{
		using Aes aes = Aes.Create();
		aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(key));
		byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(text), aes.IV);
		byte[] result = new byte[aes.IV.Length + cipher.Length];
		aes.IV.CopyTo(result, 0);
		cipher.CopyTo(result, aes.IV.Length);
		return Convert.ToBase64String(result);
	}

	public static string Decrypt(string encryptedText, string key)
	{
		byte[] data = Convert.FromBase64String(encryptedText);
		using Aes aes = Aes.Create();
		aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(key));
		byte[] text = aes.DecryptCbc(data.AsSpan(16), data.AsSpan(0, 16));
		return Encoding.UTF8.GetString(text);
	}
}
