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

		/// <summary>
		/// Leaves the dictionary and key null, so Name throws until both are set.
		/// </summary>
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
			// Links the group under this person's "/group#" entry, as items are linked to groups.
			string groupKey = key + "/group#";
			sd[groupKey] = group.Key;
		}
		
	}

}
