using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using Collabrary;
using MeldaRel.AppBars;

namespace CommunityBar
{
	/// <summary>
	/// Summary description for GroupView.
	/// </summary>
	public class GroupView : System.Windows.Forms.UserControl
	{
        #region members
        /// <summary>
        /// A list of views to the group's children items.
        /// </summary>
        ArrayList views;

        /// <summary>
        /// the underlying group
        /// </summary>
        Group group;

        /// <summary>
        /// label displaying the title of the group view.
        /// </summary>
        System.Windows.Forms.Label titleLbl;

        /// <summary>
        /// panel holding the group's item views.
        /// </summary>
        System.Windows.Forms.Panel itemPanel;

        /// <summary>
        /// button used to trigger the removal of the user
        /// from the group.
        /// </summary>
        System.Windows.Forms.Label deleteLbl;

        CommunityView communityView;

        bool mouseInside;

        int maxHeight;
        int minHeight;

        private System.Windows.Forms.ContextMenu groupMenu;

        Hashtable peopleKeys;

        GroupToolTipView transientView;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;
        #endregion

        public GroupView(CommunityView communityView, Group group)
        {
            InitializeComponent();
            this.communityView = communityView;
            this.group = group;
            this.titleLbl.Text = this.group.Name;
            views = new ArrayList();
            mouseInside = false;
            // maxHeight and minHeight start at the title height, and each added item view adds its
            // own limits to them.
            this.maxHeight = this.titleLbl.Height;
            this.minHeight = this.maxHeight;
            peopleKeys = new Hashtable();
            // No item views exist yet, so MaxHeight here equals the title label height (16 in the
            // designer).
            Height = this.communityView.RequestSpace(this, 
                MaxHeight);
            // Handlers are attached before LoadExistingItems, so any item events raised during the
            // load reach this view.
            this.group.addItemChange += new
                AddItemChangeEventHandler(
                group_addItemChange);
            this.group.deleteItemChange += new
                DeleteItemChangeEventHandler(
                group_deleteItemChange);
            this.group.LoadExistingItems();
        }

