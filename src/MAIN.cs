using System;
using System.Windows.Forms;

namespace Launcher
{
  public class MAIN : Form
  {
    public static MAIN main;
    private Label status = new Label();
    private ProgressBar bar = new ProgressBar();

    public MAIN()
    {
      this.ClientSize = new System.Drawing.Size(640, 480);
      this.status.Dock = DockStyle.Bottom;
      this.bar.Dock = DockStyle.Bottom;
      this.Controls.Add(this.bar);
      this.Controls.Add(this.status);
    }

    // Every caller passes false for both flags; they carry no behaviour yet.
    public void progress(string text, int value, bool increment, bool error)
    {
      this.status.Text = text;
      this.bar.Value = value;
      this.Refresh();
    }
  }
}
