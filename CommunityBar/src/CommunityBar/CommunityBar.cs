/*
 * Starts the Community app bar after the intro dialog and keeps it tied to a shared dictionary
 * connection. Main shows IntroForm and runs the bar only on OK. On Load, the dictionary is opened
 * at the intro's server name. Opened swaps the connect button for a CommunityView, and Closed
 * swaps it back. Closing logs out and closes only while the connection reports Opened. A timer
 * forces a garbage collection every 6000 ms.
 */
using System;
using Collabrary;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using SideItem;
using MeldaRel.AppBars;

namespace CommunityBar
{
	/// <summary>
	/// Summary description for CommunityBar.
	/// </summary>
	public partial class CommunityBar : AppBar
	{
        #region members
        /// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

        private SharedDictionary sd;

        CommunityView communityView;

        IntroForm intro;

        /// <summary>
        /// Null until sd_Opened builds it, so nothing may use it before the dictionary has opened.
        /// </summary>
        Owner owner;

        /// <summary>
        /// member used for GC management of subscriptions.
        /// </summary>
        private System.Windows.Forms.Timer GCTimer;

        private System.Windows.Forms.Button connectBtn;

        BarToolTip transientHost;
        /// <summary>
        /// Created once in the constructor and reached by the community view as TransientView, so
        /// every hover tooltip in the bar shares this one host.
        /// </summary>
        public BarToolTip TransientHost { get { return transientHost; } }
        #endregion

        public CommunityBar(IntroForm intro)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            this.intro = intro;
            sd = new SharedDictionary();
            // Both handlers are attached here, before Load calls Open, so the first Opened or
            // Closed notification always has a listener.
            sd.Opened += new SharedDictionaryEvents_OpenedEventHandler(sd_Opened);
            sd.Closed += new SharedDictionaryEvents_ClosedEventHandler(sd_Closed);
            transientHost = new BarToolTip(this);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if(components != null)
                    components.Dispose();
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
            this.components = new System.ComponentModel.Container();
            this.GCTimer = new System.Windows.Forms.Timer(this.components);
            this.connectBtn = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // GCTimer
            // 
            this.GCTimer.Enabled = true;
            this.GCTimer.Interval = 6000;
            this.GCTimer.Tick += new System.EventHandler(this.GCTimer_Tick);
            // 
            // connectBtn
            // 
            this.connectBtn.Dock = System.Windows.Forms.DockStyle.Fill;
            this.connectBtn.Location = new System.Drawing.Point(0, 0);
            this.connectBtn.Name = "connectBtn";
            this.connectBtn.Size = new System.Drawing.Size(300, 300);
            this.connectBtn.TabIndex = 0;
            this.connectBtn.Text = "(Not Connected) Connect to Server";
            this.connectBtn.Click += new System.EventHandler(this.connectBtn_Click);
            // 
            // CommunityBar
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.BackColor = System.Drawing.Color.Gainsboro;
            this.ChildControlAlignment = MeldaRel.AppBars.ChildControlAlignment.LeftNear;
            this.ClientSize = new System.Drawing.Size(300, 300);
            this.Controls.Add(this.connectBtn);
            this.Name = "CommunityBar";
            this.Reorientable = false;
            this.Text = "Community";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.CommunityBar_Closing);
            this.Load += new System.EventHandler(this.CommunityBar_Load);
            this.ResumeLayout(false);

        }
        #endregion  

        #region Main
		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
        static void Main() 
		{
            IntroForm intro = new IntroForm();
            // Any result other than OK ends the program without creating the bar.
            if (intro.ShowDialog() == DialogResult.OK)
            {
                System.Windows.Forms.Application.Run(new CommunityBar(intro));
            }
        } 
        #endregion

        #region infrastructure for the communityBar
        private void CommunityBar_Load(object sender, EventArgs e)
        {
            connectBtn.Text = "Connecting...";
            connectBtn.Enabled = false;
            // The button stays disabled until sd_Closed re-enables it, so a second Open can't
            // start while one is pending.
            sd.Open(intro.ServerName);
        }

        private void sd_Opened(string sender, bool e)
        {
            // Built from the email and display name the user entered in the intro dialog.
            owner = new Owner(sd, intro.Email, intro.DisplayName);
            connectBtn.Visible = false;
            // The view takes the bar's current client size; it sizes itself to that and records
            // its group panel's height as the free space that groups draw on.
            communityView = new CommunityView(sd, this, owner, ClientSize);
            communityView.Dock = DockStyle.Fill;
            SetAspectRatio(communityView, 0.0);
            this.Controls.Add(communityView);
            communityView.BringToFront();
        }

        private void sd_Closed(string Url, bool isServer, 
            bool graceful, ConnectionStatus prevStatus, 
            string details, out int retries)
        {
            // On close the community view is dropped and the button is shown again, so the user
            // can reconnect through connectBtn_Click.
            Controls.Remove(communityView);
            communityView = null;
            this.connectBtn.Text = "(Connect Failed) Connect to Server";
            connectBtn.Visible = true;
            connectBtn.Enabled = true;
            // An out parameter has to be assigned before returning; reconnecting is left to the
            // user through the button.
            retries = 0;
        }

        private void CommunityBar_Closing(object sender, 
            System.ComponentModel.CancelEventArgs e)
        {
            // Logging out and closing are skipped unless the dictionary reports Opened.
            if(sd.Status == ConnectionStatus.Opened)
            {
                owner.LogOut();
                sd.Close();
            }
        }

        private void GCTimer_Tick(object sender, System.EventArgs e)
        {
            // Runs on each tick while GCTimer is enabled, which InitializeComponent sets on from
            // the start.
            GC.Collect();
        }

        #endregion		

        private void connectBtn_Click(object sender, System.EventArgs e)
        {
            connectBtn.Text = "Connecting...";
            connectBtn.Enabled = false;
            // Same steps as CommunityBar_Load, so a click after a failed connection retries the
            // same server.
            sd.Open(intro.ServerName);
        }
        
    }
}
