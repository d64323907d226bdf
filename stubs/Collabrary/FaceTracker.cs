// Stand-in for the native Collabrary library's face tracker: it follows the colour it learned.
namespace Collabrary {
    using System;
    using System.Collections;
    
    
    public class ColourFaceTracker : FaceTracker {
        
        private int colour;
        
        private int centreX;
        
        private int centreY;
        
        private int halfWidth;
        
        private int halfLength;
        
        /// <summary>
        /// Learns the commonest colour inside the box, where it lies on the picture.
        /// </summary>
        public void Init(IPhoto p, int left, int top, int right, int bottom) {
            PhotoClass photo = (PhotoClass)p;
            Hashtable counts = new Hashtable();
            int most = 0;
            for (int y = Math.Max(0, top); y < Math.Min(bottom, photo.Height); y++)
                for (int x = Math.Max(0, left); x < Math.Min(right, photo.Width); x++) {
                    int pixel = photo.Pixel(x, y);
                    int count = counts.ContainsKey(pixel) ? (int)counts[pixel] + 1 : 1;
                    counts[pixel] = count;
                    if (count > most) {
                        most = count;
                        colour = pixel;
                    }
                }
        }
        
        /// <summary>
        /// Finds the pixels near the learned colour: x and y are their centre, y counted from the
        /// bottom, Width and length half their extents.
        /// </summary>
        public void Update(IPhoto p) {
            PhotoClass photo = (PhotoClass)p;
            int left = int.MaxValue, top = int.MaxValue, right = -1, bottom = -1;
            for (int y = 0; y < photo.Height; y++)
                for (int x = 0; x < photo.Width; x++)
                    if (PhotoClass.Distance(photo.Pixel(x, y), colour) < 60) {
                        left = Math.Min(left, x);
                        right = Math.Max(right, x);
                        top = Math.Min(top, y);
                        bottom = Math.Max(bottom, y);
                    }
            if (right < 0)
                return;
            centreX = (left + right) / 2;
            centreY = photo.Height - (top + bottom) / 2;
            halfWidth = (right - left) / 2;
            halfLength = (bottom - top) / 2;
        }
        
        public int x {
            get { return centreX; }
        }
        
        public int y {
            get { return centreY; }
        }
        
        public int Width {
            get { return halfWidth; }
        }
        
        public int length {
            get { return halfLength; }
        }
    }
}
