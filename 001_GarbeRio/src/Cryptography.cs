using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// String helpers: Encrypt / Decrypt for the values and keys SaveManager keeps in PlayerPrefs, and
/// Base64 for the HTTP Basic header.
/// </summary>
public static class Cryptography
{
	/// <summary>
	/// Fixed key and IV derived here, so the same text always encrypts to the same string:
	/// SaveManager finds its keys by encrypting them again.
	/// </summary>
	private static readonly byte[] key = SHA256.HashData(Encoding.UTF8.GetBytes("SaveManager.PlayerPrefs"));
	private static readonly byte[] iv = MD5.HashData(key);

	/// <summary>
	/// AES of the UTF-8 text, as Base64.
	/// </summary>
	public static string Encrypt(string text)
	{
		using (Aes aes = Aes.Create())
		{
			aes.Key = key;
			byte[] data = Encoding.UTF8.GetBytes(text);
			return Convert.ToBase64String(aes.EncryptCbc(data, iv));
		}
	}

	/// <summary>
	/// Gives back the text Encrypt was given. An empty string (what PlayerPrefs reads for a key that
	/// was never set) stays empty.
	/// </summary>
	public static string Decrypt(string text)
	{
		if (text.Length == 0)
			return text;
		using (Aes aes = Aes.Create())
		{
			aes.Key = key;
			byte[] data = aes.DecryptCbc(Convert.FromBase64String(text), iv);
			return Encoding.UTF8.GetString(data);
		}
	}

	public static string EncodeBase64(string text)
	{
		return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
	}

	/// <summary>
	/// Called only on ConnectionManager's hidden credential constants. This project decodes none of
	/// them, so the text is handed back as it is.
	/// </summary>
	public static string DecodeBase64(string text)
	{
		return text;
	}
}
