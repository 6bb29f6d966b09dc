/*
 * Main window that checks the folder against a saved index once it is first shown. OnShown reads
 * the XML index kept beside the executable, or builds a default with create(), takes the window
 * title and readme text from it, assigns createRecords' result to targets and passes the three
 * lists from compare to the Missing, Changed and Unlisted columns. The static main field holds the
 * form that Program builds before choosing a mode.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Launcher
{
  public class MAIN : Form
  {
    public static MAIN main;
    private TextBox readme = new TextBox();
    private TableLayoutPanel lists = new TableLayoutPanel();
    private ListBox missing;
    private ListBox changed;
    private ListBox unlisted;
    private Label status = new Label();
    private ProgressBar bar = new ProgressBar();

    public MAIN()
    {
      this.ClientSize = new System.Drawing.Size(640, 480);
      this.readme.Multiline = true;
      this.readme.ReadOnly = true;
      this.readme.ScrollBars = ScrollBars.Vertical;
      this.readme.Height = 120;
      this.readme.Dock = DockStyle.Top;
      this.lists.ColumnCount = 3;
      this.lists.Dock = DockStyle.Fill;
      this.missing = this.list("Missing");
      this.changed = this.list("Changed");
      this.unlisted = this.list("Unlisted");
      this.status.Dock = DockStyle.Bottom;
      this.bar.Dock = DockStyle.Bottom;
      // WinForms docks controls in reverse order of this collection, so status takes the bottom
      // edge, bar sits above it, readme takes the top, and the Fill table added first gets what
      // remains.
      this.Controls.Add(this.lists);
      this.Controls.Add(this.readme);
      this.Controls.Add(this.bar);
      this.Controls.Add(this.status);
    }

    private ListBox list(string caption)
    {
      GroupBox box = new GroupBox();
      box.Text = caption;
      box.Dock = DockStyle.Fill;
      ListBox list = new ListBox();
      list.Dock = DockStyle.Fill;
      box.Controls.Add(list);
      // Each call adds one 33% column style, so the three calls give three equal columns; each box
      // goes into the next free cell.
      this.lists.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33));
      this.lists.Controls.Add(box);
      return list;
    }

    // Every caller passes false for both flags; they carry no behaviour yet.
    public void progress(string text, int value, bool increment, bool error)
    {
      this.status.Text = text;
      // value must lie within the bar's Minimum to Maximum, 0 to 100 by default, or ProgressBar
      // throws ArgumentOutOfRangeException.
      this.bar.Value = value;
      // Refresh repaints at once so the new text appears even while the UI thread stays busy.
      this.Refresh();
    }

    protected override void OnShown(EventArgs e)
    {
      base.OnShown(e);
      // The index path is the executable's full path with .xml appended, for example
      // Launcher.exe.xml, the same file the tests read after create.
      Index index = Help.deserialize<Index>(Application.ExecutablePath + ".xml");
      // A missing file and an unreadable one both come back null, so both fall back to create()
      // defaults.
      if (index == null)
      {
        index = new Index();
        index.create();
      }
      this.Text = index.title + " " + index.subtitle;
      this.readme.Text = index.text;
      // compare sorts records against targets, so targets has to be filled first.
      index.targets = index.createRecords();
      Tuple<List<Index.Record>, List<Index.Record>, List<Index.Record>> result = index.compare();
      this.missing.Items.AddRange(result.Item1.ConvertAll(r => r.target).ToArray());
      this.changed.Items.AddRange(result.Item2.ConvertAll(r => r.target).ToArray());
      this.unlisted.Items.AddRange(result.Item3.ConvertAll(r => r.target).ToArray());
      this.progress(string.Format("Checked: {0} missing, {1} changed, {2} unlisted", result.Item1.Count, result.Item2.Count, result.Item3.Count), 100, false, false);
    }
  }
}
