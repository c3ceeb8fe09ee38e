using UnityEngine;
using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Saved values through PlayerPrefs, the MD5 names of saved files, and a reversible encoding (hex
/// of the UTF-8 bytes) that keeps any text safe as a file name.
/// </summary>
public static class Codec
{
	public static string LoadString(string key)
	{
		return PlayerPrefs.GetString(key);
	}

	public static int LoadInt(string key)
	{
		return PlayerPrefs.GetInt(key);
	}

	public static float LoadFloat(string key)
	{
		return PlayerPrefs.GetFloat(key);
	}

	public static void SetValue(string key, string value)
	{
		PlayerPrefs.SetString(key, value);
	}

	public static void SetValue(string key, int value)
	{
		PlayerPrefs.SetInt(key, value);
	}

	public static void SetValue(string key, float value)
	{
		PlayerPrefs.SetFloat(key, value);
	}

	/// <summary>
	/// Lower-case hex MD5 of the UTF-8 text.
	/// </summary>
	public static string StringToMD5Hash(string text)
	{
		return Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(text)));
	}

	public static string Encode(string text)
	{
		return Convert.ToHexStringLower(Encoding.UTF8.GetBytes(text));
	}

	/// <summary>
	/// Throws FormatException when the text is not an even run of hex digits.
	/// </summary>
	public static string Decode(string text)
	{
		return Encoding.UTF8.GetString(Convert.FromHexString(text));
	}
}
