using System;
using System.Drawing;
using System.Windows.Forms;
using MeldaRel.AppBars;

namespace CommunityBar
{
	/// <summary>
	/// The bar's tooltip: shows a view beside the bar at the pointer, stays while the pointer is on
	/// a tile or over itself, and hides once it has left both.
	/// </summary>
	public class BarToolTip : MeldaRel.AppBars.ToolTip
	{
		private bool inTile;
		private bool moved;
		private Control display;
		private System.Windows.Forms.Timer hideTimer;

		public BarToolTip(AppBar bar) : base(bar)
		{
			hideTimer = new System.Windows.Forms.Timer();
			hideTimer.Interval = 300;
			hideTimer.Tick += new EventHandler(hideTimer_Tick);
		}

		/// <summary>
		/// True while the pointer is on a tile of the bar.
		/// </summary>
		public bool InTile
		{
			get { return inTile; }
			set { inTile = value; }
		}

		public void SetDisplay(Control view)
		{
			if (view == display && Controls.Contains(view))
				return;
			Controls.Clear();
			display = view;
			view.Location = new Point(4, 4);
			Controls.Add(view);
			moved = true;
		}

		/// <summary>
		/// Shows the view; a new view is placed at the pointer.
		/// </summary>
		public void Active()
		{
			hideTimer.Stop();
			if (!Visible || moved)
				Place(display.Size, Cursor.Position);
			moved = false;
			if (!Visible)
				Show();
		}

		/// <summary>
		/// Hides once the pointer is neither on a tile nor over this window.
		/// </summary>
		public void InActive()
		{
			hideTimer.Start();
		}

		private void hideTimer_Tick(object sender, EventArgs e)
		{
			if (inTile || Bounds.Contains(Cursor.Position))
				return;
			hideTimer.Stop();
			Hide();
		}
	}
}
