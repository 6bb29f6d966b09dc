/*
 * Entry point that runs create or rehash for a matching first argument and otherwise shows the
 * window; MAIN.main is set in every case.
 */
using System;
using System.Windows.Forms;

namespace Launcher
{
  public static class Program
  {
    [STAThread]
    public static void Main(string[] args)
    {
      MAIN.main = new MAIN();
      if (args.Length > 0 && args[0] == "create")
        new Index().create(true);
      else if (args.Length > 0 && args[0] == "rehash")
        Index.rehash();
      else
        Application.Run(MAIN.main);
    }
  }
}
