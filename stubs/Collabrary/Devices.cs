// Plain stand-ins for the native Collabrary library's devices, which these machines do not have:
// the camera generates a moving picture, the microphone generated samples, and the speaker keeps
// what it is given, as there is no sound device here.
namespace Collabrary {
    using System;
    using System.Threading;
    
    
    public delegate void MicrophoneEvents_CapturedEventHandler(IWaveform samples);
    
    /// <summary>
    /// Raises its callback every period on the thread that created it, when that thread has a
    /// context, else on a timer thread; a tick that comes while the last still waits is dropped.
    /// </summary>
    internal class Clock {
        
        private SynchronizationContext context = SynchronizationContext.Current;
        
        private Timer timer;
        
        private int waiting;
        
        public void Start(int period, SendOrPostCallback tick) {
            Stop();
            timer = new Timer(delegate {
                if (Interlocked.Exchange(ref waiting, 1) == 1)
                    return;
                if (context != null)
                    context.Post(delegate { waiting = 0; tick(null); }, null);
                else {
                    waiting = 0;
                    tick(null);
                }
            }, null, period, period);
        }
        
        public void Stop() {
            if (timer != null)
                timer.Dispose();
            timer = null;
        }
    }
    
    /// <summary>
    /// A camera stand-in: FrameRate above 0 starts a generated 320 x 240 moving picture, 0 stops it.
    /// </summary>
    public class GeneratedCamera : Camera {
        
        private Clock clock = new Clock();
        
        private int frameRate;
        
        private int frameCount;
        
        public event CameraEvents_CapturedEventHandler Captured;
        
        public int FrameRate {
            get { return frameRate; }
            set {
                frameRate = value;
                if (frameRate > 0)
                    clock.Start(1000 / frameRate, Capture);
                else
                    clock.Stop();
            }
        }
        
        public int Width {
            get { return 320; }
        }
        
        public int Height {
            get { return 240; }
        }
        
        public void ShowDisplayDialog() {
        }
        
        public void ShowFormatDialog() {
        }
        
        public void ShowSourceDialog() {
        }
        
        /// <summary>
        /// A grey scene with a skin-coloured block, a face, that sways in the middle.
        /// </summary>
        private void Capture(object state) {
            if (frameRate == 0 || Captured == null)
                return;
            Photo frame = new PhotoClass();
            frame.BackgroundColor = 0x00808080;
            frame.Resize(Width, Height, false);
            int x = 90 + (frameCount++ * 2) % 50;
            frame.Rectangle(x, 65, x + 100, 175, 0x0060A0E0, 1, 0, 0, 0x0060A0E0);
            Captured(frame);
        }
    }
    
    /// <summary>
    /// Samples that cross the wire.
    /// </summary>
    [Serializable]
    public class WaveformClass : IWaveform {
        
        public short[] Samples;
    }
    
    /// <summary>
    /// A microphone stand-in: ten blocks a second of a generated tone, from its creation on.
    /// </summary>
    public class Microphone {
        
        private Clock clock = new Clock();
        
        public event MicrophoneEvents_CapturedEventHandler Captured;
        
        public Microphone() {
            clock.Start(100, Capture);
        }
        
        private void Capture(object state) {
            WaveformClass samples = new WaveformClass();
            samples.Samples = new short[800];
            for (int i = 0; i < samples.Samples.Length; i++)
                samples.Samples[i] = (short)(8000 * Math.Sin(i * 2 * Math.PI * 440 / 8000));
            if (Captured != null)
                Captured(samples);
        }
    }
    
    /// <summary>
    /// A speaker stand-in: Play keeps the samples it is given.
    /// </summary>
    public class Speaker {
        
        private IWaveform played;
        
        public void Play(IWaveform samples) {
            played = samples;
        }
    }
}
