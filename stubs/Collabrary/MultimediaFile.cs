// Stand-in for the native Collabrary library's multimedia file: it reads uncompressed 24-bit AVI
// files and plays their frames.
namespace Collabrary {
    using System;
    using System.Collections;
    using System.IO;
    using System.Runtime.InteropServices;
    
    
    public delegate void MultimediaFileEvents_VideoEventHandler(int position, IPhoto Frame);
    
    public class MultimediaFile {
        
        private Clock clock = new Clock();
        
        private ArrayList frames = new ArrayList();
        
        private int microSecondsPerFrame;
        
        private int width;
        
        private int height;
        
        private int position;
        
        private int start;
        
        private int end;
        
        private int loops;
        
        public event MultimediaFileEvents_VideoEventHandler Video;
        
        public void Open(string file) {
            frames.Clear();
            using (BinaryReader reader = new BinaryReader(File.OpenRead(file)))
                ReadChunks(reader, reader.BaseStream.Length);
        }
        
        /// <summary>
        /// Walks the RIFF chunks: avih gives the rate and size, each 00db or 00dc chunk a frame.
        /// </summary>
        private void ReadChunks(BinaryReader reader, long limit) {
            while (reader.BaseStream.Position + 8 <= limit) {
                string id = new string(reader.ReadChars(4));
                int size = reader.ReadInt32();
                long next = reader.BaseStream.Position + size + (size & 1);
                if (id == "RIFF" || id == "LIST") {
                    reader.ReadChars(4);
                    ReadChunks(reader, reader.BaseStream.Position + size - 4);
                }
                else if (id == "avih") {
                    microSecondsPerFrame = reader.ReadInt32();
                    reader.ReadBytes(28);
                    width = reader.ReadInt32();
                    height = reader.ReadInt32();
                }
                else if (id.EndsWith("db") || id.EndsWith("dc"))
                    frames.Add(reader.ReadBytes(size));
                reader.BaseStream.Position = next;
            }
        }
        
        /// <summary>
        /// Plays from start to end (0 for the last frame) at the file's rate; loops -1 repeats
        /// for ever, 0 stops.
        /// </summary>
        public void AutoPlay(int start, int end, int loops) {
            this.start = start;
            this.end = end == 0 ? frames.Count - 1 : end;
            this.loops = loops;
            position = start;
            if (loops == 0 || frames.Count == 0)
                clock.Stop();
            else
                clock.Start(Math.Max(1, microSecondsPerFrame / 1000), Play);
        }
        
        private void Play(object state) {
            if (loops == 0)
                return;
            byte[] rows = (byte[])frames[position];
            int stride = (width * 3 + 3) & ~3;
            PhotoClass frame = new PhotoClass();
            GCHandle pinned = GCHandle.Alloc(rows, GCHandleType.Pinned);
            try {
                frame.PasteBitmapData(new IntPtr(pinned.AddrOfPinnedObject().ToInt64() + (long)(height - 1) * stride), width, height, -stride);
            }
            finally {
                pinned.Free();
            }
            int shown = position;
            if (++position > end) {
                position = start;
                if (loops > 0 && --loops == 0)
                    clock.Stop();
            }
            if (Video != null)
                Video(shown, frame);
        }
        
        public void Close() {
            clock.Stop();
            frames.Clear();
        }
    }
}
