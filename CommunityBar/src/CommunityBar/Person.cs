/*
 * Wraps one person's key in the shared dictionary. The person's name is stored at that key, and
 * group memberships are stored as link entries beneath it.
 */
using System.Collections;
using System.Windows.Forms;
using Collabrary;


namespace CommunityBar
{
	/// <summary>
	/// Summary description for Person.
	/// </summary>
	public class Person
	{
		protected SharedDictionary sd;
		protected string key;

		public Person()
		{
		}

		public Person(SharedDictionary sd, string key)
		{
			this.sd = sd;
			this.key = key;
		}

		public string Key 
		{
			get { return key; }
		}

		public string Name
		{
			get
			{
				return ((string) sd[key]);
			}
		}

		public void AddGroup(Group group)
		{
			// Written under key + "/group#", and read back by Group.Find using the "/group"
			// prefix.
			sd[key + "/group#"] = group.Key;
		}

		public void RemoveGroup(Group group)
		{
			foreach (SDItem link in Group.Find(sd, key + "/group", group.Key))
				sd[link.Key] = null;
		}

		/// <summary>
		/// The groups that this person's "/group" links name.
		/// </summary>
		public ArrayList MyGroups
		{
			get
			{
				ArrayList groups = new ArrayList();
				// The null criterion is passed through to Group.Find, and each returned link's
				// value is used as a group key.
				foreach (SDItem link in Group.Find(sd, key + "/group", null))
					groups.Add(new Group(sd, this, (string) link.Value));
				return groups;
			}
		}
		
	}

}
