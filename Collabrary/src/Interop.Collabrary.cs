/*
 * Declares managed bindings for a native COM component library, so .NET code can create its
 * objects and call them through the runtime-callable wrapper instead of hand-written marshaling.
 * Each ComImport class pairs with a dual interface that carries the same members and DispIds.
 * Every extern member marked InternalCall gets its body from the runtime, which forwards the call
 * to the COM object. Marshaling attributes fix how strings (BSTR), object values (VARIANT) and
 * interface pointers cross the boundary, and DefaultParameterValue lets callers omit trailing
 * arguments. Camera events reach managed handlers through a source dispinterface and matching
 * delegates.
 */
namespace Collabrary {
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    
    
    /// <summary>
    /// A creatable coclass (FCanCreate), so constructing BufferClass activates the COM object
    /// identified by the attached GUID. ClassInterface None means no extra class interface is
    /// exposed; the members below implement IBuffer with the same DispIds, which late-bound callers
    /// use to reach them. ComConversionLoss marks that some native signature detail could not be
    /// expressed in these managed types.
    /// </summary>
    [ComImport()]
    [GuidAttribute("436F6C6C-6162-7261-7279-200000000005")]
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComConversionLossAttribute()]
    public class BufferClass : Buffer, IBuffer {
        
        /// <summary>
        /// Returns a raw address and byte count through out parameters. The IntPtr is neither
        /// bounds-checked nor tracked by the garbage collector, so any access through it must stay
        /// inside the returned length.
        /// </summary>
        [DispId(13618)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        public virtual extern void LockMemory(out System.IntPtr pointer, out int length);
        
        /// <summary>
        /// The int result comes straight from the native implementation; the wrapper does not
        /// interpret it.
        /// </summary>
        [DispId(13619)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        public virtual extern int UnlockMemory();
        
        /// <summary>
        /// Copies from another IMemory into this buffer: destinationOffset indexes this buffer and
        /// sourceOffset indexes the source. All three integers pass 0 when omitted, and the int
        /// result is returned unchanged from the native side.
        /// </summary>
        [DispId(13620)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        public virtual extern int TransferMemory([In()] [MarshalAs(UnmanagedType.Interface)] IMemory sourceMemory, [In()] [Optional()] [DefaultParameterValue(0)] int destinationOffset, [In()] [Optional()] [DefaultParameterValue(0)] int sourceOffset, [In()] [Optional()] [DefaultParameterValue(0)] int length);
        
        /// <summary>
        /// fileName is marshaled as a BSTR; offset and length pass 0 when the caller leaves them
        /// out.
        /// </summary>
        [DispId(2)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        public virtual extern void Load([In()] [MarshalAs(UnmanagedType.BStr)] string fileName, [In()] [Optional()] [DefaultParameterValue(0)] int offset, [In()] [Optional()] [DefaultParameterValue(0)] int length);
        
        /// <summary>
        /// overwrite defaults to true, so a call that gives only a file name passes true for that
        /// flag.
        /// </summary>
        [DispId(3)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        public virtual extern void Store([In()] [MarshalAs(UnmanagedType.BStr)] string fileName, [In()] [Optional()] [DefaultParameterValue(true)] bool overwrite, [In()] [Optional()] [DefaultParameterValue(0)] int offset);
        
        /// <summary>
        /// The result is marshaled from a VARIANT, so its runtime type is whatever the native side
        /// puts in it for the chosen style, and callers must test or cast it. copyStyle defaults to
        /// Bytes, the zero member of BufferCopyPasteStyle.
        /// </summary>
        [DispId(4)]
        [return: MarshalAs(UnmanagedType.Struct)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        public virtual extern object Copy([In()] [Optional()] [DefaultParameterValue(BufferCopyPasteStyle.Bytes)] BufferCopyPasteStyle copyStyle, [In()] [Optional()] [DefaultParameterValue(0)] int offset, [In()] [Optional()] [DefaultParameterValue(0)] int length);
        
        /// <summary>
        /// Source is passed as a VARIANT, so any value the marshaler can convert to one may be
        /// supplied; pasteStyle defaults to Bytes, the same default Copy uses.
        /// </summary>
        [DispId(5)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        public virtual extern void Paste([In()] [MarshalAs(UnmanagedType.Struct)] object Source, [In()] [Optional()] [DefaultParameterValue(BufferCopyPasteStyle.Bytes)] BufferCopyPasteStyle pasteStyle, [In()] [Optional()] [DefaultParameterValue(0)] int offset);
        
        /// <summary>
        /// Every parameter is optional, so Fill() passes byte 0, index 0 and length 0.
        /// </summary>
        [DispId(6)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        public virtual extern void Fill([In()] [Optional()] [DefaultParameterValue((byte)0)] byte Value, [In()] [Optional()] [DefaultParameterValue(0)] int index, [In()] [Optional()] [DefaultParameterValue(0)] int length);
        
        /// <summary>
        /// firstDifferentBufferOffset is In/Out by reference. The caller's variable is sent in, and
        /// whatever the native side writes back replaces it; the bool result is returned
        /// separately.
        /// </summary>
        [DispId(7)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        public virtual extern bool Compare([In()] [MarshalAs(UnmanagedType.Interface)] IMemory Memory, [In()] [Optional()] [DefaultParameterValue(0)] int bufferOffset, [In()] [Optional()] [DefaultParameterValue(0)] int memoryOffset, [In()] [Optional()] [DefaultParameterValue(0)] int length, [In()] [Out()] [Optional()] [DefaultParameterValue(0)] ref int firstDifferentBufferOffset);
        
        /// <summary>
        /// Takes a caller-supplied address and length and returns an IMemory interface pointer. The
        /// runtime does not check that the pointer is valid for length bytes.
        /// </summary>
        [DispId(8)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        public virtual extern IMemory Attach([In()] System.IntPtr pointer, [In()] int length);
        
        /// <summary>
        /// Both var-type arguments are plain ints with no defaults, so they must always be given;
        /// offset and length may be omitted and then pass 0.
        /// </summary>
        [DispId(9)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        public virtual extern void Pack([In()] int currentVarType, [In()] int desiredVarType, [In()] [Optional()] [DefaultParameterValue(0)] int offset, [In()] [Optional()] [DefaultParameterValue(0)] int length);
        
        /// <summary>
        /// varType is required; swapNonIntelOnly passes false when omitted, and offset and length
        /// pass 0.
        /// </summary>
        [DispId(10)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        public virtual extern void Swap([In()] int varType, [In()] [Optional()] [DefaultParameterValue(false)] bool swapNonIntelOnly, [In()] [Optional()] [DefaultParameterValue(0)] int offset, [In()] [Optional()] [DefaultParameterValue(0)] int length);
    }
    
    /// <summary>
    /// Selects the representation used by Copy and Paste. Bytes is 0, so
    /// default(BufferCopyPasteStyle) and the value those methods pass for an omitted style are the
    /// same member.
    /// </summary>
    public enum BufferCopyPasteStyle {
        
        Bytes = 0,
        
        Value = 1,
        
        UTF8 = 2,
        
        Base64 = 3,
        
        Hex = 4,
    }
    
    /// <summary>
    /// ComSourceInterfaces ties the CameraEvents dispinterface to this class. Adding a handler to
    /// Captured subscribes to the object's connection point, and removing it unsubscribes.
    /// DefaultMember names Frame as the member late-bound callers reach when they name none.
    /// </summary>
    [ComImport()]
    [GuidAttribute("436F6C6C-6162-7261-7279-200000000012")]
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    [ComSourceInterfaces(typeof(CameraEvents))]
    [ClassInterface(ClassInterfaceType.None)]
    [DefaultMember("Frame")]
    public class CameraClass : Camera, ICamera, CameraEvents_Event {
        
        /// <summary>
        /// FrameRate is the only camera property with a setter. Width and Height are read-only, and
        /// each access is a call into the COM object.
        /// </summary>
        [DispId(1)]
        public virtual extern int FrameRate {
            [MethodImplAttribute(MethodImplOptions.InternalCall)]
            get;
            [MethodImplAttribute(MethodImplOptions.InternalCall)]
            set;
        }
        
        [DispId(2)]
        public virtual extern int Width {
            [MethodImplAttribute(MethodImplOptions.InternalCall)]
            get;
        }
        
        [DispId(3)]
        public virtual extern int Height {
            [MethodImplAttribute(MethodImplOptions.InternalCall)]
            get;
        }
        
        /// <summary>
        /// Handlers use CameraEvents_CapturedEventHandler and receive the IPhoto that the native
        /// side passes to CameraEvents.Captured; DispId 1 matches that event method.
        /// </summary>
        [DispId(1)]
        public virtual extern event CameraEvents_CapturedEventHandler Captured;
        
        /// <summary>
        /// The three dialog methods take no arguments and return nothing, so any choice made in a
        /// dialog shows up only in the object's later state.
        /// </summary>
        [DispId(6)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        public virtual extern void ShowDisplayDialog();
        
        [DispId(7)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        public virtual extern void ShowFormatDialog();
        
        [DispId(8)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        public virtual extern void ShowSourceDialog();
    }
    
    /// <summary>
    /// Source dispinterface that the event sink implements; managed code does not call it directly.
    /// FHidden keeps it out of browsable type lists, and its DispIds are what the COM object uses
    /// to fire each event.
    /// </summary>
    [ComImport()]
    [GuidAttribute("436F6C6C-6162-7261-7279-100000000012")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    public interface CameraEvents {
        
        /// <summary>
        /// PreserveSig keeps the signature exactly as declared, so the runtime does not rewrite it
        /// into an HRESULT-returning form when the sink is invoked.
        /// </summary>
        [DispId(1)]
        [PreserveSig()]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void Captured([In()] [MarshalAs(UnmanagedType.Interface)] IPhoto Frame);
        
        /// <summary>
        /// Connected arrives as a bool marshaled from the dispatch call's argument.
        /// </summary>
        [DispId(2)]
        [PreserveSig()]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void DeviceChanged([In()] bool Connected);
    }
    
    /// <summary>
    /// ComVisible(false) keeps these delegate types out of COM. Their signatures mirror the
    /// CameraEvents methods argument for argument, which lets the event plumbing route each fired
    /// event to a handler.
    /// </summary>
    [ComVisible(false)]
    public delegate void CameraEvents_CapturedEventHandler([In()] [MarshalAs(UnmanagedType.Interface)] IPhoto Frame);
    
    [ComVisible(false)]
    public delegate void CameraEvents_DeviceChangedEventHandler([In()] bool Connected);
    
    /// <summary>
    /// QCIF is 0, so a field of this type that is never assigned reads as QCIF.
    /// </summary>
    public enum CameraSizeStyle {
        
        QCIF = 0,
        
        CIF = 1,
        
        s160x120 = 2,
        
        s320x240 = 3,
        
        s640x480 = 4,
        
        DV = 5,
    }
    
    /// <summary>
    /// Creatable coclass for file and folder prompts; both methods return their answer as a string
    /// marshaled from a BSTR.
    /// </summary>
    [ComImport()]
    [GuidAttribute("436F6C6C-6162-7261-7279-200000000028")]
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    [ClassInterface(ClassInterfaceType.None)]
    public class CommonUIClass : CommonUI, ICommonUI {
        
        /// <summary>
        /// Every parameter is optional. PromptForFile() passes an empty filter and default name,
        /// with saveAs and multiSelect both false.
        /// </summary>
        [DispId(1)]
        [return: MarshalAs(UnmanagedType.BStr)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        public virtual extern string PromptForFile([In()] [Optional()] [DefaultParameterValue("")] [MarshalAs(UnmanagedType.BStr)] string filter, [In()] [Optional()] [DefaultParameterValue(false)] bool saveAs, [In()] [Optional()] [DefaultParameterValue("")] [MarshalAs(UnmanagedType.BStr)] string defaultName, [In()] [Optional()] [DefaultParameterValue(false)] bool multiSelect);
        
        /// <summary>
        /// defaultFolder passes an empty string when omitted.
        /// </summary>
        [DispId(2)]
        [return: MarshalAs(UnmanagedType.BStr)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        public virtual extern string PromptForFolder([In()] [Optional()] [DefaultParameterValue("")] [MarshalAs(UnmanagedType.BStr)] string defaultFolder);
    }
    
    /// <summary>
    /// Closed is 0, so a field of this type that is never assigned reads as Closed. The attached
    /// GUID gives the enum its own identity in the type library.
    /// </summary>
    [GuidAttribute("436F6C6C-6162-7261-7279-899999999999")]
    public enum ConnectionStatus {
        
        Closed = 0,
        
        Opening = 1,
        
        Opened = 2,
        
        Closing = 3,
    }
    
    /// <summary>
    /// Creatable counter coclass; none of its four methods returns a value, so any result is kept
    /// in the object's own state.
    /// </summary>
    [ComImport()]
    [GuidAttribute("436F6C6C-6162-7261-7279-200000000001")]
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    [ClassInterface(ClassInterfaceType.None)]
    public class CounterClass : Counter, ICounter {
        
        [DispId(6)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        public virtual extern void Reset();
        
        [DispId(7)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        public virtual extern void Begin();
        
        /// <summary>
        /// Throughput passes 0f when omitted.
        /// </summary>
        [DispId(8)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        public virtual extern void Iterate([In()] [Optional()] [DefaultParameterValue(0f)] float Throughput);
        
        [DispId(9)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        public virtual extern void End();
    }
    
    /// <summary>
    /// Forward and Backward take no arguments and return nothing, so the data they act on is held
    /// in the COM object's own state.
    /// </summary>
    [ComImport()]
    [GuidAttribute("436F6C6C-6162-7261-7279-200000000025")]
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    [ClassInterface(ClassInterfaceType.None)]
    public class FFTWClass : FFTW, IFFTW {
        
        [DispId(4)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        public virtual extern void Forward();
        
        [DispId(5)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        public virtual extern void Backward();
    }
    
    /// <summary>
    /// The x, y, Width and length getters read values back from the object, while Init, Update,
    /// Probablize and Adorn each take an IPhoto to work on.
    /// </summary>
    [ComImport()]
    [GuidAttribute("436F6C6C-6162-7261-7279-200000000024")]
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    [ClassInterface(ClassInterfaceType.None)]
    public class FaceTrackerClass : FaceTracker, IFaceTracker {
        
        [DispId(3)]
        public virtual extern int x {
            [MethodImplAttribute(MethodImplOptions.InternalCall)]
            get;
        }
        
        [DispId(4)]
        public virtual extern int y {
            [MethodImplAttribute(MethodImplOptions.InternalCall)]
            get;
        }
        
        [DispId(5)]
        public virtual extern int Width {
            [MethodImplAttribute(MethodImplOptions.InternalCall)]
            get;
        }
        
        [DispId(6)]
        public virtual extern int length {
            [MethodImplAttribute(MethodImplOptions.InternalCall)]
            get;
        }
        
        /// <summary>
        /// The region is given as four edges (left, top, right, bottom) rather than as an origin
        /// and size.
        /// </summary>
        [DispId(1)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        public virtual extern void Init([In()] [MarshalAs(UnmanagedType.Interface)] IPhoto p, [In()] int left, [In()] int top, [In()] int right, [In()] int bottom);
        
        [DispId(2)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        public virtual extern void Update([In()] [MarshalAs(UnmanagedType.Interface)] IPhoto p);
        
        /// <summary>
        /// Takes the same photo-plus-edges arguments as Init but returns an IPhoto interface
        /// pointer.
        /// </summary>
        [DispId(15)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        public virtual extern IPhoto Probablize([In()] [MarshalAs(UnmanagedType.Interface)] IPhoto p, [In()] int left, [In()] int top, [In()] int right, [In()] int bottom);
        
        [DispId(20)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        public virtual extern void Adorn([In()] [MarshalAs(UnmanagedType.Interface)] IPhoto p);
        
        [DispId(21)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        public virtual extern void Reset();
    }
    
    /// <summary>
    /// Creatable coclass with two methods, neither of which returns a value.
    /// </summary>
    [ComImport()]
    [GuidAttribute("436F6C6C-6162-7261-7279-200000000002")]
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    [ClassInterface(ClassInterfaceType.None)]
    public class FlagClass : Flag, IFlag {
        
        /// <summary>
        /// timeout is a float and passes 0f when omitted.
        /// </summary>
        [DispId(2)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        public virtual extern void Wait([In()] [Optional()] [DefaultParameterValue(0f)] float timeout);
        
        [DispId(3)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        public virtual extern void Twiddle();
    }
    
    /// <summary>
    /// FNonExtensible means late-bound callers cannot add members at run time. FDual with
    /// FDispatchable means it can be called through its vtable or through IDispatch by DispId.
    /// Member order fixes the vtable slots, so reordering breaks early-bound calls.
    /// </summary>
    [ComImport()]
    [GuidAttribute("436F6C6C-6162-7261-7279-00000000002A")]
    [TypeLibType(TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    public interface IApplicationMutex {
        
        /// <summary>
        /// name is marshaled as a BSTR, and the result comes back as a bool.
        /// </summary>
        [DispId(1)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        bool Open([In()] [MarshalAs(UnmanagedType.BStr)] string name);
        
        [DispId(2)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void Close();
    }
    
    /// <summary>
    /// Inheriting IEnumerable lets managed code walk a codec object with foreach.
    /// </summary>
    [ComImport()]
    [GuidAttribute("436F6C6C-6162-7261-7279-100000000017")]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    [ComConversionLossAttribute()]
    public interface IAudioCodec : System.Collections.IEnumerable {
        
        /// <summary>
        /// DispId -4 is the standard DISPID_NEWENUM. The custom marshaler wraps the IEnumVARIANT
        /// the object returns in a managed IEnumerator, and new hides IEnumerable.GetEnumerator so
        /// that this marshaled version is used.
        /// </summary>
        [DispId(-4)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=1.0.5000.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        new System.Collections.IEnumerator GetEnumerator();
        
        /// <summary>
        /// Compress and Decompress convert between an IWaveform and a Buffer, each passed as an
        /// interface pointer.
        /// </summary>
        [DispId(9)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        Buffer Compress([In()] [MarshalAs(UnmanagedType.Interface)] IWaveform uncompressedSamples);
        
        [DispId(10)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        IWaveform Decompress([In()] [MarshalAs(UnmanagedType.Interface)] Buffer compressedSamples);
        
        /// <summary>
        /// Format is a BSTR; SampleRate and BitsPerSample pass 0 when omitted.
        /// </summary>
        [DispId(11)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void Open([In()] [MarshalAs(UnmanagedType.BStr)] string Format, [In()] [Optional()] [DefaultParameterValue(0)] int SampleRate, [In()] [Optional()] [DefaultParameterValue(0)] int BitsPerSample);
        
        [DispId(12)]
        [return: MarshalAs(UnmanagedType.BStr)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        string GetNameOfFormatTag([In()] int FormatTag);
        
        [DispId(13)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        int GuessCompressedBytes([In()] int uncompressedSamples);
        
        [DispId(14)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        int GuessUncompressedSamples([In()] int CompressedBytes);
        
        [DispId(15)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void Close();
        
        /// <summary>
        /// When the title is omitted, the default string shown here is passed as the dialog title.
        /// </summary>
        [DispId(16)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        bool Choose([In()] [Optional()] [DefaultParameterValue("Choose Audio Compressor...")] [MarshalAs(UnmanagedType.BStr)] string dialogTitle);
        
        [DispId(19)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        AudioCodec Copy();
        
        /// <summary>
        /// SamplesToSeconds and SecondsToSamples convert in opposite directions between int sample
        /// counts and float seconds. The int result of SecondsToSamples cannot hold a fractional
        /// sample, so a round trip through seconds need not return the starting count.
        /// </summary>
        [DispId(20)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        float SamplesToSeconds([In()] int samples);
        
        [DispId(21)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        int SecondsToSamples([In()] float Seconds);
    }
    
    /// <summary>
    /// Dual interface behind BufferClass. Its DispIds and member order must stay in step with
    /// BufferClass, because the class implements it and COM calls resolve either by vtable slot or
    /// by DispId.
    /// </summary>
    [ComImport()]
    [GuidAttribute("436F6C6C-6162-7261-7279-000000000005")]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    [ComConversionLossAttribute()]
    public interface IBuffer : IMemory {
        
        [DispId(13618)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void LockMemory(out System.IntPtr pointer, out int length);
        
        [DispId(13619)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        int UnlockMemory();
        
        [DispId(13620)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        int TransferMemory([In()] [MarshalAs(UnmanagedType.Interface)] IMemory sourceMemory, [In()] [Optional()] [DefaultParameterValue(0)] int destinationOffset, [In()] [Optional()] [DefaultParameterValue(0)] int sourceOffset, [In()] [Optional()] [DefaultParameterValue(0)] int length);
        
        [DispId(2)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void Load([In()] [MarshalAs(UnmanagedType.BStr)] string fileName, [In()] [Optional()] [DefaultParameterValue(0)] int offset, [In()] [Optional()] [DefaultParameterValue(0)] int length);
        
        [DispId(3)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void Store([In()] [MarshalAs(UnmanagedType.BStr)] string fileName, [In()] [Optional()] [DefaultParameterValue(true)] bool overwrite, [In()] [Optional()] [DefaultParameterValue(0)] int offset);
        
        [DispId(4)]
        [return: MarshalAs(UnmanagedType.Struct)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        object Copy([In()] [Optional()] [DefaultParameterValue(BufferCopyPasteStyle.Bytes)] BufferCopyPasteStyle copyStyle, [In()] [Optional()] [DefaultParameterValue(0)] int offset, [In()] [Optional()] [DefaultParameterValue(0)] int length);
        
        [DispId(5)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void Paste([In()] [MarshalAs(UnmanagedType.Struct)] object Source, [In()] [Optional()] [DefaultParameterValue(BufferCopyPasteStyle.Bytes)] BufferCopyPasteStyle pasteStyle, [In()] [Optional()] [DefaultParameterValue(0)] int offset);
        
        [DispId(6)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void Fill([In()] [Optional()] [DefaultParameterValue((byte)0)] byte Value, [In()] [Optional()] [DefaultParameterValue(0)] int index, [In()] [Optional()] [DefaultParameterValue(0)] int length);
        
        /// <summary>
        /// Same signature as BufferClass.Compare, so its ref argument behaves the same through
        /// either type.
        /// </summary>
        [DispId(7)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        bool Compare([In()] [MarshalAs(UnmanagedType.Interface)] IMemory Memory, [In()] [Optional()] [DefaultParameterValue(0)] int bufferOffset, [In()] [Optional()] [DefaultParameterValue(0)] int memoryOffset, [In()] [Optional()] [DefaultParameterValue(0)] int length, [In()] [Out()] [Optional()] [DefaultParameterValue(0)] ref int firstDifferentBufferOffset);
        
        [DispId(8)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        IMemory Attach([In()] System.IntPtr pointer, [In()] int length);
        
        [DispId(9)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void Pack([In()] int currentVarType, [In()] int desiredVarType, [In()] [Optional()] [DefaultParameterValue(0)] int offset, [In()] [Optional()] [DefaultParameterValue(0)] int length);
        
        [DispId(10)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void Swap([In()] int varType, [In()] [Optional()] [DefaultParameterValue(false)] bool swapNonIntelOnly, [In()] [Optional()] [DefaultParameterValue(0)] int offset, [In()] [Optional()] [DefaultParameterValue(0)] int length);
    }
    
    /// <summary>
    /// Dual interface behind CameraClass, with the same properties and dialog methods. It declares
    /// no events; those arrive only through CameraEvents.
    /// </summary>
    [ComImport()]
    [GuidAttribute("436F6C6C-6162-7261-7279-000000000012")]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    [DefaultMember("Frame")]
    public interface ICamera {
        
        /// <summary>
        /// DispIds 1 to 3 match the properties on CameraClass, so late-bound and early-bound access
        /// reach the same members.
        /// </summary>
        [DispId(1)]
        int FrameRate {
            [MethodImplAttribute(MethodImplOptions.InternalCall)]
            get;
            [MethodImplAttribute(MethodImplOptions.InternalCall)]
            set;
        }
        
        [DispId(2)]
        int Width {
            [MethodImplAttribute(MethodImplOptions.InternalCall)]
            get;
        }
        
        [DispId(3)]
        int Height {
            [MethodImplAttribute(MethodImplOptions.InternalCall)]
            get;
        }
        
        [DispId(6)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void ShowDisplayDialog();
        
        [DispId(7)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void ShowFormatDialog();
        
        [DispId(8)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void ShowSourceDialog();
    }
}
