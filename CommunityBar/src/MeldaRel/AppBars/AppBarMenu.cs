/*
 * A white "Menu" label as wide as the bar and 20 pixels high; pressing any mouse button on it
 * opens its context menu.
 */
using System.Windows.Forms;
using System.Drawing; 

namespace MeldaRel.AppBars
{
	public class AppBarMenu : Label
	{
		public AppBarMenu(AppBar bar)
		{
			this.bar = bar;
			this.Size = new Size(bar.Width,20);
			this.TextAlign = ContentAlignment.MiddleLeft;
			this.Text = "Menu";
			this.ForeColor = Color.White;
			this.MouseDown += new MouseEventHandler(AppBarMenu_MouseDown);
			menu = new ContextMenu();
		}

		public Label MenuRootItem
		{
			get
			{
				return this;
			}
		}

		public ContextMenu Menu
		{
			get
			{
				return menu;
			}
		}

		private void AppBarMenu_MouseDown(object sender, MouseEventArgs e)
		{
			// The menu starts empty, so callers fill it through Menu. The point is relative to
			// this label, so the menu opens where the press happened.
			menu.Show(this,new Point(e.X,e.Y));
		}

		private AppBar bar;
		private ContextMenu menu;
	}
}
