/*
 * Static wrappers over System.IO.File for checking, reading, writing and deleting whole files.
 * Each call forwards its arguments unchanged, so exceptions and overwrite behaviour are exactly
 * those of System.IO.File.
 */
using UnityEngine;
using System.IO;

public class FileHelper
{
public static bool FileExists(string file)
{
return System.IO.File.Exists(file);
}

public static string ReadAllText(string file)
{
return System.IO.File.ReadAllText(file);
}

public static byte[] ReadAllBytes(string file)
{
return System.IO.File.ReadAllBytes(file);
}

public static void WriteAllBytes(string file, byte[] data)
{
System.IO.File.WriteAllBytes(file, data);
}

public static void WriteAllText(string file, string data)
{
System.IO.File.WriteAllText(file, data);
}

public static void DeleteFile(string file)
{
System.IO.File.Delete(file);
}
}
