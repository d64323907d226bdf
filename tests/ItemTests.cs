/*
 * Checks the Chat and Video items as they run between two connected dictionaries. Shared opens a
 * server and a client on a free port and stores the item's type and details under /items/i on the
 * server. It waits until the client holds them, then builds one item from the server's factory and
 * one from the client's factory for another person. Each test acts on one item and waits for the
 * effect on the other.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Collabrary;
using CommunityBar;
using SideItem;
using Xunit;

namespace Tests
{
	public class ItemTests
	{
		/// <summary>
		/// The item of this type at two instances, each made by its own factory as a bar makes it:
		/// the first is the master.
		/// </summary>
		static IItem[] Shared(string type, out SharedDictionary[] sds)
		{
			int port = Ui.Port();
			sds = new SharedDictionary[] { new SharedDictionary(), new SharedDictionary() };
			sds[0].Open("tcp://*:" + port);
			SharedDictionary server = sds[0];
			// The client opens only after the server reports Opened, so it has a listener to
			// connect to.
			Ui.Wait(() => server.Status == ConnectionStatus.Opened);
			sds[1].Open("tcp://localhost:" + port);
			SharedDictionary client = sds[1];
			Ui.Wait(() => client.Status == ConnectionStatus.Opened);
			Struct details = new Struct();
			details["owner"] = "/people/ann@x.org";
			sds[0]["/items/i"] = type;
			sds[0]["/items/i/details"] = details;
			// Waiting here means the client's factory is asked for the item only after its details
			// have arrived.
			Ui.Wait(() => client.Contains("/items/i/details"));
			return new IItem[] { new ItemFactory(sds[0]).MakeItem("/items/i", type, true), new ItemFactory(sds[1]).GetExistingItem("/items/i", new Person(sds[1], "/people/bob@x.org")) };
		}

		[Fact]
		public void ChatTextReachesTheOtherTileAndTheSeparateWindowMirrorsIt() => Ui.Run(delegate
		{
			SharedDictionary[] sds;
			IItem[] chat = Shared("Chat", out sds);
			Control tile = chat[1].GetTile(new Size(150, 50));
			Label name = Ui.Field<Label>(tile, "nameLbl"), text = Ui.Field<Label>(tile, "textLbl");
			Assert.Equal("Chat", name.Text);
			Control entry = chat[0].GetTransientFocus(new Size(150, 150));
			entry.Text = "hel";
			entry.Text = "hello";
			// The tile's text label follows the entry control of the other instance; both writes
			// go out, and only the last, "hello", must end up shown.
			Ui.Wait(() => text.Text == "hello");
			Assert.Equal(Color.Red, name.BackColor);
			chat[1].GetTransientFocus(new Size(150, 150));
			// Two quick changes settle: nothing more arrives, and all hold the last text.
			DateTime quiet = DateTime.Now.AddSeconds(1);
			Ui.Wait(() => DateTime.Now > quiet);
			Assert.Equal(Color.FromArgb(255, 255, 128), name.BackColor);
			Assert.Equal(new object[] { "hello", "hello", "hello" }, new object[] { entry.Text, sds[0]["/items/i/text"], sds[1]["/items/i/text"] });

			chat[1].SeparateItem();
			RichTextBox separate = Ui.Field<RichTextBox>(chat[1], "separate");
			Assert.Equal("hello", separate.Text);
			separate.Text = "hello back";
			Control other = chat[0].GetTransientFocus(new Size(150, 150));
			Ui.Wait(() => other.Text == "hello back");
			chat[0].GetTransientFocus(new Size(150, 150)).Text = "again";
			Ui.Wait(() => separate.Text == "again");
			separate.FindForm().Close();
		});

		[Fact]
		public void VideoSnapshotsReachTheOtherTile() => Ui.Run(delegate
		{
			SharedDictionary[] sds;
			IItem[] video = Shared("Video", out sds);
			PictureBox tile = (PictureBox) video[1].GetTile(new Size(172, 144));
			Ui.Wait(() => tile.Image != null);
			// The snapshot arrives at 320 by 240 whatever size the tile was asked for.
			Assert.Equal(new Size(320, 240), tile.Image.Size);
			Image first = tile.Image;
			Ui.Wait(() => tile.Image != first);
			// Reading the width of the replaced image throws, which shows the tile disposed it
			// when the next snapshot came.
			Assert.Throws<ArgumentException>(() => first.Width);
			Assert.True(sds[1]["/items/i/snapshot"] is Collabrary.Buffer);
			video[0].StopItem();
		});
	}
}
