/*
 * Drives the community bar through its real forms against a live shared dictionary. Each bar test
 * opens a server dictionary on a fresh port, writes the intro settings to the current user's
 * registry, answers the intro dialog with a timed click, and builds and shows the bar from that
 * dialog. Private fields and handlers are reached by reflection and by name, so renaming them in
 * the bar breaks these tests. Changes between bars travel over TCP and arrive later, so a check on
 * another bar waits for a condition instead of asserting at once.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Collabrary;
using CommunityBar;
using Microsoft.Win32;
using Xunit;
using Bar = global::CommunityBar.CommunityBar;

namespace Tests
{
	public class CommunityBarTests
	{
		static RegistryKey Settings()
		{
			// The key path is read from IntroForm's private static registryRoot, so the tests
			// write exactly where the form reads; CreateSubKey opens the key, or makes it when it
			// is missing.
			string root = (string) typeof(IntroForm).GetField("registryRoot", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
			return Registry.CurrentUser.CreateSubKey(root);
		}

		static DialogResult Answer(IntroForm intro, string button)
		{
			// The timer is started before ShowDialog, which blocks. Its Tick comes on the dialog's
			// message loop about 100 ms later and stops the timer first, so the button is clicked
			// only once. The result returned is whatever that click leaves the dialog with.
			Timer click = new Timer();
			click.Interval = 100;
			click.Tick += delegate { click.Stop(); Ui.Field<Button>(intro, button).PerformClick(); };
			click.Start();
			return intro.ShowDialog();
		}

		/// <summary>
		/// Main's path: the intro dialog with these settings, answered OK, then the bar.
		/// </summary>
		static Bar Start(string email, string name, int port)
		{
			RegistryKey settings = Settings();
			settings.SetValue("email", email);
			settings.SetValue("displayName", name);
			// The location and the port, written as the server name, point the intro at the test's
			// server on this machine.
			settings.SetValue("serverLocation", "localhost");
			settings.SetValue("serverName", port.ToString());
			IntroForm intro = new IntroForm();
			Assert.Equal(DialogResult.OK, Answer(intro, "okBtn"));
			Bar bar = new Bar(intro);
			bar.Show();
			return bar;
		}

		static CommunityView View(Bar bar)
		{
			// The community view is read only after the condition holds, because the bar does not
			// have it as soon as it is shown.
			Ui.Wait(() => Ui.Field<CommunityView>(bar, "communityView") != null);
			return Ui.Field<CommunityView>(bar, "communityView");
		}

		static Hashtable GroupViews(Bar bar)
		{
			return Ui.Field<Hashtable>(View(bar), "groupViews");
		}

		/// <summary>
		/// A server for a new community. The item factory is one per process and keeps the first
		/// dictionary it is given, so it is dropped here: each bar test is one program's run.
		/// </summary>
		static SharedDictionary Server(int port)
		{
			typeof(ItemFactory).GetField("factory", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
			SharedDictionary server = new SharedDictionary();
			server.Open("tcp://*:" + port);
			// Open serves on a background thread and sets the status to Opened only once the
			// listener has started, so waiting here keeps the bars' first connect from failing.
			Ui.Wait(() => server.Status == ConnectionStatus.Opened);
			return server;
		}

		/// <summary>
		/// Two bars on one server, both in a group "Team".
		/// </summary>
		static GroupView[] Team(out Bar ann, out Bar bob, out SharedDictionary server)
		{
			int port = Ui.Port();
			server = Server(port);
			ann = Start("ann@x.org", "Ann", port);
			bob = Start("bob@x.org", "Bob", port);
			// Waiting for the second bar's view first means that, once the first bar counts two
			// people, both bars are connected before the group is created.
			View(bob);
			// Copies are needed because C# does not let an anonymous method or lambda use an out
			// parameter.
			Bar a = ann, b = bob;
			Ui.Wait(() => View(a).People.Count == 2);
			View(ann).Owner.CreateGroup("Team");
			Ui.Wait(() => GroupViews(a).Count == 1);
			GroupView annView = (GroupView) new ArrayList(GroupViews(ann).Values)[0];
			// The person is given by key alone; the second bar is then expected to show the group
			// as its only group view.
			annView.Group.AddMember(new Person(null, "/people/bob@x.org"));
			Ui.Wait(() => GroupViews(b).Count == 1);
			return new GroupView[] { annView, (GroupView) new ArrayList(GroupViews(bob).Values)[0] };
		}

		[Fact]
		public void IntroShowsTheSavedSettingsOkSavesThemAndCancelEnds() => Ui.Run(delegate
		{
			// Passing false makes DeleteSubKeyTree skip a missing key instead of throwing, so the
			// form always starts from its defaults.
			Registry.CurrentUser.DeleteSubKeyTree(typeof(IntroForm).GetField("registryRoot", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null) as string, false);
			IntroForm intro = new IntroForm();
			Assert.Equal("guest@anonymous.com", intro.Email);
			Assert.Equal("tcp://server.example:23", intro.ServerName);
			// Only the location and the name are edited; the second form shows that OK saved both,
			// with the location now inside the url.
			Ui.Field<TextBox>(intro, "locationText").Text = "localhost";
			Ui.Field<TextBox>(intro, "nameText").Text = "Ann";
			Assert.Equal(DialogResult.OK, Answer(intro, "okBtn"));
			Assert.True(intro.OK);

			intro = new IntroForm();
			Assert.Equal("tcp://localhost:23", intro.ServerName);
			Assert.Equal("Ann", intro.DisplayName);
			Ui.Field<TextBox>(intro, "nameText").Text = "Bob";
			// Cancel must leave the saved name unchanged even though the text box was edited.
			Assert.Equal(DialogResult.Cancel, Answer(intro, "cancelBtn"));
			Assert.Equal("Ann", Settings().GetValue("displayName"));
		});

		[Fact]
		public void TheBarDocksAndConnectsAgainAfterAFailedConnect() => Ui.Run(delegate
		{
			int port = Ui.Port();
			// Nothing listens on this port yet, so the first connect fails and the button offers
			// to connect again once it is enabled.
			Bar bar = Start("ann@x.org", "Ann", port);
			Button connect = Ui.Field<Button>(bar, "connectBtn");
			Ui.Wait(() => connect.Text == "(Connect Failed) Connect to Server" && connect.Enabled);
			// The bar is expected to sit on the right edge of the primary screen and take the
			// working area's full height.
			Assert.Equal(Screen.PrimaryScreen.WorkingArea.Right, bar.Right);
			Assert.Equal(Screen.PrimaryScreen.WorkingArea.Height, bar.Height);

			SharedDictionary server = Server(port);
			// These three keys are a group, its member link and the person's link back to the
			// group; after connecting, the bar must show that one group.
			server["/groups/g"] = "Team";
			server["/groups/g/member1"] = "/people/ann@x.org";
			server["/people/ann@x.org/group1"] = "/groups/g";
			connect.PerformClick();
			// The button text changes as soon as it is clicked, before the connect finishes.
			Assert.Equal("Connecting...", connect.Text);
			Assert.Equal("Places", Ui.Field<Label>(View(bar), "LocalesLbl").Text);
			Ui.Wait(() => GroupViews(bar).Count == 1);
			bar.Close();
		});

		[Fact]
		public void PlacesListsTheGroupsCreatesJoinsAndLeaves() => Ui.Run(delegate
		{
			int port = Ui.Port();
			SharedDictionary server = Server(port);
			server["/groups/other"] = "Other";
			Bar bar = Start("ann@x.org", "Ann", port);
			CommunityView view = View(bar);
			// The mouse-enter handler is called directly by name to open the places tooltip in the
			// bar's transient host.
			Ui.Call(view, "LocalesLbl_MouseEnter", view, EventArgs.Empty);
			Assert.True(bar.TransientHost.Visible);
			LocalesToolTip places = Ui.Field<LocalesToolTip>(view, "localesTransientView");
			Assert.Same(places, bar.TransientHost.Controls[0]);
			Ui.Field<TextBox>(places, "newGrpEntry").Text = "Team";
			// Enter in the new-group box creates "Team", and the bar shows it as its one group
			// view.
			Ui.Call(places, "newGrpEntry_KeyUp", null, new KeyEventArgs(Keys.Enter));
			Ui.Wait(() => GroupViews(bar).Count == 1);

			places.RefreshView();
			CheckedListBox list = Ui.Field<CheckedListBox>(places, "membershipList");
			Assert.Equal(2, list.Items.Count);
			// The list order is not fixed, so the position of "Other" is found by its text; only
			// the group just created is checked.
			int other = list.Items[0].ToString() == "Other" ? 0 : 1;
			Assert.False(list.GetItemChecked(other));
			Assert.True(list.GetItemChecked(1 - other));
			// Checking the other group joins it and adds a second view; unchecking leaves it and
			// removes the view keyed by that group.
			list.SetItemChecked(other, true);
			Ui.Wait(() => GroupViews(bar).Count == 2);
			list.SetItemChecked(other, false);
			Ui.Wait(() => GroupViews(bar).Count == 1 && !GroupViews(bar).ContainsKey("/groups/other"));
			bar.Close();
		});

		[Fact]
		public void TheGroupMenuAddsItemsAndPeopleAndXLeaves() => Ui.Run(delegate
		{
			int port = Ui.Port();
			SharedDictionary server = Server(port);
			Bar ann = Start("ann@x.org", "Ann", port);
			Bar bob = Start("bob@x.org", "Bob", port);
			View(bob);
			Ui.Wait(() => View(ann).People.Count == 2);
			View(ann).Owner.CreateGroup("Team");
			Ui.Wait(() => GroupViews(ann).Count == 1);
			GroupView annView = (GroupView) new ArrayList(GroupViews(ann).Values)[0];
			ContextMenu menu = Ui.Field<ContextMenu>(annView, "groupMenu");
			// The popup handler fills the menu. Its names are sorted because their order is not
			// asserted, and a disabled entry is tagged " (member)", so the creator is listed as a
			// member and the other person can still be added.
			Ui.Call(annView, "groupMenu_Popup", menu, EventArgs.Empty);
			ArrayList names = new ArrayList();
			foreach (MenuItem item in menu.MenuItems)
				names.Add(item.Text + (item.Enabled ? "" : " (member)"));
			names.Sort();
			Assert.Equal(new object[] { "-", "Ann (member)", "Bob", "Chat", "Video" }, names.ToArray());

			foreach (MenuItem item in menu.MenuItems)
				if (item.Text == "Bob")
					item.PerformClick();
			Ui.Wait(() => GroupViews(bob).Count == 1);
			GroupView bobView = (GroupView) new ArrayList(GroupViews(bob).Values)[0];
			foreach (MenuItem item in menu.MenuItems)
				if (item.Text == "Chat")
					item.PerformClick();
			Ui.Wait(() => annView.ItemViews.Count == 1 && bobView.ItemViews.Count == 1);

			// The X on the second bar's group leaves the group: that bar loses its view and the
			// first bar's group no longer lists the person.
			Ui.Call(bobView, "deleteLbl_Click", null, EventArgs.Empty);
			Ui.Wait(() => GroupViews(bob).Count == 0 && !annView.Group.ContainsMember(new Person(null, "/people/bob@x.org")));
			ann.Close();
			bob.Close();
		});

		[Fact]
		public void HoveringGrowsAndShowsItemsDoubleClickSeparatesAndXDeletes() => Ui.Run(delegate
		{
			Bar ann, bob;
			SharedDictionary server;
			GroupView[] views = Team(out ann, out bob, out server);
			CommunityView community = View(ann);
			// With 20 free pixels, the new item is 20 high and the group is 36, which leaves 16
			// for the group itself, the same as the MinHeight checked after the delete.
			typeof(CommunityView).GetField("freespace", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(community, 20);
			views[0].Group.CreateItem("Chat");
			Ui.Wait(() => views[0].ItemViews.Count == 1 && views[1].ItemViews.Count == 1);
			ItemView item = (ItemView) new ArrayList(views[0].ItemViews)[0];
			Assert.Equal(20, item.Height);
			Assert.Equal(36, views[0].Height);

			Ui.Call(item, "itemView_MouseEnter", item, EventArgs.Empty);
			Assert.True(ann.TransientHost.Visible);
			Assert.IsType<ItemToolTipView>(ann.TransientHost.Controls[0]);
			Assert.Equal(ann.Left, ann.TransientHost.Right);
			// Seven more free pixels are given out over three focus changes: the item grows from
			// 20 to 27, the group from 36 to 43, and no free space is left.
			typeof(CommunityView).GetField("freespace", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(community, 7);
			for (int i = 0; i < 3; i++)
				community.ChangeFocus(null);
			Assert.Equal(27, item.Height);
			Assert.Equal(43, views[0].Height);
			Assert.Equal(0, community.Freespace);

			Ui.Call(views[0], "titleLbl_MouseEnter", views[0], EventArgs.Empty);
			GroupToolTipView all = Assert.IsType<GroupToolTipView>(ann.TransientHost.Controls[0]);
			Assert.Equal(1, Ui.Field<Panel>(all, "itemPanel").Controls.Count);

			// A double-click is expected to open a separate form titled with the item's name, and
			// the test finds it among the open forms.
			Ui.Call(item, "itemView_DoubleClick", item, EventArgs.Empty);
			Form separate = null;
			foreach (Form form in Application.OpenForms)
				if (form.Text == "Chat")
					separate = form;
			Assert.NotNull(separate);
			separate.Close();

			Ui.Call(item, "deleteLbl_Click", item, EventArgs.Empty);
			Ui.Wait(() => views[0].ItemViews.Count == 0 && views[1].ItemViews.Count == 0);
			Assert.Equal(16, views[0].MinHeight);
			Assert.Empty(views[0].Group.Items);

			// Deleting a Video item at its master stops the camera's snapshots.
			views[0].Group.CreateItem("Video");
			Ui.Wait(() => views[0].ItemViews.Count == 1 && views[1].ItemViews.Count == 1);
			item = (ItemView) new ArrayList(views[0].ItemViews)[0];
			string key = item.Item.Key;
			// The snapshot key exists once the camera runs. After the delete, the second of quiet
			// time gives a late snapshot write the chance to bring the key back, which the final
			// assertion rules out.
			Ui.Wait(() => server.Contains(key + "/snapshot"));
			Ui.Call(item, "deleteLbl_Click", item, EventArgs.Empty);
			Ui.Wait(() => views[0].ItemViews.Count == 0 && views[1].ItemViews.Count == 0 && !server.Contains(key));
			DateTime quiet = DateTime.Now.AddSeconds(1);
			Ui.Wait(() => DateTime.Now > quiet);
			Assert.False(server.Contains(key + "/snapshot"));
			ann.Close();
			bob.Close();
		});

		[Fact]
		public void FreedSpaceGrowsGroupsAndItemsAsFarAsItGoes() => Ui.Run(delegate
		{
			int port = Ui.Port();
			Server(port);
			Bar ann = Start("ann@x.org", "Ann", port);
			CommunityView community = View(ann);
			FieldInfo freespace = typeof(CommunityView).GetField("freespace", BindingFlags.Instance | BindingFlags.NonPublic);
			community.Owner.CreateGroup("A");
			community.Owner.CreateGroup("B");
			Ui.Wait(() => GroupViews(ann).Count == 2);
			GroupView[] views = (GroupView[]) new ArrayList(GroupViews(ann).Values).ToArray(typeof(GroupView));
			// The first two items go to one group with 50 and then 16 free pixels, the third to
			// the other group with 20. That gives 16 + 50 + 16 = 82 and 16 + 20 = 36.
			foreach (int space in new int[] { 50, 16, 20 })
			{
				GroupView view = views[space == 20 ? 1 : 0];
				int count = view.ItemViews.Count;
				freespace.SetValue(community, space);
				view.Group.CreateItem("Chat");
				Ui.Wait(() => view.ItemViews.Count == count + 1);
			}
			Assert.Equal(new int[] { 82, 36 }, new int[] { views[0].Height, views[1].Height });

			// An odd amount goes to two groups below their maximum, and no more.
			community.ReleaseSpace(3);
			// Exactly the 3 pixels are added across both groups, no more.
			Assert.Equal(82 + 36 + 3, views[0].Height + views[1].Height);

			// With one item at its maximum or minimum, the other takes all of the change.
			Panel items = Ui.Field<Panel>(views[0], "itemPanel");
			foreach (int change in new int[] { 4, -20 })
			{
				// Growing by 4 and then shrinking by 20 must always leave the item heights summing
				// to the item panel's height.
				views[0].Height += change;
				int total = 0;
				foreach (ItemView item in views[0].ItemViews)
					total += item.Height;
				Assert.Equal(items.Height, total);
			}
			ann.Close();
		});

		[Fact]
		public void ClosingTheBarLogsOut() => Ui.Run(delegate
		{
			Bar ann, bob;
			SharedDictionary server;
			GroupView[] views = Team(out ann, out bob, out server);
			views[0].Group.CreateItem("Chat");
			// A second Chat item is made through the first bar's dictionary with the other person
			// as the given Person. The item left in the second bar after the close must be one it
			// is master of.
			ItemStub.CreateItem(Ui.Field<SharedDictionary>(ann, "sd"), "Chat", new Person(null, "/people/bob@x.org"), views[0].Group);
			Ui.Wait(() => views[0].ItemViews.Count == 2 && views[1].ItemViews.Count == 2);
			SharedDictionary sd = Ui.Field<SharedDictionary>(ann, "sd");
			ann.Close();
			// Logging out means the dictionary is closed, the server holds "Offline" as the
			// person's status, and the item the closing bar made is gone from the other bar.
			Ui.Wait(() => sd.Status == ConnectionStatus.Closed && "Offline".Equals(server["/people/ann@x.org/status"]) && views[1].ItemViews.Count == 1);
			Assert.True(((ItemView) new ArrayList(views[1].ItemViews)[0]).Item.Master);
			bob.Close();
		});

		[Fact]
		public void GroupLinksFollowMembership() => Ui.Run(delegate
		{
			// This dictionary is never opened, so it has no links: each set stores the value and
			// notifies subscriptions before it returns, and no assertion here needs to wait.
			SharedDictionary sd = new SharedDictionary();
			Owner ann = new Owner(sd, "ann@x.org", "Ann");
			Person bob = new Person(sd, "/people/bob@x.org");
			sd[bob.Key] = "Bob";
			ArrayList added = new ArrayList(), removed = new ArrayList();
			ann.newGroup += delegate(object sender, GroupEventArgs e) { added.Add(e.Group.Name); };
			ann.removeGroup += delegate(object sender, GroupEventArgs e) { removed.Add(e.Group.Key); };
			ann.CreateGroup("Team");
			Group team = (Group) ann.AllGroups[0];
			// Creating the group raises newGroup once and puts it in MyGroups; People counts the
			// owner and the added person.
			team.AddMember(bob);
			Assert.Equal(new object[] { "Team" }, added.ToArray());
			Assert.Single(ann.MyGroups);
			Assert.Equal(2, ann.People.Count);
			Assert.True(team.ContainsMember(bob));

			// The owner is not a member of this group, so it appears in AllGroups but not in
			// MyGroups, even though its member was added before its name was set.
			new Group(sd, ann, "/groups/other").AddMember(bob);
			sd["/groups/other"] = "Other";
			Assert.Equal(2, ann.AllGroups.Count);
			Assert.Single(ann.MyGroups);

			// Removing the owner raises removeGroup with the team's key and empties MyGroups,
			// while the other member stays in the group.
			team.RemoveMember(ann);
			Assert.Equal(new object[] { team.Key }, removed.ToArray());
			Assert.Empty(ann.MyGroups);
			Assert.True(team.ContainsMember(bob));
		});
	}
}
