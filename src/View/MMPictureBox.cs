/*
 * A double-buffered panel that, on each repaint while CanReDraw is true, lets the target page draw
 * its connection paths onto the panel's Graphics with anti-aliasing.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using PririRo.Inner;

namespace PririRo.View
{
  /// <summary>
  /// 主要用于绘制节点之间的关系
  /// </summary>
  internal class MMPictureBox : Panel
  {
    internal bool _draw = true;
    internal bool CanReDraw;
    private Timer _time;
    private MindNetPage _targetPage;

    internal MMPictureBox()
    {
      CanReDraw = true;
      DoubleBuffered = true;
      _time = new Timer();
      _time.Tick += _time_Tick;
      _time.Interval = 250;
      this.BackgroundImageLayout = ImageLayout.Center;
    }

    void _time_Tick(object sender, EventArgs e)
    {
      _targetPage.DrawConnectPaths();
    }

    protected override void WndProc(ref Message m)
    {
      base.WndProc(ref m);
    }

    protected override void OnPaint(PaintEventArgs pe)
    {
      // TargetPage must be set before the first paint because it is dereferenced here; clearing
      // CanReDraw skips the path drawing but base painting still runs.
      if (CanReDraw)
      {
        pe.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
        _targetPage.DrawConnectPaths(pe.Graphics);
        Debug.WriteLine("ReDraw");
      }
      base.OnPaint(pe);
    }

    internal MindNetPage TargetPage
    {
      get { return _targetPage; }
      set { _targetPage = value; }
    }
  }
}
