// Stand-in for the native Collabrary library's type library: the interfaces that
// Interop.Collabrary.cs derives from or names. Those that nothing else uses stay empty.
namespace Collabrary {
    using System;
    using System.Runtime.InteropServices;
    
    
    public interface Buffer {
    }
    
    public interface IMemory {
    }
    
    public interface AudioCodec {
    }
    
    public interface IWaveform {
    }
    
    public interface CommonUI {
    }
    
    public interface ICommonUI {
    }
    
    public interface Counter {
    }
    
    public interface ICounter {
    }
    
    public interface FFTW {
    }
    
    public interface IFFTW {
    }
    
    public interface Flag {
    }
    
    public interface IFlag {
    }
    
    public interface CameraEvents_Event {
        
        event CameraEvents_CapturedEventHandler Captured;
    }
    
    /// <summary>
    /// new Camera() creates the stand-in GeneratedCamera.
    /// </summary>
    [ComImport()]
    [GuidAttribute("436F6C6C-6162-7261-7279-300000000012")]
    [CoClass(typeof(GeneratedCamera))]
    public interface Camera : ICamera, CameraEvents_Event {
    }
    
    public interface IFaceTracker {
        
        void Init(IPhoto p, int left, int top, int right, int bottom);
        
        void Update(IPhoto p);
        
        int x { get; }
        
        int y { get; }
        
        int Width { get; }
        
        int length { get; }
    }
    
    /// <summary>
    /// new FaceTracker() creates the stand-in ColourFaceTracker.
    /// </summary>
    [ComImport()]
    [GuidAttribute("436F6C6C-6162-7261-7279-300000000024")]
    [CoClass(typeof(ColourFaceTracker))]
    public interface FaceTracker : IFaceTracker {
    }
    
    /// <summary>
    /// An image with its origin at the top left; colours are COLORREF ints 0x00BBGGRR.
    /// </summary>
    public interface IPhoto {
        
        int Width { get; set; }
        
        int Height { get; set; }
        
        int BackgroundColor { get; set; }
        
        float PSNR { get; }
        
        IntPtr Hbitmap { get; }
        
        IPhoto Copy(int x, int y, int width, int height, int flags);
        
        void Paste(IPhoto source, int x, int y, float weight);
        
        void PasteEx(IPhoto source, int x, int y, IPhoto mask);
        
        void Subtract(IPhoto reference, object background, object unused);
        
        void Distort(float amount, int style);
        
        void DrawLine(int x1, int y1, int x2, int y2, int color, int width);
        
        void Rectangle(int left, int top, int right, int bottom, int color, int width, int unused1, int unused2, int fillColor);
        
        void Resize(int width, int height, bool stretch);
        
        void PasteBitmapData(IntPtr scan0, int width, int height, int stride);
    }
    
    /// <summary>
    /// new Photo() creates a PhotoClass.
    /// </summary>
    [ComImport()]
    [GuidAttribute("436F6C6C-6162-7261-7279-300000000003")]
    [CoClass(typeof(PhotoClass))]
    public interface Photo : IPhoto {
    }
    
    public interface JPEG {
        
        Buffer Compress(IPhoto photo);
        
        IPhoto Decompress(Buffer buffer);
    }
}
