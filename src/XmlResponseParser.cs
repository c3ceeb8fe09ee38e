using System;
using System.Text;

/// <summary>
/// Reads the song list the server sends: Base64 of the text XOR-ed with the key's UTF-8 bytes,
/// the key repeated.
/// </summary>
public class XmlResponseParser
{
	/// <summary>
	/// Data that is not Base64 gives an empty result.
	/// </summary>
	public void Decrypt(string data, string key, out string result)
	{
		byte[] bytes;
		try
		{
			bytes = Convert.FromBase64String(data.Trim());
		}
		catch (FormatException)
		{
			result = string.Empty;
			return;
		}
		byte[] keyBytes = Encoding.UTF8.GetBytes(key);
		for (int i = 0; i < bytes.Length; i++)
		{
			bytes[i] ^= keyBytes[i % keyBytes.Length];
		}
		result = Encoding.UTF8.GetString(bytes);
	}
}
