/*
 * Static helpers for paths, XML persistence and file hashing: serialize and deserialize round-trip
 * any XmlSerializer-compatible type through a file, getFiles lists a whole directory tree, and
 * hash fingerprints one file's contents.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Xml.Serialization;

namespace Launcher
{
  public static class Help
  {
    public static string Combine(string path, string file)
    {
      return Path.Combine(path, file);
    }

    public static void serialize<T>(T value, string path)
    {
      // Creates or overwrites the file at path; disposing the writer flushes it before the method
      // returns.
      using (StreamWriter writer = new StreamWriter(path))
        new XmlSerializer(typeof(T)).Serialize(writer, value);
    }

    // Null (default) when the file is absent or does not hold XML of that type.
    public static T deserialize<T>(string path)
    {
      if (!File.Exists(path))
        return default(T);
      // Only InvalidOperationException, which XmlSerializer raises for malformed or mismatched
      // XML, is caught; I/O errors such as a locked file still propagate.
      try
      {
        using (StreamReader reader = new StreamReader(path))
          return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
      }
      catch (InvalidOperationException)
      {
        return default(T);
      }
    }

    public static string[] getFiles(DirectoryInfo directory)
    {
      // Returns full paths, including files in every nested subdirectory.
      return Directory.GetFiles(directory.FullName, "*", SearchOption.AllDirectories);
    }

    // MD5 of the file's bytes in lower-case hex.
    public static string hash(string path)
    {
      using (MD5 md5 = MD5.Create())
      using (FileStream stream = File.OpenRead(path))
        return BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", "").ToLowerInvariant();
    }
  }
}
