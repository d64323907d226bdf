using System;
using System.Collections;
using Collabrary;
using System.Drawing;
using System.Threading;
using System.ComponentModel;
using System.Windows.Forms;
using MeldaRel.AppBars;
using SideItem;

namespace CommunityBar
{
	/// <summary>
	/// View showing the groups of the community.
	/// </summary>
	public class CommunityView : System.Windows.Forms.UserControl
	{
        #region members
        private SharedDictionary sd;

        /// <summary>
        /// a collection of group/views pair, where the
        /// group is keyed by the key in the shared dictionary
        /// </summary>
        Hashtable groupViews;

        /// <summary>
        /// The panel that holds all the group views.
        /// </summary>
        System.Windows.Forms.Panel groupPanel;

        /// <summary>
        /// The owner of the community.
        /// </summary>
        Owner owner;

        CommunityBar bar;

        System.Threading.Timer timer;

        private Label LocalesLbl;

        LocalesToolTip localesTransientView;

        int freespace;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;
        #endregion

        /// <summary>
        /// Constructor for the Community view.
        /// </summary>
        /// <param name="sd">The shared dictionary</param>
        /// <param name="bar">The parent bar</param>
        /// <param name="owner">The owner of the community view</param>
        public CommunityView(SharedDictionary sd, 
            CommunityBar bar, Owner owner, Size givenSize)
        {
            InitializeComponent();
            this.bar = bar;
            this.sd = sd;
            this.owner = owner;
            Height = givenSize.Height;
            Width = givenSize.Width;
            groupViews = new Hashtable();
            // freespace starts as the full group panel height; ReleaseSpace adds to it.
            this.freespace = groupPanel.Height;
            this.owner.newGroup += new 
                NewGroupEventHandler(owner_newGroup);
            this.owner.removeGroup += new 
                GroupRemovedEventHandler(owner_removeGroup);
            TimerCallback callback = new TimerCallback(ChangeFocus);
            // Fires first after 500 ms and then every 500 ms, calling ChangeFocus, which moves
            // itself onto the view's thread.
            timer = new System.Threading.Timer(callback, null, 500, 500);
        }

        public int Freespace { get { return freespace; } }

        /// <summary>
        /// Grants at most the free space and takes it off.
        /// </summary>
        /// <returns>The space granted.</returns>
        public int RequestSpace(GroupView view, int requested)
        {
            int granted = Math.Min(requested, freespace);
            freespace -= granted;
            return granted;
        }

        public BarToolTip TransientView { get { return bar.TransientHost; } }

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
                timer.Dispose();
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
            this.groupPanel = new System.Windows.Forms.Panel();
            this.LocalesLbl = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // groupPanel
            // 
            this.groupPanel.BackColor = System.Drawing.Color.WhiteSmoke;
            this.groupPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupPanel.Location = new System.Drawing.Point(0, 23);
            this.groupPanel.Name = "groupPanel";
            this.groupPanel.Size = new System.Drawing.Size(150, 127);
            this.groupPanel.TabIndex = 1;
            // 
            // LocalesLbl
            // 
            this.LocalesLbl.BackColor = System.Drawing.Color.Black;
            this.LocalesLbl.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.LocalesLbl.Dock = System.Windows.Forms.DockStyle.Top;
            this.LocalesLbl.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.LocalesLbl.ForeColor = System.Drawing.Color.White;
            this.LocalesLbl.Location = new System.Drawing.Point(0, 0);
            this.LocalesLbl.Name = "LocalesLbl";
            this.LocalesLbl.Size = new System.Drawing.Size(150, 23);
            this.LocalesLbl.TabIndex = 2;
            this.LocalesLbl.Text = "Places";
            this.LocalesLbl.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.LocalesLbl.MouseEnter += new System.EventHandler(this.LocalesLbl_MouseEnter);
            this.LocalesLbl.MouseLeave += new System.EventHandler(this.LocalesLbl_MouseLeave);
            // 
            // CommunityView
            // 
            this.BackColor = System.Drawing.Color.Blue;
            this.Controls.Add(this.groupPanel);
            this.Controls.Add(this.LocalesLbl);
            this.Name = "CommunityView";
            this.Load += new System.EventHandler(this.CommunityView_Load);
            this.ResumeLayout(false);

        }
		#endregion
        #region properties
        public ArrayList People { get { return owner.People; } }
        #endregion

