/*
 * xUnit tests for the index. Two of them copy the built assembly into a fresh temp folder, run it
 * under mono with a mode argument and inspect the XML it writes. The third calls compare
 * in-process. folder and run supply the copy and a process launch that must exit with code 0.
 */
using System.Diagnostics;
using System.IO;
using Launcher;
using Xunit;

public class IndexTests
{
  // A new folder holding a copy of the built Launcher.exe.
  private static string folder()
  {
    string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
    Directory.CreateDirectory(path);
    // Copies the assembly that defines Index, so the executable under test is the code these tests
    // compile against.
    File.Copy(typeof(Index).Assembly.Location, Path.Combine(path, "Launcher.exe"));
    return path;
  }

  private static void run(string path, string argument)
  {
    // The temp folder is the working directory, so relative files the executable reads and writes,
    // such as target.xml and result.xml, resolve inside it.
    ProcessStartInfo start = new ProcessStartInfo("mono", "Launcher.exe " + argument);
    start.WorkingDirectory = path;
    start.UseShellExecute = false;
    using (Process process = Process.Start(start))
    {
      process.WaitForExit();
      Assert.Equal(0, process.ExitCode);
    }
  }

  [Fact]
  public void CreateWritesARecordPerFileButTheExe()
  {
    string path = folder();
    string separator = Path.DirectorySeparatorChar.ToString();
    Directory.CreateDirectory(Path.Combine(path, "data"));
    File.WriteAllText(Path.Combine(path, "a.txt"), "one");
    File.WriteAllText(Path.Combine(path, "data", "b.dat"), "two");
    run(path, "create");
    Index index = Help.deserialize<Index>(Path.Combine(path, "Launcher.exe.xml"));
    Index defaults = new Index();
    defaults.create();
    Assert.Equal(defaults.title, index.title);
    // Only a.txt and data/b.dat are counted, so the copied Launcher.exe gets no record.
    Assert.Equal(2, index.records.Count);
    // Targets are folder-relative paths that begin with the separator, for example /a.txt with a
    // forward-slash separator.
    Assert.Equal("f97c5d29941bfb1b2fdab0874906ab82", index.records.Find(r => r.target == separator + "a.txt").hash);
    Assert.Equal("b8a9f715dbb64fd5c56e7783c6820a61", index.records.Find(r => r.target == separator + "data" + separator + "b.dat").hash);
  }

  [Fact]
  public void RehashCarriesSourceHashesIntoTargetRecords()
  {
    string path = folder();
    Index target = new Index();
    target.records.Add(new Index.Record("a2", "444", "a"));
    target.records.Add(new Index.Record("b", "444", "b"));
    target.records.Add(new Index.Record("c", "444", "c"));
    Help.serialize(target, Path.Combine(path, "target.xml"));
    run(path, "rehash");
    // With target.xml present but no source.xml, rehash must still exit with code 0 and write no
    // result.xml.
    Assert.False(File.Exists(Path.Combine(path, "result.xml")));

    Index source = new Index();
    source.title = "source";
    source.excludes.Add("skip");
    source.records.Add(new Index.Record("a1", "444", "a"));
    source.records[0].hashes.Add("a0");
    source.records.Add(new Index.Record("b", "444", "b"));
    Help.serialize(source, Path.Combine(path, "source.xml"));
    run(path, "rehash");
    Index result = Help.deserialize<Index>(Path.Combine(path, "result.xml"));
    // The result takes title and excludes from source but keeps target's records in target order
    // with target's hashes.
    Assert.Equal("source", result.title);
    Assert.Equal(source.excludes, result.excludes);
    Assert.Equal(new[] { "a2", "b", "c" }, result.records.ConvertAll(r => r.hash));
    // Record a matched a source record with a different hash, so it gains the source hash a1
    // followed by that record's old hash a0.
    Assert.Equal(new[] { "a1", "a0" }, result.records[0].hashes);
    // b matched a source record with an equal hash and c matched none, so neither gains old
    // hashes.
    Assert.Empty(result.records[1].hashes);
    Assert.Empty(result.records[2].hashes);
  }

  [Fact]
  public void CompareSortsRecordsIntoMissingChangedAndUnlisted()
  {
    Index index = new Index();
    index.records.Add(new Index.Record("m", "444", "missing"));
    index.records.Add(new Index.Record("c1", "444", "changed"));
    index.records.Add(new Index.Record("s", "444", "same"));
    index.targets.Add(new Index.Record("c2", "444", "changed"));
    index.targets.Add(new Index.Record("s", "444", "same"));
    index.targets.Add(new Index.Record("u", "444", "unlisted"));
    // Item1 holds records with no target of the same name, Item2 records whose target has a
    // different hash, and Item3 targets with no record.
    var result = index.compare();
    Assert.Equal(new[] { "missing" }, result.Item1.ConvertAll(r => r.target));
    Assert.Equal(new[] { "changed" }, result.Item2.ConvertAll(r => r.target));
    Assert.Equal(new[] { "unlisted" }, result.Item3.ConvertAll(r => r.target));

    // In safe mode only a local hash that is one of the record's old hashes counts as changed.
    index = new Index();
    index.safe = true;
    index.records.Add(new Index.Record("k2", "444", "known"));
    index.records[0].hashes.Add("k1");
    index.records.Add(new Index.Record("f2", "444", "foreign"));
    index.targets.Add(new Index.Record("k1", "444", "known"));
    index.targets.Add(new Index.Record("f1", "444", "foreign"));
    // The local hash f1 is not among foreign's old hashes, so foreign is left out of Item2.
    Assert.Equal(new[] { "known" }, index.compare().Item2.ConvertAll(r => r.target));
  }
}
