using System;

namespace CommunityBar
{
	/// <summary>
	/// Summary description for GroupEventArgs.
	/// </summary>
	public class GroupEventArgs : EventArgs
	{
		/// <summary>
		/// Carries the group an event concerns.
		/// </summary>
		private Group group;
		public GroupEventArgs(Group group)
		{
			this.group = group;
		}

		public Group Group
		{
			get { return group; }
		}
	}
}
