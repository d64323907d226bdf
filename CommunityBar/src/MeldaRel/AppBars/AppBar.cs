using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace MeldaRel.AppBars
{
	/// <summary>
	/// A form that docks itself at its Edge of the primary screen's working area. Plain Windows
	/// Forms: the shell's appbar messages are not used.
	/// </summary>
	public class AppBar : Form
	{
		private DockStyle edge = DockStyle.Right;
		private ChildControlAlignment childControlAlignment = ChildControlAlignment.None;
		private bool reorientable = true;
		private Hashtable aspectRatios = new Hashtable();

		public AppBar()
		{
			FormBorderStyle = FormBorderStyle.None;
			StartPosition = FormStartPosition.Manual;
			TopMost = true;
		}

		public DockStyle Edge
		{
			get { return edge; }
			set
			{
				edge = value;
				DockToEdge();
			}
		}

		public ChildControlAlignment ChildControlAlignment
		{
			get { return childControlAlignment; }
			set { childControlAlignment = value; }
		}

		public bool Reorientable
		{
			get { return reorientable; }
			set { reorientable = value; }
		}

		/// <summary>
		/// Keeps the control's height at ratio times its width; 0 leaves the control free.
		/// </summary>
		public void SetAspectRatio(Control control, double ratio)
		{
			aspectRatios[control] = ratio;
			ApplyAspectRatios();
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			DockToEdge();
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			ApplyAspectRatios();
		}

		private void ApplyAspectRatios()
		{
			foreach (DictionaryEntry entry in aspectRatios)
				if ((double) entry.Value > 0)
					((Control) entry.Key).Height = (int) (((Control) entry.Key).Width * (double) entry.Value);
		}

		/// <summary>
		/// Left and right bars take the working area's height, top and bottom bars its width.
		/// </summary>
		private void DockToEdge()
		{
			Rectangle area = Screen.PrimaryScreen.WorkingArea;
			switch (edge)
			{
				case DockStyle.Left:
					Bounds = new Rectangle(area.Left, area.Top, Width, area.Height);
					break;
				case DockStyle.Top:
					Bounds = new Rectangle(area.Left, area.Top, area.Width, Height);
					break;
				case DockStyle.Bottom:
					Bounds = new Rectangle(area.Left, area.Bottom - Height, area.Width, Height);
					break;
				default:
					Bounds = new Rectangle(area.Right - Width, area.Top, Width, area.Height);
					break;
			}
		}
	}
}
