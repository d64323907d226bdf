/*
 * Builds the tooltip content for a group: a title bar with the group's name above a panel that
 * holds each item view's TransientView. RefreshView runs in the constructor and again from
 * GroupView on each later hover. Entering the title keeps the shared tooltip active, and leaving
 * it makes it inactive.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using MeldaRel.AppBars;

namespace CommunityBar
{
	/// <summary>
	/// Summary description for GroupToolTipView.
	/// </summary>
	public class GroupToolTipView : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.Label titleLbl;
		private System.Windows.Forms.Panel itemPanel;

        BarToolTip tooltip;
        GroupView groupView;
        
        /// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public GroupToolTipView(BarToolTip tooltip, GroupView groupView)
		{
			
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			this.tooltip = tooltip;
			this.groupView = groupView;
			RefreshView();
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
			this.titleLbl = new System.Windows.Forms.Label();
			this.itemPanel = new System.Windows.Forms.Panel();
			this.SuspendLayout();
			// 
			// titleLbl
			// 
			this.titleLbl.BackColor = System.Drawing.Color.Silver;
			this.titleLbl.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.titleLbl.Dock = System.Windows.Forms.DockStyle.Top;
			this.titleLbl.Location = new System.Drawing.Point(0, 0);
			this.titleLbl.Name = "titleLbl";
			this.titleLbl.Size = new System.Drawing.Size(150, 16);
			this.titleLbl.TabIndex = 0;
			this.titleLbl.Text = "label1";
			this.titleLbl.MouseEnter += new System.EventHandler(this.titleLbl_MouseEnter);
			this.titleLbl.MouseLeave += new System.EventHandler(this.titleLbl_MouseLeave);
			// 
			// itemPanel
			// 
			this.itemPanel.BackColor = System.Drawing.Color.White;
			this.itemPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.itemPanel.Location = new System.Drawing.Point(0, 16);
			this.itemPanel.Name = "itemPanel";
			this.itemPanel.Size = new System.Drawing.Size(150, 134);
			this.itemPanel.TabIndex = 1;
			// 
			// GroupToolTipView
			// 
			this.Controls.Add(this.itemPanel);
			this.Controls.Add(this.titleLbl);
            this.Name = "GroupToolTipView";
			this.ResumeLayout(false);

		}
		#endregion

        /// <summary>
        /// Places item views in a row from left to right. For example, views of 40x30 and 60x50
        /// land at x 0 and 40, giving Width 100 and Height 50 plus the title's 16. With no items,
        /// only the title's height remains.
        /// </summary>
        public void RefreshView()
        {
            int width = 0;
            int maxHeight = 0;
            foreach (ItemView itemView in groupView.ItemViews)
            {
                Control uc = itemView.TransientView;
                uc.Location = new Point(width, 0);
                itemPanel.Controls.Add(uc);
                width += uc.Width;
                if (uc.Height > maxHeight)
                    maxHeight = uc.Height;

            }
            
            Height = maxHeight + titleLbl.Height;
            Width = width;
            // Read again on every refresh, so a rename shows up on the next hover.
            titleLbl.Text = groupView.Group.Name;
        }
        #region mouse interaction
        private void titleLbl_MouseEnter(object sender, System.EventArgs e)
        {
            tooltip.Active();
        }

        private void titleLbl_MouseLeave(object sender, System.EventArgs e)
        {
            tooltip.InActive();
        }
        #endregion

    }
}
