/*
 * Builds, merges and compares XML manifests that pair each file under the launcher's folder with a
 * hash, using the Help class for serialization and hashing. create sets the header fields and,
 * when full, scans and hashes the folder and saves the result beside the executable. rehash merges
 * two manifests from the startup folder and carries older hashes into the target's history.
 * compare checks records against targets, which the caller fills first and which is not
 * serialized. Matched entries are removed from targets, so afterward it holds only the unlisted
 * ones.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace Launcher
{
  public class Index
  {
    public string title;
    public string subtitle;
    public string text;
    public string execute;
    public string command;
    public string mode;
    public bool safe;
    public List<string> mirrors = new List<string>();
    public List<string> excludes = new List<string>();
    public List<Record> records = new List<Record>();
    /// <summary>
    /// Kept out of the XML. compare removes entries from this list as it matches them.
    /// </summary>
    [XmlIgnore]
    public List<Record> targets = new List<Record>();

    public class Record
    {
      public string hash = "";
      /// <summary>
      /// Earlier hashes of the same target, gathered by rehash. In safe mode, compare reports a
      /// change only when the present hash is one of these.
      /// </summary>
      public List<string> hashes = new List<string>();
      public string mode = "444";
      public string target = "";
      public List<string> sources = new List<string>();

      public Record()
      {
      }

      public Record(string hash, string mode, string target)
      {
        this.hash = hash;
        this.mode = mode;
        this.target = target;
      }
    }

    public void create(bool full = false)
    {
      this.title = "LoLStudio2 Launcher";
      this.subtitle = "Version 2.3.0.6, 2013-02-16";
      this.text = Properties.Resources.readme.ToString();
      this.execute = "LoLStudio2.exe";
      this.command = "";
      this.mode = "223";
      this.safe = false;
      this.mirrors.Add("http://mirror.example/mirror/");
      // Without full, only the header fields and a mirror are set. Nothing is scanned or saved.
      if (!full)
        return;
      // Keeps the launcher's own executable and its .xml and .cfg side files out of the manifest.
      this.excludes.Add(Path.GetFileName(Application.ExecutablePath));
      this.excludes.Add(Path.GetFileName(Application.ExecutablePath) + ".xml");
      this.excludes.Add(Path.GetFileName(Application.ExecutablePath) + ".cfg");
      this.records = this.createRecords();
      Help.serialize<Index>(this, Application.ExecutablePath + ".xml");
    }

    public List<Record> createRecords()
    {
      string path = Path.GetDirectoryName(Application.ExecutablePath);
      List<Record> recordList = new List<Record>();
      string target = "";
      // If the folder is missing, this returns the existing records rather than an empty list.
      if (!Directory.Exists(path))
        return this.records;
      foreach (string file in Help.getFiles(new DirectoryInfo(path)))
      {
        // Makes the path relative to the folder, keeping the leading separator:
        // "C:\App\data\a.txt" becomes "\data\a.txt".
        target = file.Replace(path, string.Empty);
        MAIN.main.progress("Checking " + target, 15, false, false);
        foreach (string exclude in this.excludes)
        {
          // This is a substring match that ignores case, so an exclude of "a.exe" also drops
          // "\old\a.exe.bak".
          if (target.ToLower().Contains(exclude.ToLower()))
          {
            target = string.Empty;
            break;
          }
        }
        if (target != string.Empty)
        {
          Record record = new Record(Help.hash(file), "444", target);
          recordList.Add(record);
        }
      }
      return recordList;
    }

    public static void rehash()
    {
      string path1 = Help.Combine(Application.StartupPath, "source.xml");
      string path2 = Help.Combine(Application.StartupPath, "target.xml");
      string path3 = Help.Combine(Application.StartupPath, "result.xml");
      Index index1 = Help.deserialize<Index>(path1);
      Index index2 = Help.deserialize<Index>(path2);
      if (index1 == null || index2 == null)
        return;
      foreach (Record record1 in index2.records)
      {
        // Pairs records by relative path. Records found only in source are dropped.
        Record record2 = index1.records.Find(r => r.target == record1.target);
        // When the hashes differ, the source hash and its history are appended without duplicates.
        // Each rehash therefore extends the list of known older versions.
        if (record2 != null && record2.hash != record1.hash)
        {
          if (!record1.hashes.Contains(record2.hash))
            record1.hashes.Add(record2.hash);
          foreach (string str in record2.hashes)
          {
            if (!record1.hashes.Contains(str))
              record1.hashes.Add(str);
          }
        }
      }
      // Header fields are taken from source, while records are taken from target.
      index2.title = index1.title;
      index2.subtitle = index1.subtitle;
      index2.text = index1.text;
      index2.execute = index1.execute;
      index2.command = index1.command;
      index2.mode = index1.mode;
      index2.safe = index1.safe;
      index2.mirrors = index1.mirrors;
      index2.excludes = index1.excludes;
      Help.serialize<Index>(index2, path3);
    }

    public Tuple<List<Record>, List<Record>, List<Record>> compare()
    {
      List<Record> missing = new List<Record>();
      List<Record> changed = new List<Record>();
      List<Record> unlisted = new List<Record>();
      Tuple<List<Record>, List<Record>, List<Record>> tuple = new Tuple<List<Record>, List<Record>, List<Record>>(missing, changed, unlisted);
      foreach (Record record1 in this.records)
      {
        Record record2 = this.targets.Find(f => f.target == record1.target);
        if (record2 == null)
          missing.Add(record1);
        else
        {
          this.targets.Remove(record2);
          // In safe mode, a file counts as changed only if its present hash is a known older one,
          // so files with unknown hashes are left alone. Otherwise any difference counts.
          if (this.safe)
          {
            if (record2.hash != record1.hash && record1.hashes.Contains(record2.hash))
              changed.Add(record1);
          }
          else if (record2.hash != record1.hash)
            changed.Add(record1);
        }
      }
      // These targets were not matched to any record.
      foreach (Record record in this.targets)
        unlisted.Add(record);
      return tuple;
    }
  }
}