        /// <summary>
        /// This returns the maximum height the view can get, based on the
        /// height of its title bar and all children item views.
        /// </summary>
        /// <returns>The computed maximum height</returns>
        public int MaxHeight 
        {
            get
            {
                // MaxHeight is recomputed from the current item views on each read and does not
                // use the maxHeight field.
                int height = titleLbl.Height;
                foreach (ItemView view in ItemViews)
                    height += view.MaxHeight;
                return height;
            }
        }
        public int MinHeight { get { return minHeight; } }
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.titleLbl = new System.Windows.Forms.Label();
            this.groupMenu = new System.Windows.Forms.ContextMenu();
            this.deleteLbl = new System.Windows.Forms.Label();
            this.itemPanel = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // titleLbl
            // 
            this.titleLbl.BackColor = System.Drawing.Color.Silver;
            this.titleLbl.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.titleLbl.ContextMenu = this.groupMenu;
            this.titleLbl.Dock = System.Windows.Forms.DockStyle.Top;
            this.titleLbl.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.titleLbl.Location = new System.Drawing.Point(0, 0);
            this.titleLbl.Name = "titleLbl";
            this.titleLbl.Size = new System.Drawing.Size(150, 16);
            this.titleLbl.TabIndex = 0;
            this.titleLbl.Text = "label1";
            this.titleLbl.MouseEnter += new System.EventHandler(this.titleLbl_MouseEnter);
            this.titleLbl.MouseLeave += new System.EventHandler(this.titleLbl_MouseLeave);
            // 
            // groupMenu
            // 
            this.groupMenu.Popup += new System.EventHandler(this.groupMenu_Popup);
            // 
            // deleteLbl
            // 
            this.deleteLbl.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.deleteLbl.BackColor = System.Drawing.Color.Silver;
            this.deleteLbl.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.deleteLbl.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.deleteLbl.Location = new System.Drawing.Point(136, 0);
            this.deleteLbl.Name = "deleteLbl";
            this.deleteLbl.Size = new System.Drawing.Size(16, 16);
            this.deleteLbl.TabIndex = 1;
            this.deleteLbl.Text = "X";
            this.deleteLbl.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.deleteLbl.Click += new System.EventHandler(this.deleteLbl_Click);
            // 
            // itemPanel
            // 
            this.itemPanel.BackColor = System.Drawing.Color.White;
            this.itemPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.itemPanel.Location = new System.Drawing.Point(0, 16);
            this.itemPanel.Name = "itemPanel";
            this.itemPanel.Size = new System.Drawing.Size(150, 115);
            this.itemPanel.TabIndex = 2;
            this.itemPanel.Resize += new System.EventHandler(this.itemPanel_Resize);
            // 
            // GroupView
            // 
            this.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(64)), ((System.Byte)(64)), ((System.Byte)(64)));
            this.Controls.Add(this.itemPanel);
            this.Controls.Add(this.deleteLbl);
            this.Controls.Add(this.titleLbl);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 6F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.Name = "GroupView";
            this.Size = new System.Drawing.Size(150, 131);
            this.Load += new System.EventHandler(this.GroupView_Load);
            this.ResumeLayout(false);

        }
		#endregion

        #region context menu
        public void MakeMenu()
        {
            // peopleKeys maps a menu item's Index to its Person. The indices line up only because
            // groupMenu_Popup clears the menu first. Counting starts with the item types and then
            // the separator. Example: three item types take indices 0 to 2 and the separator takes
            // 3, so the first person is 4.
            peopleKeys.Clear();
            int itemCount = 0;
            ItemFactory factory = group.ItemFactory;
            ICollection names = factory.GetItemTypeNames();
            MenuItem item;
            foreach (string name in names)
            {
                item = new MenuItem(name);
                item.Click += 
                    new EventHandler(addItemMenuItem_Click);
                groupMenu.MenuItems.Add(item);
                itemCount++;
            }
            groupMenu.MenuItems.Add(new MenuItem("-"));
            itemCount++;
            ICollection people = communityView.People;
            MenuItem personItem;
            foreach (Person person in people)
            {
                personItem = new MenuItem(person.Name);
                // Existing members stay listed but disabled and get no click handler.
                if (group.ContainsMember(person))
                    personItem.Enabled = false;
                else
                    personItem.Click += 
                    new EventHandler(addPersonMenuItem_Click);
                groupMenu.MenuItems.Add(personItem);
                peopleKeys.Add(itemCount, person);
                itemCount++;
            }
        }
        #endregion

        #region properties

        public bool MouseInside { get { return mouseInside; }
            set { mouseInside = value; } }

        #endregion

        private void GroupView_Load(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// Add view for a new child item.
        /// </summary>
        /// <param name="item">The new item.</param>
        private void AddNewItemView(ItemStub item)
        {
            SuspendLayout();
            ItemView view = new ItemView(this, item);
            view.Dock = DockStyle.Top;
            maxHeight += view.MaxHeight;
            // The group's limits grow by the new item's own limits.
            minHeight += view.MinHeight;
            itemPanel.Controls.Add(view);
            view.BringToFront();
            ResumeLayout(true);
        }

        private void deleteLbl_Click(object sender, System.EventArgs e)
        {
            group.RemoveMember(
                this.communityView.Owner);
        }

        #region MouseInteractions

        private void titleLbl_MouseEnter(object sender, System.EventArgs e)
        {
            mouseInside = true;
            // A group with no items shows no pop-up.
            if (itemPanel.Controls.Count > 0)
            {
                BarToolTip tooltip = communityView.TransientView;
                tooltip.InTile = true;
                // The pop-up view is built on the first hover and refreshed on later ones.
                if (transientView == null)
                {
                    transientView =
                        new GroupToolTipView(tooltip, this);
                }
                else transientView.RefreshView();
                tooltip.SetDisplay(transientView);
                tooltip.Active();
            }
        }

        /// <summary>
        /// Property giving access to the underlying group.
        /// </summary>
        public Group Group { get { return group; } }
        public CommunityView CommunityView { get { return communityView; } }

        private void titleLbl_MouseLeave(object sender, System.EventArgs e)
        {
            mouseInside = false;
            communityView.TransientView.InTile = false;
            communityView.TransientView.InActive();
        }

        public void ChangeFocus()
        {
            if (mouseInside)
            {
                // Only the first item with the mouse inside changes focus.
                foreach (ItemView view in itemPanel.Controls)
                    if (view.MouseInside)
                    {
                        view.ChangeFocus();
                        break;
                    }
            }            
        }
        #endregion

        private void addPersonMenuItem_Click(object sender, EventArgs e)
        {
            // Index is the item's position in groupMenu, which MakeMenu used as the key in
            // peopleKeys.
            int index = ((MenuItem) sender).Index;
            Person person = (Person) peopleKeys[index];
            // Membership is checked again because it lives in the shared dictionary and may have
            // changed since the menu opened.
            if(!group.ContainsMember(person))
                group.AddMember(person);
        }

        private void addItemMenuItem_Click(object sender, EventArgs e)
        {
            // The menu text is the item type name taken from the factory.
            string text = ((MenuItem) sender).Text;
            group.CreateItem(text);
        }

        /// <summary>
        /// Interface with CommView.
        /// Once GroupView has released space, it should
        /// adapt to its own new height.
        /// </summary>
        /// <param name="released">the amount of space
        /// released</param>
        public int RequestSpace(int requested)
        {
            // The group grows by what the community view grants; the grant is the requester's, so
            // the item panel hands none of it to the other items.
            int granted = communityView.RequestSpace(this, requested);
            itemPanel.Resize -= new EventHandler(itemPanel_Resize);
            Height += granted;
            itemPanel.Resize += new EventHandler(itemPanel_Resize);
            return granted;
        }

        public void ReleaseSpace(int released)
        {
            // Height and maxHeight shrink first. The community view may then hand the space back
            // to groups below their MaxHeight, including this one.
            this.Height -= released;
            this.maxHeight -= released;
            communityView.ReleaseSpace(released);
        }

        /// <summary>
        /// By Managing itemHeights, GroupView gets different
        /// heights to use.  The item heights are managed
        /// so the items do not grow smaller than their minheight.
        /// The group can grow only to the sum of all the
        /// heights of its child item.
        /// </summary>
        private void itemPanel_Resize(object sender, EventArgs e)
        {
            if (itemPanel.Controls.Count > 0)
            {
                // When the totals are equal, ResizeItems is called with zero and changes nothing.
                int totalHeight = 0;
                // figure out how the panel height compares with the
                // current items heights
                foreach (ItemView view in itemPanel.Controls)
                    totalHeight += view.Height;
                // if the panel has shrunk, have items shrink
                if (totalHeight > itemPanel.Height)
                    ResizeItems(false,
                        totalHeight - itemPanel.Height);
                else // the panel has grown, have items grow
                    ResizeItems(true, 
                        itemPanel.Height - totalHeight);
            }
        }

        /// <summary>
        /// Delete the view for a child item with the given key.
        /// </summary>
        /// <param name="itemKey">A child item's key.</param>
        public void DeleteItemView(string itemKey)
        {
            ItemView toDelete = null;
            foreach (ItemView view in itemPanel.Controls)
            {
                if (view.Item.Key == itemKey)
                {
                    toDelete = view;
                    break;
                }
            }
            // The item ends with its view.
            toDelete.Item.Stop();
            // The removed view's height is handed back so the group and then the community can
            // reuse it.
            views.Remove(toDelete);
            minHeight -= toDelete.MinHeight;
            itemPanel.Controls.Remove(toDelete);
            ReleaseSpace(toDelete.Height);
        }

        /// <summary>
        /// Resize itemviews, by making them grow or shrink.
        /// </summary>
        /// <param name="grow">grow (true) -or- shrink (false).</param>
        /// <param name="size">The amount to grow or shrink.</param>
        private void ResizeItems(bool grow, int size)
        {
            itemPanel.SuspendLayout();
            // continue until there is no more space
            // to adjust.
            while (size > 0)
            {
                int before = size;
                // make each child grow and shrink
                // based on size
                foreach (ItemView view in itemPanel.Controls)
                    if (grow)
                    {
                        if (view.Height < view.MaxHeight && size > 0)
                        {
                            view.Height += 1;
                            size--;
                        }
                    }
                    else // shrinking
                    {
                        if (view.Height > view.MinHeight && size > 0)
                        {
                            view.Height -= 1;
                            size--;
                        }
                    }
                // stop once no child can change any more
                if (size == before)
                    size = 0;
            }
            itemPanel.ResumeLayout(true);
        }

        public ICollection ItemViews { get { return itemPanel.Controls; } }

        #region Group event handling
        private void group_deleteItemChange(
            object sender, ItemRemoveEventArgs e)
        {
            DeleteItemView(e.Key);
        }

        private void group_addItemChange(
            object sender, ItemChangeEventArgs e)
        {
            AddNewItemView(e.Item);
        }
        #endregion

        private void groupMenu_Popup(object sender, System.EventArgs e)
        {
            // The menu is rebuilt on every popup so that member states and the people list are
            // current.
            groupMenu.MenuItems.Clear();
            MakeMenu();
        }
    }
}
