using Collabrary;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SideItem {
	/// <summary>
	/// Side item name
	/// </summary>
	public class ItemNameAttribute : Attribute {
		private string name;

		/// <summary>
		/// The label is stored as given; a null or empty name is accepted without a check.
		/// </summary>
		public ItemNameAttribute(string name) => this.name = name;

		/// <summary>
		/// The setter lets the label change after construction, so a reader of the attribute sees
		/// whatever value was last assigned.
		/// </summary>
		public string Name {
			get => name;
			set => name = value;
		}
	}

	/// <summary>
	/// Side item interface
	/// </summary>
	public interface IItem {
		/// <param name="sd">The dictionary the master shares for all peers</param>
		/// <param name="path">Special path when starting the item</param>
		/// <param name="master">whether this instance is the master</param>
		void StartItem(SharedDictionary sd, string path, bool master);

		/// <summary>
		/// Called to end the item; StartItem is the only member here that receives the shared
		/// dictionary, so a stopped item gets no session data until it is started again.
		/// </summary>
		void StopItem();

		/// <summary>
		/// Sticky little window
		/// </summary>
		Control GetTile(Size size);

		/// <summary>
		/// Task window: stored if requested from Sidebar.AddTransientLast;
		/// closed when replaced or lose focus. Will get one chance to handle
		/// Escape key. Got height, and rigid width.
		/// </summary>
		Control GetTransientFocus(Size size);

		/// <summary>
		/// If there were no drops this getting called when the last of its original
		/// type is separated; if there where drops, get its list of bubbles; separate the
		/// other into their own instances and add them each with MIT_Separated.
		/// </summary>
		void SeparateItem();

		// Item sizing
		// The sidebar and its items know approximately the height they need, width they can have.

		/// <summary>
		/// Needed height (thus not filled, that needs rigid width). The sidebar may choose to
		/// show only a smaller height, then the divider gets a dot and can be dragged to show it
		/// </summary>
		int MaxHeight();

		/// <summary>
		/// Get this if the space is too small.
		/// A minimum 40 points high and 50 points wide (if or should be decided by style) will be used on the sidebar.
		/// </summary>
		int MinHeight();

		/// <summary>
		/// Rigid width
		/// </summary>
		void SetWidth(int width);
	}
}
