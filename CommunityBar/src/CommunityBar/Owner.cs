/*
 * Represents the logged-in person in a shared dictionary of people and groups. The constructor
 * publishes the person's name and "Online" status and subscribes to every group's member links.
 * Each membership put or delete that names this person updates the owner's groups and raises
 * newGroup or removeGroup. AllGroups and People rebuild their wrappers from key lookups on each
 * read. LogOut deletes this person's items in each of its groups and then sets the status to
 * "Offline".
 */
using System;
using System.Collections;
using System.Windows.Forms;

using Collabrary;

using SideItem;
using MeldaRel.AppBars;

namespace CommunityBar
{
	public class Owner : Person
	{
		/// <summary>
		/// Raised when this person joins a group, and by RestoreGroups once for each group already
		/// held.
		/// </summary>
		public event NewGroupEventHandler newGroup;
		public event GroupRemovedEventHandler removeGroup;

		/// <summary>
		/// Logs the person in as "/people/email": the display name, the status "Online", and a
		/// subscription to the groups' member links.
		/// </summary>
		public Owner(SharedDictionary sd, string email, string displayName) : base(sd, "/people/" + email)
		{
			sd[key] = displayName;
			sd[key + "/status"] = "Online";
			// The wildcard matches member links of every group, so the handler has to filter for
			// links that name this person.
			groupChangeSub = sd.Subscribe("/groups/*/member*");
			groupChangeSub.Notified += new SubscriptionEvents_NotifiedEventHandler(groupChangeSub_Notified);
		}

		/// <summary>
		/// Every group of the community.
		/// </summary>
		public ArrayList AllGroups
		{
			get
			{
				ArrayList groups = new ArrayList();
				// Each read queries the dictionary again and wraps every key in a new Group, so
				// the list is a snapshot.
				foreach (SDItem item in Group.Find(sd, "/groups/", null))
					groups.Add(new Group(sd, this, item.Key));
				return groups;
			}
		}

		/// <summary>
		/// Every person of the community.
		/// </summary>
		public ArrayList People
		{
			get
			{
				ArrayList people = new ArrayList();
				foreach (SDItem item in Group.Find(sd, "/people/", null))
					people.Add(new Person(sd, item.Key));
				return people;
			}
		}

		/// <summary>
		/// Deletes the items in the group that this owner made.
		/// </summary>
		public void RemoveItemsInGroup(Group group)
		{
			// Each link's value is an item key whose details record names its creator; items with
			// no details are left untouched.
			foreach (SDItem link in Group.Find(sd, group.Key + "/item", null))
			{
				Struct details = (Struct) sd[(string) link.Value + "/details"];
				if (details != null && (string) details["owner"] == key)
					ItemStub.Delete(sd, group.Key, (string) link.Value);
			}
		}

		public void CreateGroup(string groupName)
		{
			Group.CreateGroup(sd, this, groupName);
		}

		public void RestoreGroups()
		{
			foreach (Group g in MyGroups)
			{
				GroupEventArgs args = new GroupEventArgs(g);
				if (this.newGroup != null)
					newGroup(this, args);
			}

		}

		protected virtual void OnNewGroup(GroupEventArgs e)
		{
			if (newGroup != null)
				newGroup(this, e);

		}

		private Subscription groupChangeSub;
		private void groupChangeSub_Notified(string Key, string instance, object val, SubscriptionNotifyStyle reason, object prev)
		{
			// A put carries the new value and a delete carries the previous one, so either match
			// means this person's membership changed.
			if ((string)val == this.Key || (string)prev == this.Key)
			{
				// The group key is the notification key up to its last slash, so
				// "/groups/g1/member2" gives "/groups/g1".
				int index = Key.LastIndexOf("/");
				string groupKey = Key.Substring(0, index);
				Group g = new Group(sd, this, groupKey);
				if (reason.Equals(SubscriptionNotifyStyle.snsPut))
				{
					this.AddGroup(g);
					GroupEventArgs args = new GroupEventArgs(g);
					if (this.newGroup != null)
						newGroup(this, args);
				}
				else if (reason.Equals(SubscriptionNotifyStyle.snsDelete))
				{
					this.RemoveGroup(g);
					GroupEventArgs args = new GroupEventArgs(g);
					if (this.removeGroup != null)
						removeGroup(this, args);
				}
			}
		}

		public void LogOut()
		{
			// Delete associated group bars
			foreach (Group group in MyGroups)
				RemoveItemsInGroup(group);
			sd[key + "/status"] = "Offline";
		}
	}

	public delegate void AddItemChangeEventHandler(object sender, ItemChangeEventArgs e);
	public delegate void DeleteItemChangeEventHandler(object sender, ItemRemoveEventArgs e);
	public delegate void NewGroupEventHandler(object sender, GroupEventArgs e);
	public delegate void GroupRemovedEventHandler(object sender, GroupEventArgs e); 

}
