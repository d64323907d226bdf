/*
 * Shows one item as a tile inside a GroupView, taking its height from space the group grants. The
 * tile comes from ItemStub.GetTile and is rebuilt at each resize. Hover handlers on the tile, its
 * children and the marker square drive the shared BarToolTip through a lazily created
 * ItemToolTipView and report mouse presence to the group. ChangeFocus lets a hovered tile grow
 * toward MaxHeight in small steps, and a tile shorter than its granted height hands the excess
 * back.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;
using SideItem;

namespace CommunityBar
{
	public class ItemView : System.Windows.Forms.UserControl
	{
        ItemStub item;
        GroupView groupView;
        bool mouseInside;
	    int minHeight;
		int maxHeight;
        System.Windows.Forms.Label deleteLbl;
        System.Windows.Forms.PictureBox ShpMine;
        Control itemView;
        ItemToolTipView transientView;
		private System.ComponentModel.Container components = null;

		/*Functions============================================*/
	    public ItemView(GroupView groupView, ItemStub item) {
	        InitializeComponent();	

            this.groupView = groupView;
            this.item = item;
	        // groupView and item are set before Height below, because assigning Height can raise
	        // Resize, whose handler uses both.
	        this.item.Width = this.groupView.Width;
	        mouseInside = false;
            minHeight = this.item.MinHeight;
            maxHeight = this.item.MaxHeight;
	        
	       
            // The height is whatever the group grants for a request of MaxHeight, so it can start
            // below MaxHeight.
            Height = this.groupView.RequestSpace(MaxHeight);

            displayItemView();

	        // The marker square appears only for master items; BringToFront keeps it above the
	        // tile added by displayItemView.
	        if (this.item.Master){
                ShpMine.Visible = true;
                ShpMine.BringToFront();
            }else {
                ShpMine.Visible = false;
            }

        }

        public bool MouseInside {
			get { return mouseInside; }
			set { mouseInside = value; }
		}

        public ItemStub Item
        {
            get {return item;}
        }

		public int MaxHeight {
			get {return item.MaxHeight;}
		}

		public int MinHeight {
			get {return item.MinHeight;}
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
            this.deleteLbl = new System.Windows.Forms.Label();
            this.ShpMine = new System.Windows.Forms.PictureBox();
            this.SuspendLayout();
            // 
            // deleteLbl
            // 
            this.deleteLbl.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.deleteLbl.Font = new System.Drawing.Font("Microsoft Sans Serif", 6F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Millimeter, ((System.Byte)(0)));
            this.deleteLbl.Location = new System.Drawing.Point(144, 0);
            this.deleteLbl.Name = "deleteLbl";
            this.deleteLbl.Size = new System.Drawing.Size(8, 8);
            this.deleteLbl.TabIndex = 2;
            this.deleteLbl.Text = "X";
            this.deleteLbl.Click += new System.EventHandler(this.deleteLbl_Click);
            // 
            // ShpMine
            // 

            this.ShpMine.BackColor = System.Drawing.Color.Aqua;
            this.ShpMine.Location = new System.Drawing.Point(8, 8);
            this.ShpMine.Name = "ShpMine";
            this.ShpMine.Size = new System.Drawing.Size(8, 8);
            this.ShpMine.TabIndex = 3;
            this.ShpMine.TabStop = false;
            this.ShpMine.MouseEnter += new System.EventHandler(this.itemView_MouseEnter);
            this.ShpMine.MouseLeave += new System.EventHandler(this.itemView_MouseLeave);
            // 
            // ItemView
            // 
			this.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(128)), ((System.Byte)(128)), ((System.Byte)(255)));
            this.Controls.Add(this.ShpMine);
            this.Controls.Add(this.deleteLbl);
            this.Name = "ItemView";
            this.Resize += new System.EventHandler(this.ItemView_Resize);
            this.ResumeLayout(false);

		}
		#endregion

        private void itemView_MouseEnter(object sender, System.EventArgs e) {
            Debug.WriteLine("entered");
            mouseInside = true;
            BarToolTip tooltip = groupView.CommunityView.TransientView;
            // One tooltip view is kept per item: the first hover creates it, and later hovers only
            // refresh its hosted control.
            if(transientView == null)
                transientView = new ItemToolTipView(tooltip, item);
            else
                transientView.UpdateView();
            tooltip.InTile = true;
            tooltip.SetDisplay(transientView);
            
            tooltip.Active();            
  
            groupView.MouseInside = true;
        }

        private void itemView_MouseLeave(object sender, System.EventArgs e) {
            this.groupView.CommunityView.TransientView.InTile = false;
            Debug.WriteLine("exited");
            groupView.MouseInside = false;
            groupView.CommunityView.TransientView.InActive();
            mouseInside = false;
        }

        public void ChangeFocus() {
            // Each call grows the tile by at most 5, clamped so it never passes MaxHeight, and
            // only by what the group actually grants. For Height 97 and MaxHeight 100, 102 exceeds
            // 100, so 3 is requested; for Height 80, 5 is requested.
            if(mouseInside && Height < MaxHeight) {
	            int significantChange;
	            if (Height + 5 > MaxHeight)
	                significantChange = groupView.RequestSpace(MaxHeight - Height);
	            else
	                significantChange = groupView.RequestSpace(5);
                Height += significantChange;
            }

        }   

        private void ItemView_Resize(object sender, System.EventArgs e) {
            Controls.Remove(itemView);
            itemView = item.GetTile(Size);
            int difference;

            // The tile may come back shorter than asked; the view then shrinks to it and releases
            // the difference, so Height 60 with a tile 50 tall releases 10. A taller tile is cut
            // down to the view's height.
            if(itemView.Height >= Height) {
                itemView.Height = Height;
            } else {
                difference = Height - itemView.Height;
                Height = itemView.Height;
                groupView.ReleaseSpace(difference);
            }
            
            if(itemView.Width > Width)
                itemView.Width = Width;
             
            // Centres the tile: for Width 150 and tile width 100, x = 75 - 50 = 25.
            int x = Width/2 - itemView.Width/2;
            int y = Height/2 - itemView.Height/2;
            
            itemView.Location = new Point(x, y);
	        Controls.Add(itemView);

        }

        private void deleteLbl_Click(object sender, System.EventArgs e) {
            item.Delete();
        }

        private void displayItemView() {
            itemView = item.GetTile(Size);
            MouseEvents(itemView);
            Controls.Add(itemView);
        }

        /// <summary>
        /// Wires hover and double click onto the control and, recursively, every nested child, so
        /// hovering any part of the tile counts as hovering the item.
        /// </summary>
        private void MouseEvents(Control component) {
            component.MouseEnter +=new EventHandler(itemView_MouseEnter);
            component.MouseLeave +=new EventHandler(itemView_MouseLeave);
            component.DoubleClick +=new EventHandler(itemView_DoubleClick);
            foreach(Control c in component.Controls)
                MouseEvents(c);
        }

        public Control TransientView {
            get { 
                BarToolTip tooltip = groupView.CommunityView.TransientView;
                if(transientView == null)
                    transientView = new ItemToolTipView(tooltip, item);
                else
                    transientView.UpdateView();
                return transientView; 
            }
        }

        private void itemView_DoubleClick(object sender, EventArgs e) {
            item.SeparateItem();
        }

    }
}
