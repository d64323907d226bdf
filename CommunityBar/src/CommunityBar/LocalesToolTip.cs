using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Collabrary;

namespace CommunityBar
{
	public class LocalesToolTip : System.Windows.Forms.UserControl
	{
        private System.Windows.Forms.CheckedListBox membershipList;
        
        //services
        BarToolTip tool;
        CommunityView community;
	    SharedDictionary sd;
        Subscription groupChange;
	    private System.Windows.Forms.TextBox newGrpEntry;
	    /// <summary>
	    /// False while RefreshView fills the list, so checks set during the rebuild are not sent
	    /// back as membership changes.
	    /// </summary>
	    bool checkEventsOn;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components;

		public LocalesToolTip(BarToolTip tool, CommunityView community, SharedDictionary sd)
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			this.tool = tool;
			this.community = community;
			this.sd = sd;
			// Because the subscription is made in the constructor, the list follows group changes
			// for the whole life of the control.
			groupChange = sd.Subscribe("/groups/*");
			groupChange.Notified += new SubscriptionEvents_NotifiedEventHandler(groupChange_Notified);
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
            this.membershipList = new System.Windows.Forms.CheckedListBox();
            this.newGrpEntry = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // membershipList
            // 
            this.membershipList.CheckOnClick = true;
            this.membershipList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.membershipList.Location = new System.Drawing.Point(0, 20);
            this.membershipList.Name = "membershipList";
            this.membershipList.Size = new System.Drawing.Size(150, 109);
            this.membershipList.TabIndex = 0;
            this.membershipList.SelectedIndexChanged += new System.EventHandler(this.membershipList_SelectedIndexChanged);
            this.membershipList.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.membershipList_ItemCheck);
            this.membershipList.MouseEnter += new System.EventHandler(this.membershipList_MouseEnter);
            this.membershipList.MouseLeave += new System.EventHandler(this.membershipList_MouseLeave);
            // 
            // newGrpEntry
            // 
            this.newGrpEntry.Dock = System.Windows.Forms.DockStyle.Top;
            this.newGrpEntry.Location = new System.Drawing.Point(0, 0);
            this.newGrpEntry.Name = "newGrpEntry";
            this.newGrpEntry.Size = new System.Drawing.Size(150, 20);
            this.newGrpEntry.TabIndex = 1;
            this.newGrpEntry.Text = "[New Space Name]";
            this.newGrpEntry.KeyUp += new System.Windows.Forms.KeyEventHandler(this.newGrpEntry_KeyUp);
            // 
            // LocalesToolTip
            // 
            this.Controls.Add(this.membershipList);
            this.Controls.Add(this.newGrpEntry);
            this.Name = "LocalesToolTip";
            this.Size = new System.Drawing.Size(150, 136);
            this.ResumeLayout(false);
		}
		#endregion
        
        private void membershipList_SelectedIndexChanged(object sender, System.EventArgs e) {
            
        }

        private void membershipList_MouseEnter(object sender, System.EventArgs e) {
            tool.Active();
        }

        private void membershipList_MouseLeave(object sender, System.EventArgs e) {
            tool.InActive();
        }


        public void RefreshView() {
            checkEventsOn = false;
            membershipList.Items.Clear();
            foreach(Group g in community.Owner.AllGroups) {
                membershipList.Items.Add(g, g.ContainsMember(community.Owner));
            }
            checkEventsOn = true;
        }

        private void membershipList_ItemCheck(object sender, System.Windows.Forms.ItemCheckEventArgs e) {
            if(checkEventsOn) {
                // NewValue is the state being applied; an indeterminate state changes nothing. The
                // group is read back by index, since the list holds Group objects.
                if(e.NewValue == CheckState.Checked) {
                    Group group = (Group)membershipList.Items[e.Index];
                    group.AddMember(community.Owner);
                } else if(e.NewValue == CheckState.Unchecked) {
                    Group group = (Group)membershipList.Items[e.Index];
                    group.RemoveMember(community.Owner);
                }
            }
        }

        private void groupChange_Notified(string Key, string instance, Object val, SubscriptionNotifyStyle reason, Object prev)
        {
            // Other notify reasons are ignored; a put or delete rebuilds the whole list rather
            // than patching one row.
            if(reason == SubscriptionNotifyStyle.snsPut || reason == SubscriptionNotifyStyle.snsDelete)
                RefreshView();             
        }

        private void newGrpEntry_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e) {
            if(e.KeyCode == Keys.Enter) {
                // The box's text is used as typed, then reset to the placeholder.
                community.Owner.CreateGroup(newGrpEntry.Text);
                newGrpEntry.Text = "[New Space Name]";
            }
        }
	}
}
