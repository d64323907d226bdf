/*
 * Drives the community server form from a client. Once the form serves port 23, the client writes
 * people, groups and member keys. The group tree is expected to show one node per group, with a
 * child per member labelled "name (status)", and to follow status changes and deletions. After the
 * form closes, ./backup.dat should hold "key = value" lines.
 */
using System.IO;
using System.Windows.Forms;
using Collabrary;
using Xunit;

namespace Tests
{
	public class CommunityServerTests
	{
		[Fact]
		public void TheTreeFollowsTheCommunityAndTheBackupHoldsItsEntries() => Ui.Run(delegate
		{
			CommunityServer.CommunityServer form = new CommunityServer.CommunityServer();
			form.Show();
			TreeView tree = Ui.Field<TreeView>(form, "groupTree");
			Ui.Wait(() => tree.Enabled);
			Assert.Equal("Serving tcp://*:23", Ui.Field<Label>(form, "statusLabel").Text);

			SharedDictionary client = new SharedDictionary();
			client.Open("tcp://localhost:23");
			Ui.Wait(() => client.Status == ConnectionStatus.Opened);
			client["/people/a"] = "Ann";
			client["/people/a/status"] = "Online";
			client["/groups/g"] = "G";
			client["/groups/g/member#"] = "/people/a";
			client["/groups/h"] = "H";
			client["/groups/h/member#"] = "/people/a";
			Ui.Wait(() => tree.Nodes.Count == 2 && tree.Nodes[1].Nodes.Count == 1);
			Assert.Equal("G", tree.Nodes[0].Text);
			Assert.Equal("Ann (Online)", tree.Nodes[0].Nodes[0].Text);

			client["/people/a/status"] = "Offline";
			Ui.Wait(() => tree.Nodes[0].Nodes[0].Text == "Ann (Offline)" && tree.Nodes[1].Nodes[0].Text == "Ann (Offline)");
			// Only the g group's member keys are set to null, so g loses its child while h keeps
			// its own.
			foreach (SDItem item in client)
				if (item.Key.StartsWith("/groups/g/member"))
					client[item.Key] = null;
			Ui.Wait(() => tree.Nodes[0].Nodes.Count == 0);
			client["/groups/h"] = null;
			Ui.Wait(() => tree.Nodes.Count == 1);

			form.Close();
			string backup = File.ReadAllText("./backup.dat");
			Assert.Contains("/people/a = Ann", backup);
			Assert.Contains("/groups/g = G", backup);
			client.Close();
		});
	}
}
