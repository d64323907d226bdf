/*
 * Checks the Collabrary photo, JPEG, face tracker and multimedia file classes on small synthetic
 * pictures. Picture builds a solid photo with an optional rectangle, At reads a pixel back through
 * a System.Drawing bitmap, and Near compares colours within a tolerance. WriteAvi writes a minimal
 * uncompressed AVI for the playback tests here and in the media space tests.
 */
using System;
using System.Drawing;
using System.IO;
using System.Text;
using Collabrary;
using Xunit;

namespace Tests
{
	public class MediaTests
	{
		/// <summary>
		/// A photo of the given size and colour (COLORREF), with a block of another colour in it.
		/// </summary>
		static Photo Picture(int width, int height, int colour, Rectangle block, int blockColour)
		{
			Photo photo = new Photo();
			photo.BackgroundColor = colour;
			photo.Resize(width, height, false);
			if (!block.IsEmpty)
				photo.Rectangle(block.Left, block.Top, block.Right - 1, block.Bottom - 1, blockColour, 1, 0, 0, blockColour);
			return photo;
		}

		/// <summary>
		/// The colour at a point, as System.Drawing reads it from the photo's bitmap.
		/// </summary>
		public static Color At(IPhoto photo, int x, int y)
		{
			using (Bitmap bitmap = Image.FromHbitmap(photo.Hbitmap))
				return bitmap.GetPixel(x, y);
		}

		/// <summary>
		/// An uncompressed 24-bit AVI of solid frames, bottom-up rows, 10 frames a second.
		/// </summary>
		public static void WriteAvi(string path, int width, int height, params Color[] frames)
		{
			// Rows are padded to a multiple of four bytes: width 5 gives 15 pixel bytes and a
			// stride of 16.
			int stride = (width * 3 + 3) & ~3;
			MemoryStream movi = new MemoryStream();
			BinaryWriter w = new BinaryWriter(movi);
			w.Write(Encoding.ASCII.GetBytes("movi"));
			foreach (Color c in frames)
			{
				w.Write(Encoding.ASCII.GetBytes("00db"));
				w.Write(stride * height);
				for (int i = 0; i < stride * height; i++)
					w.Write(i % stride >= width * 3 ? (byte) 0 : i % 3 == 0 ? c.B : i % 3 == 1 ? c.G : c.R);
			}
			using (BinaryWriter file = new BinaryWriter(File.Create(path)))
			{
				file.Write(Encoding.ASCII.GetBytes("RIFF"));
				// The RIFF size counts everything after it: the AVI type, the hdrl list header and
				// type, the avih header and its 56 bytes, and the movi list header and data.
				file.Write(4 + 8 + 4 + 8 + 56 + 8 + (int) movi.Length);
				file.Write(Encoding.ASCII.GetBytes("AVI LIST"));
				file.Write(4 + 8 + 56);
				file.Write(Encoding.ASCII.GetBytes("hdrlavih"));
				file.Write(56);
				// 100000 microseconds per frame gives ten frames a second.
				file.Write(100000);
				file.Write(new byte[28]);
				file.Write(width);
				file.Write(height);
				file.Write(new byte[16]);
				file.Write(Encoding.ASCII.GetBytes("LIST"));
				file.Write((int) movi.Length);
				file.Write(movi.ToArray());
			}
		}

		static void Near(Color expected, Color actual, int tolerance = 12)
		{
			Assert.True(Math.Abs(expected.R - actual.R) <= tolerance && Math.Abs(expected.G - actual.G) <= tolerance && Math.Abs(expected.B - actual.B) <= tolerance, expected + " expected, " + actual + " found");
		}

		[Fact]
		public void PasteBlendsAtItsWeightAndPasteExFollowsTheMask()
		{
			Photo photo = Picture(4, 4, 0x00000000, Rectangle.Empty, 0);
			photo.Paste(Picture(2, 2, 0x00C8C8C8, Rectangle.Empty, 0), 1, 1, 0.25F);
			// Pasting grey 200 at weight 0.25 over black gives 200 × 0.25 = 50 where it lands, and
			// leaves (0, 0) black.
			Near(Color.FromArgb(50, 50, 50), At(photo, 1, 1), 1);
			Near(Color.Black, At(photo, 0, 0), 0);

			Photo mask = Picture(3, 4, 0x00000000, new Rectangle(0, 0, 2, 4), 0x00FFFFFF);
			// The mask is three columns wide and white in columns 0 and 1 only, so red lands there
			// and columns 2 and 3 keep what they had.
			photo.PasteEx(Picture(4, 4, 0x000000FF, Rectangle.Empty, 0), 0, 0, mask);
			Near(Color.Red, At(photo, 0, 3), 0);
			Near(Color.FromArgb(50, 50, 50), At(photo, 2, 2), 1);
			Near(Color.Black, At(photo, 3, 3), 0);
		}

