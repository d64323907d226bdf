/*
 * Shows a borderless, topmost window that sits beside a docked bar and leaves no taskbar entry.
 * Place sizes the window to the content plus an 8-pixel margin. It centres the window on the
 * pointer, clamps it into the primary screen's working area, and puts it on the side of the bar
 * away from the docked edge. OnPaint then draws four nested lines around three sides in adornment
 * colors, leaving open the side that touches the bar. OnLoad puts the window just below the bar in
 * z-order at the bounds Place last stored.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;


namespace MeldaRel.AppBars
{
  #region ToolTip

  /// <summary>
  /// Summary description for ToolTip.
  /// </summary>
  public class ToolTip : Form
  {
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private IContainer components = null;

    /// <summary>
    /// The bar's Edge chooses both where the window goes and which side stays open when painted;
    /// its bounds anchor the position.
    /// </summary>
    private AppBar appBar;

    private Rectangle workingArea;

    private Size currentSize;
    private Point currentLocation;

    private Size targetSize;
    private Point targetLocation;

    /// <summary>
    /// The 8-by-8 extra gives 4 pixels on each side, which the four border lines at offsets 0 to 3
    /// in OnPaintAdornments fill.
    /// </summary>
    private Size nonClientSizeExtra;





    public ToolTip(AppBar appBar)
    {
      this.appBar = appBar;
      //
      // Required for Windows Form Designer support
      //
      components = new Container();

      SuspendLayout();

      // Adornment color 3 serves as the background and also as the outermost and third lines of
      // the border.
      BackColor = Win32.GetAdornmentColors()[3];
      FormBorderStyle = FormBorderStyle.None;
      Name = "ToolTip";
      ShowInTaskbar = false;
      TopMost = true;
      StartPosition = FormStartPosition.Manual;

      // Double buffering with user painting and all painting in WM_PAINT avoids the separate
      // background erase, so the border redraws without flicker.
      SetStyle(ControlStyles.DoubleBuffer
             | ControlStyles.UserPaint
             | ControlStyles.AllPaintingInWmPaint, true);

      ResumeLayout();
    }





    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
        components = null;
      }

      base.Dispose(disposing);
    }





    /// <summary>
    /// Places the window beside the bar, at the pointer's height and inside the working area,
    /// with room for the adornments around content of the given size.
    /// </summary>
    protected void Place(Size contentSize, Point pointer)
    {
      // Only the primary screen is used, so a pointer on another monitor is clamped onto the
      // primary one.
      workingArea = Screen.PrimaryScreen.WorkingArea;
      nonClientSizeExtra = new Size(8, 8);
      targetSize = contentSize + nonClientSizeExtra;
      // The inner Min keeps the bottom inside the working area, and the outer Max wins if the
      // window is taller than the area. With a top of 0, a bottom of 1000, a height of 108 and
      // pointer Y of 990: min(936, 892) is 892, so the window spans 892 to 1000.
      int y = Math.Max(workingArea.Top, Math.Min(pointer.Y - targetSize.Height / 2, workingArea.Bottom - targetSize.Height));
      int x = Math.Max(workingArea.Left, Math.Min(pointer.X - targetSize.Width / 2, workingArea.Right - targetSize.Width));
      // Left docking and any other Edge value take the default branch, placing the window to the
      // right of the bar.
      switch (appBar.Edge)
      {
        case DockStyle.Top:
          targetLocation = new Point(x, appBar.Bottom);
          break;
        case DockStyle.Bottom:
          targetLocation = new Point(x, appBar.Top - targetSize.Height);
          break;
        case DockStyle.Right:
          targetLocation = new Point(appBar.Left - targetSize.Width, y);
          break;
        default:
          targetLocation = new Point(appBar.Right, y);
          break;
      }
      // Current and target are set equal, so the window jumps straight to its final bounds.
      currentSize = targetSize;
      currentLocation = targetLocation;
      Bounds = new Rectangle(currentLocation, currentSize);
      // The open side of the border depends on Edge, so the window is repainted even when its
      // bounds are unchanged.
      Invalidate();
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      base.OnPaint(e);
      OnPaintAdornments(e);
    }

    private void OnPaintAdornments(PaintEventArgs e)
    {
      Color[] c = Win32.GetAdornmentColors();

      // The width and height are reduced by one so the right and bottom lines land on the last
      // visible pixel rather than outside the client area.
      int width = currentSize.Width - 1;
      int height = currentSize.Height - 1;

      switch (appBar.Edge)
      {
        // With the bar on top, each line forms a U shape open at y = 0, the side that touches the
        // bar's bottom.
        case DockStyle.Top:
          using (Pen pen = new Pen(c[3]))
          {
            // Lines at offsets 0 and 2 use color 3, offset 1 uses color 6 and offset 3 uses color
            // 0, filling the 4-pixel margin from the outside in.
            e.Graphics.DrawLines(pen, new Point[] { new Point(0, 0), new Point( 0, height), new Point( width, height), new Point( width,  0) } );
            e.Graphics.DrawLines(pen, new Point[] { new Point(2, 0), new Point( 2, height-2), new Point( width-2, height-2), new Point( width-2,  0) } );
          }
          using (Pen pen = new Pen(c[6]))
          {
            e.Graphics.DrawLines(pen, new Point[] { new Point(1, 0), new Point( 1, height-1), new Point( width-1, height-1), new Point( width-1,  0) } );
          }
          using (Pen pen = new Pen(c[0]))
          {
            e.Graphics.DrawLines(pen, new Point[] { new Point(3, 0), new Point( 3, height-3), new Point( width-3, height-3), new Point( width-3,  0) } );
          }
          break;
        case DockStyle.Bottom:
          using (Pen pen = new Pen(c[3]))
          {
            e.Graphics.DrawLines(pen, new Point[] { new Point(0, height), new Point( 0, 0), new Point( width, 0), new Point( width,  height) } );
            e.Graphics.DrawLines(pen, new Point[] { new Point(2, height), new Point( 2, 2), new Point( width-2, 2), new Point( width-2,  height) } );
          }
          using (Pen pen = new Pen(c[6]))
          {
            e.Graphics.DrawLines(pen, new Point[] { new Point(1, height), new Point( 1, 1), new Point( width-1, 1), new Point( width-1,  height) } );
          }
          using (Pen pen = new Pen(c[0]))
          {
            e.Graphics.DrawLines(pen, new Point[] { new Point(3, height), new Point( 3, 3), new Point( width-3, 3), new Point( width-3,  height) } );
          }
          break;
        case DockStyle.Right:
          using (Pen pen = new Pen(c[3]))
          {
            e.Graphics.DrawLines(pen, new Point[] { new Point(width, 0), new Point( 0, 0), new Point( 0, height), new Point( width,  height) } );
            e.Graphics.DrawLines(pen, new Point[] { new Point(width, 2), new Point( 2, 2), new Point( 2, height-2), new Point( width,  height-2) } );
          }
          using (Pen pen = new Pen(c[6]))
          {
            e.Graphics.DrawLines(pen, new Point[] { new Point(width, 1), new Point( 1, 1), new Point( 1, height-1), new Point( width,  height-1) } );
          }
            using (Pen pen = new Pen(c[0]))
          {
            e.Graphics.DrawLines(pen, new Point[] { new Point(width, 3), new Point( 3, 3), new Point( 3, height-3), new Point( width,  height-3) } );
          }
          break;
        default:
          using (Pen pen = new Pen(c[3]))
          {
            e.Graphics.DrawLines(pen, new Point[] { new Point(0, 0), new Point( width, 0), new Point( width, height), new Point( 0,  height) } );
            e.Graphics.DrawLines(pen, new Point[] { new Point(0, 2), new Point( width-2, 2), new Point( width-2, height-2), new Point( 0,  height-2) } );
          }
          using (Pen pen = new Pen(c[6]))
          {
            e.Graphics.DrawLines(pen, new Point[] { new Point(0, 1), new Point( width-1, 1), new Point( width-1, height-1), new Point( 0,  height-1) } );
          }
          using (Pen pen = new Pen(c[0]))
          {
            e.Graphics.DrawLines(pen, new Point[] { new Point(0, 3), new Point( width-3, 3), new Point( width-3, height-3), new Point( 0,  height-3) } );
          }
          break;
      }
    }





    /// <summary>
    /// OnLoad is overridden so that the ToolTip is positioned and placed directly
    /// below the AppBar in z-order, so that the AppBar will always stay above the ToolTip.
    /// </summary>
    protected override void OnLoad(EventArgs e)
    {
      base.OnLoad(e);

      // Passing the bar's handle as the insert-after window puts this window directly beneath the
      // bar in z-order. Flags of 0 also apply the stored location and size.
      if (!DesignMode)
        Win32.SetWindowPos(Handle, appBar.Handle, currentLocation.X, currentLocation.Y, currentSize.Width, currentSize.Height, 0);
    }
  }

  #endregion
}
