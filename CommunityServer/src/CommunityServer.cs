/*
 * Hosts a shared dictionary for TCP clients and mirrors its groups and members as a tree. The
 * listener opens when the form loads. The notification handlers then turn put, delete and update
 * events into added, removed or relabelled nodes, using treeNodes to find the node for each key. A
 * group node must exist before members are added, because AddPerson looks up its parent by group
 * key. The dictionary is written on each timer tick (300000 ms, five minutes) and again when the
 * form closes.
 */
namespace CommunityServer
{
	using System;
	using System.Drawing;
	using System.Collections;
	using System.ComponentModel;
	using System.Windows.Forms;

	using Collabrary;

	public partial class CommunityServer : System.Windows.Forms.Form
	{
		/// <summary>
		/// This is a relative path, so it resolves against the process's current working directory.
		/// </summary>
		const string dictionaryFile = "./backup.dat";
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		Collabrary.SharedDictionary sd;

		Subscription groupChange, membershipChange, statusChange;
		private System.Windows.Forms.TreeView groupTree;
		SharedDictionary groupInfo;
		private System.Windows.Forms.Label statusLabel;
		private System.Windows.Forms.Timer saveTmr;

		/// <summary>
		/// Group nodes are stored under the group key. Person nodes are stored under the group key
		/// plus the person key, e.g. "g1" + "p7" gives "g1p7", so a person in two groups has two
		/// entries.
		/// </summary>
		Hashtable treeNodes; // map of key to TreeNode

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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.groupTree = new System.Windows.Forms.TreeView();
			this.statusLabel = new System.Windows.Forms.Label();
			this.saveTmr = new System.Windows.Forms.Timer(this.components);
			this.SuspendLayout();
			// 
			// groupTree
			// 
			this.groupTree.Dock = System.Windows.Forms.DockStyle.Fill;
			this.groupTree.Enabled = false;
			this.groupTree.ImageIndex = -1;
			this.groupTree.Location = new System.Drawing.Point(0, 16);
			this.groupTree.Name = "groupTree";
			this.groupTree.SelectedImageIndex = -1;
			this.groupTree.Size = new System.Drawing.Size(336, 257);
			this.groupTree.TabIndex = 0;
			// 
			// statusLabel
			// 
			this.statusLabel.Dock = System.Windows.Forms.DockStyle.Top;
			this.statusLabel.Location = new System.Drawing.Point(0, 0);
			this.statusLabel.Name = "statusLabel";
			this.statusLabel.Size = new System.Drawing.Size(336, 16);
			this.statusLabel.TabIndex = 1;
			this.statusLabel.Text = "Not Connected";
			// 
			// saveTmr
			// 
			this.saveTmr.Interval = 300000;
			this.saveTmr.Tick += new System.EventHandler(this.saveTmr_Tick);
			// 
			// CommunityServer
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(336, 273);
			this.Controls.Add(this.groupTree);
			this.Controls.Add(this.statusLabel);
			this.Name = "CommunityServer";
			this.Text = "Community Server";
			this.Load += new System.EventHandler(this.CommunityServer_Load);
			this.Closed += new System.EventHandler(this.CommunityServer_Closed);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main() 
		{
			Application.Run(new CommunityServer());
		}

		/// <summary>
		/// The "*" host accepts connections on every local address at port 23.
		/// </summary>
		private void CommunityServer_Load(object sender, System.EventArgs e)
		{
			// Open the connection to the collabrary server for clients.
			sd.Open("tcp://*:23");
		}

		private void groupChange_Notified(string Key, string instance, object val, Collabrary.SubscriptionNotifyStyle reason, object prev)
		{
			// Any other notification reason is ignored.
			if (reason == SubscriptionNotifyStyle.snsPut)
				this.AddGroup(Key);
			else if (reason == SubscriptionNotifyStyle.snsDelete)
			{
				TreeNode n = (TreeNode) treeNodes[Key];
				groupTree.Nodes.Remove(n);
				treeNodes.Remove(Key);
			}
		}

		private void AddGroup(string groupKey)
		{
			string name = (string) sd[groupKey];
			TreeNode n = new TreeNode(name);
			n.Expand();
			treeNodes[groupKey] = n;
			groupTree.Nodes.Add(n);
		}

		private void membershipChange_Notified(string Key, string instance, object val, Collabrary.SubscriptionNotifyStyle reason, object prev)
		{
			// The group key is everything before "/member", e.g. "g1/member/2" gives "g1". A key
			// without "/member" gives -1, and Substring throws.
			int pos = Key.IndexOf("/member");
			string groupkey = Key.Substring(0, pos);
			if (reason == SubscriptionNotifyStyle.snsPut)
				this.AddPerson(groupkey, (string) val);
			else if (reason == SubscriptionNotifyStyle.snsDelete)
			{
				// Remove the tree node and remove from the treeNodes collection.
				// The prev value is the key of the person who left.
				string person = (string) prev;
				// This uses the same concatenated key that AddPerson stored.
				TreeNode child = (TreeNode) treeNodes[groupkey + person];
				child.Remove();
				treeNodes.Remove(groupkey + person);
			}
		}

		private void AddPerson(string groupKey, string personKey)
		{
			TreeNode parent = (TreeNode) treeNodes[groupKey];
			string name = (string) sd[personKey];
			string status = (string) sd[personKey + "/status"];

			TreeNode child = new TreeNode(name + " (" + status + ")");
			treeNodes[groupKey + personKey] = child;
			parent.Nodes.Add(child);
			// The parent is expanded only when its first child arrives.
			if (parent.Nodes.Count == 1)
				parent.Expand();
		}

		private void statusChange_Notified(string Key, string instance, object val, Collabrary.SubscriptionNotifyStyle reason, object prev)
		{
			if (reason == SubscriptionNotifyStyle.snsUpdate)
			{
				int pos = Key.IndexOf("/status");
				string personKey = Key.Substring(0, pos);
				// Every key ending with the person key is relabelled, which updates that person's
				// node in each group. Changing Text leaves the key collection untouched, so the
				// enumeration stays valid.
				foreach (object k in treeNodes.Keys)
				{
					if (((string) k).EndsWith(personKey))
					{
						TreeNode n = (TreeNode) treeNodes[k];
					
						// This is one of the keys
						string name = (string) sd[personKey];
						// val is the new status, and the name is read again from the dictionary.
						n.Text = name + " (" + val + ")";
					}
				}
			}
		}

		private void CommunityServer_Closed(object sender, System.EventArgs e)
		{
			writeDictionary();
		}

		private void saveTmr_Tick(object sender, System.EventArgs e)
		{
			writeDictionary();
		}
	}
}