        private void CommunityView_Load(object sender, System.EventArgs e)
        {
            foreach (Group group in owner.MyGroups)
                AddNewGroupView(group);
        }

        /// <summary>
        /// Add a new GroupView for the given group.
        /// </summary>
        /// <param name="group">A group</param>
        private void AddNewGroupView(Group group)
        {
            SuspendLayout();
            GroupView groupView = new GroupView(this, group);
            // BringToFront moves the new view to the front of the z-order, which Windows Forms
            // docks last, so the newest group stacks below the existing Top-docked ones.
            groupView.Dock = DockStyle.Top;
            this.groupPanel.Controls.Add(groupView);
            groupView.BringToFront();
            // Hashtable.Add throws if a view for this group key is already present.
            groupViews.Add(group.Key, groupView);
            ResumeLayout(true);
        }

        /// <summary>
        /// Frees the given space for use by other groups.
        /// If GroupPane space is less than its max height,
        /// any space saved through this call can be used to 
        /// make GroupPane grow.
        /// </summary>
        /// <param name="released">The amount of space
        /// freed.</param>
        public void ReleaseSpace(int released)
        {
            freespace += released;
            // grow any group that wants to grow
            // and has freespace to use
            bool done = false;
            this.groupPanel.SuspendLayout();
            // Each pass grows every group below its MaxHeight by one pixel while released lasts,
            // taking it off the free space, so the space spreads evenly. It stops when a pass grows
            // nothing or released reaches zero. Example:
            // released 10, two groups each 3 below max: three passes use 6, and the fourth changes
            // nothing and ends the loop.
            while (!done && released != 0)
            {
                done = true;
                // Every control in groupPanel is cast to GroupView, so nothing else may be added
                // to that panel.
                foreach (GroupView view in this.groupPanel.Controls)
                {
                    if (view.Height < view.MaxHeight && released > 0)
                    {
                        done = false;
                        view.Height += 1;
                        released -= 1;
                        freespace -= 1;
                    }
                }
            }
            this.groupPanel.ResumeLayout(true);
        }

        /// <summary>
        /// Property to Access the owner.
        /// </summary>
        public Owner Owner { get { return owner; } }

        /// <summary>
        /// Delete the view for the given group (by key)
        /// from the collection of panels.
        /// </summary>
        /// <param name="key">The key of the group.</param>
        public void DeleteGroupView(string key)
        {
            GroupView gView = (GroupView) groupViews[key];
            this.groupPanel.Controls.Remove(gView);
            groupViews.Remove(key);
        }

        /// <summary>
        /// Change focus requests communityView to communicate to every embedded
        /// group that they should change focus.   Each 
        /// group decides what focus means in their context.
        /// </summary>
        public void ChangeFocus(System.Object state)
        {
            // The timer calls from a pool thread; the views are changed on their own thread.
            if (!IsHandleCreated)
                return;
            if (InvokeRequired)
            {
                BeginInvoke(new TimerCallback(ChangeFocus), new object[] { state });
                return;
            }
            this.SuspendLayout();
            // Only the first group with the mouse inside is told to change focus.
            foreach (GroupView view in groupViews.Values)
                if (view.MouseInside)
                {
                    view.ChangeFocus();
                    break;
                }
            this.ResumeLayout(true);
        }

        private void owner_newGroup(object sender, GroupEventArgs e)
        {
            AddNewGroupView(e.Group);
        }

        private void owner_removeGroup(object sender, GroupEventArgs e)
        {
            // The height is read and the view removed before ReleaseSpace, so the freed space goes
            // to the remaining groups and not to the departing one.
            int released = ((GroupView) groupViews[
                e.Group.Key]).Height;
            DeleteGroupView(e.Group.Key);
            ReleaseSpace(released);
        }

        #region MouseInteractions

        private void LocalesLbl_MouseEnter(object sender, System.EventArgs e)
        {
            BarToolTip tooltip = TransientView;
            tooltip.InTile = true;
            // The places pop-up is built on the first hover and refreshed on later hovers.
            if (localesTransientView == null)
            {
                localesTransientView =
                    new LocalesToolTip(tooltip, this, sd);
            }
            else localesTransientView.RefreshView();
            tooltip.SetDisplay(localesTransientView);
            tooltip.Active();
        }

        private void LocalesLbl_MouseLeave(object sender, System.EventArgs e)
        {
            TransientView.InTile = false;
            TransientView.InActive();
        }
        #endregion
    }
}
