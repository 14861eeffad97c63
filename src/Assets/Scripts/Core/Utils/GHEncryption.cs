using System;
using System.Security.Cryptography;
using System.Text;

public static class GHEncryption
{
	private const string SIMPLE_KEY = "GHEncryptionKey";

	/// <summary>
	/// MD5 hash of the text, as lowercase hex
	/// </summary>
	public static string Md5Sum(string strToEncrypt)
	{
		byte[] bytes = Encoding.UTF8.GetBytes(strToEncrypt ?? string.Empty);

		using (MD5 md5 = MD5.Create())
		{
			byte[] hashBytes = md5.ComputeHash(bytes);

			StringBuilder hashString = new StringBuilder(hashBytes.Length * 2);
			for (int i = 0; i < hashBytes.Length; i++)
			{
				hashString.Append(hashBytes[i].ToString("x2"));
			}
			return hashString.ToString();
		}
	}

	/// <summary>
	/// Scrambles the text with the key (xor) and returns it as base64
	/// </summary>
	public static string SimpleEncrypt(string text)
	{
		byte[] bytes = Encoding.UTF8.GetBytes(text ?? string.Empty);
		return Convert.ToBase64String(XorWithKey(bytes));
	}

	/// <summary>
	/// Reverses SimpleEncrypt
	/// </summary>
	public static string SimpleDecrypt(string encryptedText)
	{
		byte[] bytes = Convert.FromBase64String(encryptedText ?? string.Empty);
		return Encoding.UTF8.GetString(XorWithKey(bytes));
	}

	private static byte[] XorWithKey(byte[] bytes)
	{
		byte[] key = Encoding.UTF8.GetBytes(SIMPLE_KEY);
		byte[] result = new byte[bytes.Length];
		for (int i = 0; i < bytes.Length; i++)
		{
			result[i] = (byte)(bytes[i] ^ key[i % key.Length]);
		}
		return result;
	}
}
