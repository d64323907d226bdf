using System;
using System.Collections;
using Collabrary;
using System.Windows.Forms;
using SideItem;

namespace CommunityBar
{
    #region event stuff
    public class ItemChangeEventArgs : EventArgs
    {
        ItemStub item;
        public ItemChangeEventArgs(ItemStub item)
        {
            this.item = item;
        }

        public ItemStub Item { get { return item; } }
    }

    public class ItemRemoveEventArgs : EventArgs
    {
        private string key;
        public ItemRemoveEventArgs(string key)
        {
            this.key = key;
        }
        public string Key { get { return this.key; } }
    }
    #endregion

    /// <summary>
    /// a group is a collection of social items owned by the
    /// group.
    /// </summary>
    public class Group
    {
        #region members
        private SharedDictionary sd;
        private Subscription itemChange;
        private string key; // in the sd tree.
        private ArrayList items; // collection of all the items
        private Person owner;
        #endregion

        #region creation
        /// <summary>
        /// The group at key; its items load only through LoadExistingItems.
        /// </summary>
        public Group(SharedDictionary sd, Person owner, string key)
        {
            this.sd = sd;
            this.owner = owner;
            this.key = key;
            this.items = new ArrayList();
        }

        public static void CreateGroup(SharedDictionary sd,
            Person owner, string groupName)
        {
            // Each group lives under /groups/ with a fresh GUID as its key. The node's value is
            // the group name, which Name reads back, and the owner's key is stored under member#.
            string groupKey = "/groups/" + sd.NewGuid();
            sd[groupKey] = groupName;
            sd[groupKey + "/member#"] = owner.Key;
        }
        #endregion

        #region adding more children and removing itself
        /// <summary>
        /// Add a new item to the group.
        /// </summary>
        /// <param name="type">An item type.</param>
        public void CreateItem(string type)
        {
            ItemStub.CreateItem(sd, type, owner, this);
        }
        #endregion

        #region events and handlers

        public event 
            AddItemChangeEventHandler addItemChange;

        public event 
            DeleteItemChangeEventHandler deleteItemChange;

        #endregion

        #region properties

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// The name of the group, accessed from the
        /// shared dictionary.
        /// </summary>
        public string Name 
        {
            get 
            {
                return (string) sd[Key];
            }
        }

        public string Key {  get { return key; } }
        /// <summary>
        /// Property by which one can access the items.
        /// </summary>
        public ArrayList Items { get { return items; } }
        #endregion

        public void AddMember(Person person)
        {
            // This writes to the same member# path that CreateGroup used for the owner.
            sd[Key + "/member#"] = person.Key;
        }

        public bool ContainsMember(Person person)
        {
            return Find(sd, Key + "/member", person.Key).Count > 0;
        }

        public void RemoveMember(Person person)
        {
            foreach (SDItem link in Find(sd, Key + "/member", person.Key))
                sd[link.Key] = null;
        }

        /// <summary>
        /// The entries right below prefix (no "/" after it), only those holding value unless it
        /// is null.
        /// </summary>
        public static ArrayList Find(SharedDictionary sd, string prefix, string value)
        {
            ArrayList found = new ArrayList();
            foreach (SDItem item in sd)
                if (item.Key.StartsWith(prefix) && item.Key.IndexOf('/', prefix.Length) < 0
                    && (value == null || value.Equals(item.Value)))
                    found.Add(item);
            return found;
        }

        /// <summary>
        /// Adds the items linked now, then follows the links.
        /// </summary>
        public void LoadExistingItems()
        {
            foreach (SDItem link in Find(sd, key + "/item", null))
                itemChange_Notified(link.Key, null, link.Value, SubscriptionNotifyStyle.snsPut, null);
            itemChange = sd.Subscribe(key + "/item*");
            itemChange.Notified += new SubscriptionEvents_NotifiedEventHandler(itemChange_Notified);
        }

        #region infrastructure for event delegation

        public void AddItem(ItemStub item)
        {
            Items.Add(item);
        }
              
        public void DeleteGroup()
        {
            // cleanup the items
            // Items are deleted while the group node still exists; clearing the node comes last.
            foreach (ItemStub item in Items)
            {
                item.Delete();
            }
            // destroy the tree in the shared dictionary
            sd[key] = null;
        }

        private void itemChange_Notified(string Key,
            string instance, object val, SubscriptionNotifyStyle reason,
            object prev)
        {
            // On snsPut, val is the new item's key. A stub is built and added to Items before
            // listeners are told.
            if(reason == SubscriptionNotifyStyle.snsPut)
            {
                ItemStub item = new ItemStub(sd, this, owner, (string) val);
                AddItem(item);
                ItemChangeEventArgs itemChangeEventArgs = 
                    new ItemChangeEventArgs(item);
                OnAddItemChange(itemChangeEventArgs);
            }
            else if (reason == SubscriptionNotifyStyle.snsDelete)
            {
                // On snsDelete, the removed item's key is taken from prev, and its stub leaves
                // Items.
                foreach (ItemStub item in items)
                    if (item.Key == (string) prev)
                    {
                        items.Remove(item);
                        break;
                    }
                ItemRemoveEventArgs e = new ItemRemoveEventArgs((string) prev);
                OnDeleteItemChange(e);
            }

        }

        private void OnAddItemChange(ItemChangeEventArgs e)
        {
            // The null check avoids invoking an event that has no subscribers.
            if (addItemChange != null)
                addItemChange(this, e);
        }

        private void OnDeleteItemChange(ItemRemoveEventArgs e)
        {
            if (deleteItemChange != null)
                deleteItemChange(this, e);
        }


        #endregion

        public ItemFactory ItemFactory
        {
            get { return global::CommunityBar.ItemFactory.GetItemFactory(sd); }
        }
    }
}
