/*
 * Static wrappers that pass each call straight through to System.IO.Directory for existence
 * checks, creation and pattern-based file listing.
 */
using UnityEngine;
public class DirectoryHelper
{
public static bool DirectoryExists(string path)
{
return System.IO.Directory.Exists(path);
}

public static void CreateDirectory(string path)
{
System.IO.Directory.CreateDirectory(path);
}

public static string[] GetFiles(string path, string pattern)
{
return System.IO.Directory.GetFiles(path, pattern);
}
}