		[Fact]
		public void SubtractMeasuresLeavesTheDifferenceOrPutsTheBackground()
		{
			Photo reference = Picture(20, 20, 0x00404040, new Rectangle(5, 5, 5, 5), 0x00FFFFFF);
			Photo near = Picture(20, 20, 0x00424242, new Rectangle(5, 5, 5, 5), 0x00FFFFFF);
			Photo far = Picture(20, 20, 0x00404040, new Rectangle(10, 10, 10, 10), 0x00FFFFFF);
			object missing = System.Reflection.Missing.Value;
			near.Subtract(reference, missing, missing);
			far.Subtract(reference, missing, missing);
			Assert.True(near.PSNR > far.PSNR + 10);
			// near differs from reference by 0x42 - 0x40 = 2 per channel, and far's white block
			// over the 0x40 ground leaves 255 - 64 = 191.
			Near(Color.FromArgb(2, 2, 2), At(near, 0, 0), 0);
			Near(Color.FromArgb(191, 191, 191), At(far, 15, 15), 0);

			Photo scene = Picture(20, 20, 0x00404040, new Rectangle(10, 10, 10, 10), 0x00FFFFFF);
			scene.Subtract(reference, Picture(10, 10, 0x0000FF00, Rectangle.Empty, 0), missing);
			Near(Color.Lime, At(scene, 0, 0), 0);
			Near(Color.White, At(scene, 15, 15), 0);
		}

		[Fact]
		public void ResizeStretchesOrChangesTheCanvasAndCopyTakesItsRegion()
		{
			Photo photo = Picture(4, 4, 0x00FF0000, new Rectangle(0, 0, 2, 2), 0x000000FF);
			Photo stretched = photo.Copy(0, 0, 0, 0, 0) as Photo;
			stretched.Resize(8, 8, true);
			Near(Color.Red, At(stretched, 3, 3), 0);
			// Stretching 4 to 8 doubles the 2-pixel red block to columns 0 to 3, so (3, 3) is red
			// and (4, 4) is the blue ground.
			Near(Color.Blue, At(stretched, 4, 4), 0);
			photo.BackgroundColor = 0x0000FF00;
			photo.Resize(6, 6, false);
			Near(Color.Red, At(photo, 1, 1), 0);
			Near(Color.Lime, At(photo, 5, 5), 0);
			Photo region = photo.Copy(2, 2, 2, 2, 0) as Photo;
			Assert.Equal(2, region.Width);
			Near(Color.Blue, At(region, 0, 0), 0);
		}

		[Fact]
		public void AJpegRoundTripKeepsThePictureAndDistortBlurs()
		{
			Photo photo = Picture(32, 32, 0x00000000, new Rectangle(0, 0, 16, 32), 0x00FFFFFF);
			JPEG jpeg = new JPEGClass();
			IPhoto back = jpeg.Decompress(jpeg.Compress(photo));
			Near(Color.White, At(back, 4, 4));
			Near(Color.Black, At(back, 28, 4));
			photo.Distort(0.3F, 0);
			Color edge = At(photo, 16, 4);
			Assert.InRange(edge.R, 40, 215);
		}

		[Fact]
		public void TheFaceTrackerFindsTheColourItLearned()
		{
			FaceTracker tracker = new FaceTracker();
			tracker.Init(Picture(70, 60, 0x00808080, new Rectangle(30, 20, 40, 40), 0x0060A0E0), 25, 15, 75, 65);
			tracker.Update(Picture(100, 80, 0x00808080, new Rectangle(10, 40, 20, 30), 0x0060A0E0));
			// The learned colour's block covers columns 10 to 29 and rows 40 to 69, whose centres
			// are 19 and 54; y counts rows from the bottom, 80 - 54.
			Assert.Equal(19, tracker.x);
			Assert.Equal(80 - 54, tracker.y);
			Assert.Equal(9, tracker.Width);
			Assert.Equal(14, tracker.length);
		}

		[Fact]
		public void AMultimediaFilePlaysTheFramesOfAnAvi() => Ui.Run(delegate
		{
			string path = Path.GetTempFileName();
			WriteAvi(path, 5, 3, Color.Red, Color.Blue);
			MultimediaFile file = new MultimediaFile();
			System.Collections.ArrayList shown = new System.Collections.ArrayList();
			file.Video += delegate(int position, IPhoto frame) { shown.Add(position + " " + At(frame, 4, 2).Name + " " + frame.Width + "x" + frame.Height); };
			file.Open(path);
			// A last argument of -1 keeps playback running past the end, so the third frame seen
			// is position 0 again; 0 stops it.
			file.AutoPlay(0, 0, -1);
			Ui.Wait(() => shown.Count >= 3);
			file.AutoPlay(0, 0, 0);
			Assert.Equal(new object[] { "0 ffff0000 5x3", "1 ff0000ff 5x3", "0 ffff0000 5x3" }, shown.GetRange(0, 3).ToArray());
			file.Close();
			File.Delete(path);
		});
	}
}
