using System;
using System.Windows.Forms;
using Collabrary;
using SideItem;

namespace CommunityBar
{
	/// <summary>
	/// Summary description for ItemStub.
	/// </summary>
	public class ItemStub
	{
		private SharedDictionary sd;

		private string key;
		private Group group;
		private ItemFactory itemFactory;
		private IItem item;

		private Person owner;
		// set to true if you are the person who created it, false if not.
		private bool master;

		/// <summary>
		/// Writes the type under a new "/items/{guid}" key, then owner and group under "/details",
		/// then links the item to the group.
		/// </summary>
		public static void CreateItem(SharedDictionary sd, string type, Person owner, Group group)
		{
			string key = "/items/" + sd.NewGuid();

			sd[key] = type;

			Struct requirements = new Struct();
			requirements["owner"] = owner.Key;
			requirements["group"] = group.Key;

			// Now make its details entry
			sd[key+"/details"] = requirements;

			// Now link it into the group
			sd[group.Key + "/item#"] = key;

		}

		public ItemStub(SharedDictionary sd, Group group, Person owner, string key)
		{
			this.sd = sd;
			itemFactory = ItemFactory.GetItemFactory(this.sd);
			this.group = group;
			this.owner = owner;

			System.Diagnostics.Debug.WriteLine("Restore item");
			// Item does not already exist
			if (!sd.Contains(key))
			{
				throw(new Exception("Attempt to restore nonexistent Item: " + key));
			}

			this.key = key;
			string ownerKey;
			// Ownership is read directly here, and GetExistingItem reads it again to pick the same
			// master flag.
			ownerKey = ((String) ((Struct) this.sd[Key + "/details"])["owner"]);
			master = this.owner.Key == ownerKey;
			item =  itemFactory.GetExistingItem(Key, this.owner);
		}

		public string Key
		{
			get { return key; }
		}

		/// <summary>
		/// Removes the item and its link in the group.
		/// </summary>
		public void Delete()
		{
			Delete(sd, group.Key, key);
		}

		public static void Delete(SharedDictionary sd, string groupKey, string key)
		{
			foreach (SDItem link in Group.Find(sd, groupKey + "/item", key))
				sd[link.Key] = null;
			sd[key] = null;
		}

		public Control GetTile(System.Drawing.Size size)
		{
			return item.GetTile(size);
		}

		public Control GetTransientFocus()
		{
			// The transient view always gets a fixed 150 by 150 size.
			return item.GetTransientFocus(new System.Drawing.Size(150, 150));
		}

		public void SeparateItem()
		{
			item.SeparateItem();
		}

		public int MaxHeight
		{
			get { return item.MaxHeight();}
		}

		public int MinHeight
		{
			get { return item.MinHeight();}
		}
		
		public bool Master
		{
			get { return master; }
		}

		public int Width
		{
			set { item.SetWidth(value); }
		}

		public void Start()
		{
			item.StartItem(sd, Key, master);
		}

		public void Stop()
		{
			item.StopItem();
		}
		public Person Owner
		{
			get { return owner;}
		}
		
	}
}
