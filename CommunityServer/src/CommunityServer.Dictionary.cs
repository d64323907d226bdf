namespace CommunityServer
{
	using System;
	using System.Collections;
	using System.IO;

	using Collabrary;

	public partial class CommunityServer
	{
		public CommunityServer()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			treeNodes = new Hashtable();
			sd = new SharedDictionary();
			sd.Opened += new SharedDictionaryEvents_OpenedEventHandler(sd_Opened);
			groupChange = sd.Subscribe("/groups/*");
			groupChange.Notified += new SubscriptionEvents_NotifiedEventHandler(groupChange_Notified);
			membershipChange = sd.Subscribe("/groups/*/member*");
			membershipChange.Notified += new SubscriptionEvents_NotifiedEventHandler(membershipChange_Notified);
			statusChange = sd.Subscribe("/people/*/status");
			statusChange.Notified += new SubscriptionEvents_NotifiedEventHandler(statusChange_Notified);
		}

		private void sd_Opened(string url, bool isServer)
		{
			statusLabel.Text = "Serving " + url;
			groupTree.Enabled = true;
			saveTmr.Start();
		}

		/// <summary>
		/// Writes every entry, one line each: its key, then its value.
		/// </summary>
		private void writeDictionary()
		{
			using (StreamWriter writer = new StreamWriter(dictionaryFile))
				foreach (SDItem item in sd)
					writer.WriteLine(item.Key + " = " + item.Value);
		}
	}
}
