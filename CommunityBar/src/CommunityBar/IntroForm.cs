/*
 * Shows a dialog for an email address, a display name and a server location and port field, filled
 * in from values saved under a current-user registry key. The constructor opens that key and keeps
 * it in rkey, OK writes the four boxes back to it, and Dispose closes it. Callers show the dialog,
 * then check OK and read Email, DisplayName and ServerName. Those properties read the text boxes
 * directly, so they return whatever is typed at that moment, saved or not.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.Win32;


namespace CommunityBar
{
	/// <summary>
	/// Summary description for IntroForm.
	/// </summary>
	public class IntroForm : System.Windows.Forms.Form
	{
	    // registry entries 
	    private const String registryRoot = "Software\\VB and VBA Program Settings\\PritavikCommunityBar\\UserProperties";
		private System.Windows.Forms.Label emailLbl;
		private System.Windows.Forms.TextBox emailText;
		private System.Windows.Forms.Label nameLbl;
		private System.Windows.Forms.GroupBox personalBox;
		private System.Windows.Forms.Label serverNameLbl;
		private System.Windows.Forms.Label machineLbl;
		private System.Windows.Forms.GroupBox serverBox;
		private System.Windows.Forms.TextBox nameText;
		private System.Windows.Forms.TextBox locationText;
		private System.Windows.Forms.TextBox serverNameText;
		private System.Windows.Forms.Button okBtn;
		private System.Windows.Forms.Button cancelBtn;
		private bool ok;
        /// <summary>
        /// Opened once in the constructor and shared by the reads there and the writes in
        /// okBtn_Click.
        /// </summary>
        private RegistryKey rkey;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public IntroForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// get previous settings
            ok = false;
            // CreateSubKey opens the key or makes it on first run, so the reads below never need a
            // separate existence check.
            rkey = Registry.CurrentUser.CreateSubKey(registryRoot);
            // InitializeComponent has already run, so each assignment below replaces the
            // designer's text in that box, and the designer values are never shown.
            String value;
            
            // A value that was never saved comes back null and falls back to the default shown in
            // its box.
            value = (String) rkey.GetValue("email");
            if(value == null)
                emailText.Text = "guest@anonymous.com";
            else
                emailText.Text = value;

            value = (String) rkey.GetValue("displayName");
            if(value == null)
                nameText.Text = "anonymous";
            else
                nameText.Text = value;

            value = (String) rkey.GetValue("serverLocation");
            if(value == null)
                locationText.Text = "server.example";
            else
                locationText.Text = value;

            value = (String) rkey.GetValue("serverName");
            if(value == null)
                serverNameText.Text = "23";
            else
                serverNameText.Text = value;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
				// Only this releases the registry key, so it stays open while the form is merely
				// hidden.
				rkey.Close();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.emailLbl = new System.Windows.Forms.Label();
			this.emailText = new System.Windows.Forms.TextBox();
			this.nameLbl = new System.Windows.Forms.Label();
			this.serverNameLbl = new System.Windows.Forms.Label();
			this.personalBox = new System.Windows.Forms.GroupBox();
			this.nameText = new System.Windows.Forms.TextBox();
			this.machineLbl = new System.Windows.Forms.Label();
			this.serverBox = new System.Windows.Forms.GroupBox();
			this.serverNameText = new System.Windows.Forms.TextBox();
			this.locationText = new System.Windows.Forms.TextBox();
			this.okBtn = new System.Windows.Forms.Button();
			this.cancelBtn = new System.Windows.Forms.Button();
			this.personalBox.SuspendLayout();
			this.serverBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// emailLbl
			// 
			this.emailLbl.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Millimeter, ((System.Byte)(0)));
			this.emailLbl.Location = new System.Drawing.Point(8, 24);
			this.emailLbl.Name = "emailLbl";
			this.emailLbl.Size = new System.Drawing.Size(112, 24);
			this.emailLbl.TabIndex = 0;
			this.emailLbl.Text = "Email address";
			this.emailLbl.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// emailText
			// 
			this.emailText.Location = new System.Drawing.Point(120, 24);
			this.emailText.Name = "emailText";
			this.emailText.Size = new System.Drawing.Size(160, 20);
			this.emailText.TabIndex = 1;
			this.emailText.Text = "user@mail.example";
			// 
			// nameLbl
			// 
			this.nameLbl.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Millimeter, ((System.Byte)(0)));
			this.nameLbl.Location = new System.Drawing.Point(8, 64);
			this.nameLbl.Name = "nameLbl";
			this.nameLbl.Size = new System.Drawing.Size(104, 24);
			this.nameLbl.TabIndex = 2;
			this.nameLbl.Text = "Display Name";
			this.nameLbl.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// serverNameLbl
			// 
			this.serverNameLbl.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Millimeter, ((System.Byte)(0)));
			this.serverNameLbl.Location = new System.Drawing.Point(8, 64);
			this.serverNameLbl.Name = "serverNameLbl";
			this.serverNameLbl.Size = new System.Drawing.Size(104, 24);
			this.serverNameLbl.TabIndex = 3;
			this.serverNameLbl.Text = "Server Name";
			this.serverNameLbl.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// personalBox
			// 
			this.personalBox.Controls.AddRange(new System.Windows.Forms.Control[] {
																					  this.nameText,
																					  this.emailLbl,
																					  this.emailText,
																					  this.nameLbl});
			this.personalBox.Location = new System.Drawing.Point(0, 8);
			this.personalBox.Name = "personalBox";
			this.personalBox.Size = new System.Drawing.Size(288, 104);
			this.personalBox.TabIndex = 4;
			this.personalBox.TabStop = false;
			this.personalBox.Text = "Personal Details";
			// 
			// nameText
			// 
			this.nameText.Location = new System.Drawing.Point(120, 64);
			this.nameText.Name = "nameText";
			this.nameText.Size = new System.Drawing.Size(160, 20);
			this.nameText.TabIndex = 3;
			this.nameText.Text = "g";
			// 
			// machineLbl
			// 
			this.machineLbl.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Millimeter, ((System.Byte)(0)));
			this.machineLbl.Location = new System.Drawing.Point(8, 24);
			this.machineLbl.Name = "machineLbl";
			this.machineLbl.Size = new System.Drawing.Size(104, 24);
			this.machineLbl.TabIndex = 5;
			this.machineLbl.Text = "Server Location";
			this.machineLbl.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// serverBox
			// 
			this.serverBox.Controls.AddRange(new System.Windows.Forms.Control[] {
																					this.serverNameText,
																					this.locationText,
																					this.serverNameLbl,
																					this.machineLbl});
			this.serverBox.Location = new System.Drawing.Point(0, 120);
			this.serverBox.Name = "serverBox";
			this.serverBox.Size = new System.Drawing.Size(288, 104);
			this.serverBox.TabIndex = 6;
			this.serverBox.TabStop = false;
			this.serverBox.Text = "Server Details";
			// 
			// serverNameText
			// 
			this.serverNameText.Location = new System.Drawing.Point(120, 64);
			this.serverNameText.Name = "serverNameText";
			this.serverNameText.Size = new System.Drawing.Size(160, 20);
			this.serverNameText.TabIndex = 7;
			this.serverNameText.Text = "23";
			// 
			// locationText
			// 
			this.locationText.Location = new System.Drawing.Point(120, 24);
			this.locationText.Name = "locationText";
			this.locationText.Size = new System.Drawing.Size(160, 20);
			this.locationText.TabIndex = 6;
			this.locationText.Text = "localhost";
			// 
			// okBtn
			// 
			this.okBtn.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okBtn.Location = new System.Drawing.Point(120, 240);
			this.okBtn.Name = "okBtn";
			this.okBtn.TabIndex = 7;
			this.okBtn.Text = "OK";
			this.okBtn.Click += new System.EventHandler(this.okBtn_Click);
			// 
			// cancelBtn
			// 
			this.cancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelBtn.Location = new System.Drawing.Point(208, 240);
			this.cancelBtn.Name = "cancelBtn";
			this.cancelBtn.TabIndex = 8;
			this.cancelBtn.Text = "Cancel";
			this.cancelBtn.Click += new System.EventHandler(this.cancelBtn_Click);
			// 
			// IntroForm
			// 
			this.AcceptButton = this.okBtn;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.cancelBtn;
			this.ClientSize = new System.Drawing.Size(292, 277);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.cancelBtn,
																		  this.okBtn,
																		  this.serverBox,
																		  this.personalBox});
			this.Name = "IntroForm";
			this.Text = "IntroForm";
			this.personalBox.ResumeLayout(false);
			this.serverBox.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Only the OK button sets this, so Cancel, or closing the form any other way, leaves it
		/// false.
		/// </summary>
		public bool OK {
			get { return ok; }
		}

		public String Email {
			get {		
				return emailText.Text;
			}
		}

		public String ServerName {
			get {		
				return "tcp://" + locationText.Text + ":" + serverNameText.Text;
			}
		}

		public String DisplayName {
			get {	
				return nameText.Text;
			}
		}
	
		/// <summary>
		/// Saves all four fields, so the next start shows what was entered here. Because the
		/// button's DialogResult is OK, the modal dialog also closes after this runs.
		/// </summary>
		private void okBtn_Click(object sender, System.EventArgs e) {
            ok = true;
            rkey.SetValue("email", emailText.Text);
            rkey.SetValue("displayName", nameText.Text);
            rkey.SetValue("serverLocation", locationText.Text);
            rkey.SetValue("serverName", serverNameText.Text);
	    }

	    private void cancelBtn_Click(object sender, System.EventArgs e) {
            // Nothing is saved and ok stays false. The button's Cancel DialogResult also ends a
            // modal showing.
            this.Visible = false;
	    }

	}
}
