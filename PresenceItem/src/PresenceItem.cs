/*
 * Shares one camera's frames among the instances of a shared item and shows them at three sizes.
 * The instance started as master captures 15 frames a second, JPEG-compresses each one and writes
 * it to a snapshot key under the item's path in the shared dictionary. Every instance subscribes
 * to that key, decodes each new value and puts it in a tile, a larger focus box and a separate
 * resizable window. The reported heights follow from a width and the 172:144 frame shape.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using SideItem;
using Collabrary;

namespace PresenceItem
{
    [ItemName("Video")]
    public class PresenceItem : IItem
    {
        /// <summary>
        /// Frame size; its 172:144 ratio drives all tile and height arithmetic.
        /// </summary>
        private const int imageHeight = 144;
        private const int imageWidth = 172;
        private string path;

        private SharedDictionary sd;
        private int minHeight;
        private int maxHeight;

        private PictureBox medium;
        private PictureBox large;
        private PictureBox hugePic;
        private Form huge;

        private Camera camera;
        private Subscription imageSub;

        public PresenceItem()
        {
            // Holds until GetTile or SetWidth recomputes it from a width.
            maxHeight = imageHeight;
            minHeight = 10;

            medium = new PictureBox();
            medium.SizeMode = PictureBoxSizeMode.StretchImage;
            medium.BackColor = System.Drawing.Color.Black;

            large = new PictureBox();
            large.SizeMode = PictureBoxSizeMode.StretchImage;
            large.Height = imageHeight;
            large.Width = imageWidth;

            huge = new Form();
            hugePic = new PictureBox();
            hugePic.Dock = DockStyle.Fill;
            hugePic.SizeMode = PictureBoxSizeMode.StretchImage;
            huge.Controls.Add(hugePic);
        }

        public void StartItem(SharedDictionary sd, string path, bool master)
        {
            this.sd = sd;
            this.path = path;
            // The display changes only through this subscription; camera_Captured never sets an
            // image directly.
            imageSub = sd.Subscribe(path + "/snapshot");
            imageSub.Notified += new SubscriptionEvents_NotifiedEventHandler(imageSub_Notified);
            // Only the instance that added the item captures.
            if (master)
            {
                camera = new Camera();
                camera.Captured += new CameraEvents_CapturedEventHandler(camera_Captured);
                // StopItem sets this to 0 to end capture.
                camera.FrameRate = 15;
            }
        }

        private void camera_Captured(IPhoto frame)
        {
            JPEG compressor = new JPEGClass();
            // This is the key every instance's subscription watches.
            sd[path + "/snapshot"] = compressor.Compress(frame);
        }

        private void imageSub_Notified(string Key, string instance,
            object val, SubscriptionNotifyStyle reason, object prev)
        {
            Image shown = medium.Image;
            // Blank fallback: if decoding throws, the boxes show this instead of the last frame.
            Image img = new Bitmap(imageWidth, imageHeight);
            try
            {
                JPEG compressor = new JPEGClass();
                Photo photo = (Photo) compressor.Decompress((Collabrary.Buffer) val);
                Image decoded = Image.FromHbitmap(photo.Hbitmap);
                // The fallback is disposed only once decoding has succeeded.
                img.Dispose();
                img = decoded;
            }
            catch (Exception)
            {
            }
            // All three boxes show the same Image instance; the one shown before is freed.
            medium.Image = img;
            large.Image = img;
            hugePic.Image = img;
            if (shown != null)
                shown.Dispose();
        }

        public void SeparateItem()
        {
            // The same form is reused on each call.
            huge.Show();
            huge.Activate();
        }

        public System.Windows.Forms.Control GetTransientFocus(Size size)
        {
            return large;
        }

        public Control GetTile(Size size)
        {
            medium.SuspendLayout();
            // Example: aspect is 144/172 ≈ 0.837; a 200x100 request (0.5) takes the height branch,
            // giving 119x100, while 100x200 (2.0) gives 100x83.
            float aspect = (float)imageHeight / imageWidth;
            float requestAspect = (float)size.Height / size.Width;
            if (requestAspect < aspect)
            {
                medium.Height = size.Height;
                medium.Width = (int)((float)imageWidth * size.Height / imageHeight);
            }
            else
            {
                medium.Width = size.Width;
                medium.Height = (int)((float)imageHeight * size.Width / imageWidth);
            }
            medium.ResumeLayout(true);
            // Uses the requested width even when height limited the tile, so 200x100 gives 167.
            maxHeight = (int)((float)imageHeight * size.Width / imageWidth);
            return medium;
        }

        public void StopItem()
        {
            // Only the master instance has a camera.
            if (camera != null)
                camera.FrameRate = 0;
        }

        public int MaxHeight() { return maxHeight; }
        public int MinHeight() { return minHeight; }
        public void SetWidth(int width)
        {
            // Same formula as GetTile; width 86 gives 72.
            maxHeight = (int)((float)imageHeight * width / imageWidth);
        }
    }
}
