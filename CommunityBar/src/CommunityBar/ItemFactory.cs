/*
 * Loads item plugin types from DLLs in the "items" folder under the current working directory and
 * creates item instances from them by name. The constructor scans every DLL and registers each
 * type that implements IItem. A type is keyed by its ItemNameAttribute name, or by its full type
 * name if it has none. MakeItem then builds one through its parameterless constructor and starts
 * it on the shared dictionary with StartItem.
 */
using System;
using System.IO;
using System.Collections;
using System.Reflection;
using Collabrary;
using SideItem;

namespace CommunityBar
{
	/// <summary>
	/// Summary description for ItemFactory.
	/// </summary>
	public class ItemFactory
	{
		private static ItemFactory factory;

		private Hashtable itemTypes;
		private SharedDictionary sd;

		private string owner;
		private string itemDirectory;

		/// <summary>
		/// The first call fixes the shared dictionary; later calls return that instance and ignore
		/// their argument.
		/// </summary>
		public static ItemFactory GetItemFactory(SharedDictionary sd)
		{
			if (factory == null)
				factory = new ItemFactory(sd);
			return factory;
		}

		public ItemFactory(SharedDictionary sd)
		{
			itemTypes = new Hashtable();
			this.sd = sd;

			itemDirectory = Directory.GetCurrentDirectory() + "\\items";
			this.LoadItems();
		}

		public IItem GetExistingItem(string key, Person owner)
		{
			String type;
			String ownerKey;

			type = ((String) sd[key]);
			ownerKey = ((String) ((Struct) sd[key + "/details"])["owner"]);
			// The creator is the master: the owner stored in the item's "/details" struct must
			// equal this person's key.
			bool master = ownerKey == owner.Key;

			return MakeItem(key, type, master); 
		}

		public SideItem.IItem CreateNewItem(string key, string type)
		{
			return this.MakeItem(key, type, true);
		}
			
	
		public IItem MakeItem(string key, string type, bool master)
		{
			// The type must be a name registered by LoadItems, and that type must have a public
			// parameterless constructor.
			ConstructorInfo ci = ((Type) itemTypes[type]).GetConstructor(Type.EmptyTypes);
			IItem result = ci.Invoke(new object[] {}) as IItem;

			result.StartItem(sd, key, master);

			return result;
		}

		public ICollection GetItemTypeNames()
		{
			return itemTypes.Keys;
		}
			

		private void LoadItems()
		{
			// Specify a name for our TypeFilter delegate.
			TypeFilter interfaceFilter = new TypeFilter(MyInterfaceFilter);

			string [] dllList = Directory.GetFiles(itemDirectory, "*.dll");
			Assembly assembly;
			foreach(string name in dllList)
			{
				// An exception while loading or reflecting a DLL skips the rest of that DLL, but
				// types already registered from it stay.
				try
				{
					assembly = Assembly.LoadFile(name);
					Type[] types = assembly.GetTypes();

					foreach(Type type in types)
					{
						// Interfaces are matched by their type name string, not by type identity.
						Type[] matches = type.FindInterfaces(interfaceFilter, typeof(IItem));
						if (matches.Length>0)
						{
							string itemName = "";
							object[] customAttributes = type.GetCustomAttributes(typeof(ItemNameAttribute), false);

							if (customAttributes.Length == 0)
								itemName = type.ToString();
							else 
								itemName = ((ItemNameAttribute) customAttributes[0]).Name;
								
							// A later type with the same name replaces an earlier one.
							itemTypes[itemName] = type;
						}
					}
				}
				catch(Exception)
				{
					// don't load it if it is in error.
				}
			}
		}

		public static bool MyInterfaceFilter(Type typeObj, Object criteriaObj) 
		{
			if (typeObj.ToString() == criteriaObj.ToString())
				return true;
			else
				return false;
		
		}

	}
}
