/*
 * Hosts the control that an ItemStub returns from GetTransientFocus inside a panel sized to match
 * it. Mouse enter and leave on the hosted control keep the BarToolTip active or inactive, and a
 * double click asks the item to separate. UpdateView asks the item again and swaps the hosted
 * control only when a different instance comes back, so handlers are attached once per hosted
 * instance.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using SideItem;

namespace CommunityBar
{
	public class ItemToolTipView : System.Windows.Forms.UserControl
	{
	    BarToolTip tooltip;
	    ItemStub item;
	    Control view;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

        public ItemToolTipView(BarToolTip tooltip, ItemStub item)
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
            this.tooltip = tooltip;
            this.item = item;
            SetView(this.item.GetTransientFocus());
		}

        /// <summary>
        /// Only one hosted control is kept: Clear drops the previous one before the new control is
        /// placed at the origin and the panel takes its size.
        /// </summary>
        private void SetView(Control view) {
            Controls.Clear();
            this.view = view;
            Height = view.Height;
            Width = view.Width;
            view.Location = new Point(0, 0);
            view.MouseEnter += new EventHandler(view_MouseEnter);
            view.MouseLeave += new EventHandler(view_MouseLeave);
            view.DoubleClick += new EventHandler(view_DoubleClick);
            Controls.Add(view);
        }

        public void UpdateView() {
            Control newView = item.GetTransientFocus();                     
            if(newView != this.view)
                SetView(newView);
            // Width is resynced even when the same control is kept, since its width may have
            // changed; height stays as SetView left it.
            Width = view.Width;
        }
	     
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			// 
			// ItemToolTipView
			// 
			this.Name = "ItemToolTipView";

		}
		#endregion

        private void view_MouseEnter(object sender, EventArgs e) {
            tooltip.Active();
        }

        private void view_MouseLeave(object sender, EventArgs e) {
            tooltip.InActive();
        }

        private void view_DoubleClick(object sender, EventArgs e) {
            item.SeparateItem();
        }

        private void expandLbl_Click(object sender, EventArgs e) {
            item.SeparateItem();
        }


	}
}
