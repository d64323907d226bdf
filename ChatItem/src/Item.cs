/*
 * Shows one shared text entry from a SharedDictionary as a small tile and as an editable box, and
 * keeps both in step with the dictionary in each direction. StartItem must run first: it binds the
 * dictionary and key, reads the name from the key and the text from key + "/text", and subscribes
 * to later changes of that text. Changes that arrive through the subscription refresh every view
 * and turn the tile red. Edits in either text box are written back under the same key.
 * SeparateItem opens an optional larger window whose box is kept equal to the inline one.
 */
using System;
using SideItem;
using System.Drawing;
using System.Windows.Forms;
using Collabrary;

namespace ChatItem
{
   [ItemName("Chat")]
   public class Item : IItem
   {
      /// <summary>
      /// Set by StartItem and null until then, so SeparateItem and the edit handlers need StartItem
      /// to have run first.
      /// </summary>
      SharedDictionary sd;
      private Subscription changeSub;
      string key;
      private bool master=false;
      private Tile tile;

      private RichTextBox transEntry;
      private RichTextBox separate;

      public Item()
      {
         tile = new Tile();
         transEntry = new RichTextBox();
         transEntry.Font = new Font("Times New Roman", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((Byte)(0)));
         transEntry.RightToLeft = RightToLeft.No;

         transEntry.BackColor = Color.FromArgb(255, 255, 128);
         transEntry.ForeColor = Color.Black;

      }

      public void StartItem(SharedDictionary sd, string path, bool master)
      {
         this.sd = sd;
         this.key = path;
         this.master = master;
         // The item's own entry holds its name.
         tile.Name = (String)sd[key];
         UpdateText((String)sd[key + "/text"]);
         changeSub = sd.Subscribe(key + "/text");
         changeSub.Notified += new SubscriptionEvents_NotifiedEventHandler(changeSub_Notified);

         // Hooked after the first fill, so it writes nothing back to the dictionary.
         transEntry.TextChanged += new EventHandler(transEntry_TextChanged);
      }

      public void SeparateItem()
      {
         Form separateForm = new Form();
         
         separate = new RichTextBox();
         separate.Font = new Font("Times New Roman", 12F, FontStyle.Regular, GraphicsUnit.Point, ((Byte)(0)));
         separate.Dock = DockStyle.Fill;
         separate.RightToLeft = RightToLeft.No;
         separate.Text = (String)sd[Key + "/text"];
         separate.BackColor = Color.FromArgb(255, 255, 128);
         separate.ForeColor = Color.Black;

         
         separate.TextChanged += new EventHandler(separate_TextChanged);

         separateForm.Text = tile.Name;
         separateForm.Controls.Add(separate);
         separateForm.Show();
      }
      

      public void StopItem()
      {
      }

      public string Key
      {
         get
         {
            return key;
         }
      }

      /// <summary>
      /// Resets the tile from red to the normal yellow, so a change counts as seen once focus is
      /// given, then hands back the editable box.
      /// </summary>
      public Control GetTransientFocus(Size size)
      {
         tile.Inspect();
         return transEntry;
      }

      public Control GetTile(Size size)
      {
         tile.Height = size.Height;
         tile.Width = size.Width;
         return tile;
      }

      public int MaxHeight()
      {
         return 50;
    }

    public int MinHeight()
      {
         return 16;
      }
      
      public void SetWidth(int width)
      {
      }

      
    /// <summary>
    /// Runs for changes of key + "/text"; val is cast to string, so a non-string value throws here.
    /// </summary>
    private void changeSub_Notified(string Key, string instance, object val, 
			SubscriptionNotifyStyle reason, object prev)
    {
			UpdateText((string)val);

			tile.Change();
    }
	

    private void UpdateText(string text)
    {
			tile.MessageText = text;
        transEntry.Text = text;

        // separate stays null until SeparateItem has run, so the larger window is updated only
        // once it exists.
        if (separate != null)
		     separate.Text = text;
    }

		private void transEntry_TextChanged(object sender, EventArgs e)
		{

			string newText = transEntry.Text;


			sd[Key + "/text"] = newText;

			tile.MessageText = newText;
			//Update other window
			if (separate != null)
			if (separate.Text != newText)
				separate.Text = newText;
		}

		private void separate_TextChanged(object sender, EventArgs e)
		{
			string newText = separate.Text;

         // Only a real difference is written. Setting transEntry.Text below raises its own
         // handler, which finds separate already equal and stops there.
         if (newText != transEntry.Text)
         {
            sd[Key + "/text"] = newText;
            tile.MessageText = newText;
            //Update other window
            transEntry.Text = newText;				
         }
		}
    


    
   }
}
