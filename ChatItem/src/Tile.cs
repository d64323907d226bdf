/*
 * User control that shows an item's name in a strip across the top and its text in a small font
 * beneath, on a yellow background. Inspect and Change switch both labels between that yellow and
 * red.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace ChatItem
{
	public class Tile : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.Label nameLbl;
      private System.Windows.Forms.Label textLbl;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;


		public Tile()
		{
			// This call is required by the Windows.Forms Designer.
         InitializeComponent();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// components is never assigned in this class, so only the base class releases
			// anything.
			if( disposing )
			{
				if(components != null)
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
			this.nameLbl = new System.Windows.Forms.Label();
			this.textLbl = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// nameLbl
			// 
			this.nameLbl.Dock = System.Windows.Forms.DockStyle.Top;
			this.nameLbl.Location = new System.Drawing.Point(0, 0);
			this.nameLbl.Name = "nameLbl";
			this.nameLbl.Size = new System.Drawing.Size(150, 16);
			this.nameLbl.TabIndex = 0;
			this.nameLbl.Text = "[name]";
			this.nameLbl.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// textLbl
			// 
			this.textLbl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.textLbl.Font = new System.Drawing.Font("Times New Roman", 5.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.textLbl.Location = new System.Drawing.Point(0, 16);
			this.textLbl.Name = "textLbl";
			this.textLbl.Size = new System.Drawing.Size(150, 134);
			this.textLbl.TabIndex = 1;
			this.textLbl.Text = "label1";
			// 
			// Tile
			// 
			this.BackColor = System.Drawing.Color.FromArgb(255, 255, 128);
			this.Controls.Add(this.textLbl);
			this.Controls.Add(this.nameLbl);
			this.Name = "Tile";
			this.ResumeLayout(false);

		}
		#endregion

		public void Inspect()
		{
         nameLbl.BackColor = Color.FromArgb(255, 255, 128);
			textLbl.BackColor = Color.FromArgb(255, 255, 128);
		}

		public void Change()
		{
         nameLbl.BackColor = Color.Red;
         textLbl.BackColor = Color.Red;
		}

      public string MessageText
      {
         get
         {
            return textLbl.Text;
         }
         set
         {
            textLbl.Text = value;
         }
      }

      /// <summary>
      /// Hides the inherited Control.Name, so any use through the Tile type, including this.Name =
      /// "Tile" in InitializeComponent, reads or writes the name label's text.
      /// </summary>
      public string Name
      {
         get
         {
            return nameLbl.Text;
         }
         set
         {
            nameLbl.Text = value;
         }
      }
	}
}
