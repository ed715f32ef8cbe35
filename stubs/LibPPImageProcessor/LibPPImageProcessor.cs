// STAND-IN: this file stands in for the interop assembly of the native HDX4 image-processing
// engine (LibPPImageProcessor), a Windows COM component that can't be had here. It holds only the
// interop declarations that the loader, the proxy and the settings use, with invented GUIDs, and
// no image processing: every call goes to the COM object, which exists only where the native
// engine is registered.
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace LibPPImageProcessor
{
    public enum EVPLImageFileFormat
    {
        PPI_FF_UNKNOWN = 0
    }

    public enum EVPLImagePixelFormat
    {
        PPIPF_UNKNOWN = 0,
        PPIPF_UBGR8 = 1,
        PPIPF_ABGR8 = 2,
        PPIPF_UYUY8 = 3,
        PPIPF_Y8 = 4
    }

    public enum EVPImageRotationMode
    {
        PPIRM_NO = 0,
        PPIRM_90_CW = 1,
        PPIRM_90_CCW = 2,
        PPIRM_180 = 3
    }

    public enum EVPEffectType
    {
        PPE_NONE = 0,
        PPE_NEGATIVE = 1,
        PPE_JPEG_DEBLOCKING = 2,
        PPE_DENOISING = 3,
        PPE_GRAIN_TYPE0 = 4,
        PPE_GRAIN_TYPE1 = 5,
        PPE_GRAIN_TYPE2 = 6
    }

    public enum EVPEffectParameter
    {
        PPEP_VALUE4 = 4,
        PPEP_VALUE5 = 5,
        PPEP_VALUE6 = 6,
        PPEP_VALUE7 = 7,
        PPEP_VALUE8 = 8,
        PPEP_VALUE9 = 9,
        PPEP_VALUE10 = 10,
        PPEP_VALUE11 = 11
    }

    /// <summary>EXIF 2.2 tag numbers; the proxy passes them as numbers.</summary>
    public enum EVPLEXIF22Tag
    {
    }

    [ComImport, Guid("6C1F3A20-5B7E-4D2A-9E61-0A4C2B7D8E01"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IPPImage
    {
        void GetPixelFormat(out EVPLImagePixelFormat ePixelFormat);
        void GetSize(out int width, out int height);
        void GetDataLineProperties(out int lineSize, out int dataLine);
        void GetDataLine(int line, IntPtr data, int dataSize, int pixelCount, int offset);
    }

    [ComImport, Guid("6C1F3A20-5B7E-4D2A-9E61-0A4C2B7D8E02"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IPPImage2 : IPPImage
    {
        void LoadFromFile([MarshalAs(UnmanagedType.BStr)] string fileName, out EVPLImageFileFormat eFileFormat);
        void GetEXIF(out IPPEXIF22Info exif);
        void SetEXIF(IPPEXIF22Info exif);
        void Assign(IPPImage2 image);
        void SaveToFile([MarshalAs(UnmanagedType.BStr)] string fileName, EVPLImageFileFormat eFileFormat, uint jpegQuality);
    }

    [ComImport, Guid("6C1F3A20-5B7E-4D2A-9E61-0A4C2B7D8E03"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IPPEXIF22Info
    {
        void SetTag(EVPLEXIF22Tag eTag, int value);
        void RemoveThumbnail();
    }

    [ComImport, Guid("6C1F3A20-5B7E-4D2A-9E61-0A4C2B7D8E04"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IPPImageRotation
    {
        void SetWorkMode(EVPImageRotationMode eMode);
        void Process(IPPImage2 source, IPPImage2 target);
    }

    [ComImport, Guid("6C1F3A20-5B7E-4D2A-9E61-0A4C2B7D8E05"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IPPResizerFilter
    {
    }

    [ComImport, Guid("6C1F3A20-5B7E-4D2A-9E61-0A4C2B7D8E06"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IPPImageNaturalEnhancer
    {
        void SetParams(uint enhancement, uint flags, uint whiteBalance, uint reserved1, uint reserved2, uint reserved3);
        void Process(IPPImage2 image);
    }

    [ComImport, Guid("6C1F3A20-5B7E-4D2A-9E61-0A4C2B7D8E07"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IPPImageProcessor
    {
        void CreateImage(out IPPImage image);
    }

    [ComImport, Guid("6C1F3A20-5B7E-4D2A-9E61-0A4C2B7D8E08"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [CoClass(typeof(CPPImageProcessorClass))]
    public interface CPPImageProcessor
    {
        void CreateFilter([In] Guid riid, out IntPtr filter);
        void CreateImage(out IPPImage image);
    }

    [ComImport, Guid("6C1F3A20-5B7E-4D2A-9E61-0A4C2B7D8E09"), ClassInterface(ClassInterfaceType.None)]
    public class CPPImageProcessorClass : CPPImageProcessor, IPPImageProcessor
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void CreateFilter([In] Guid riid, out IntPtr filter);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void CreateImage(out IPPImage image);
    }

    [ComImport, Guid("6C1F3A20-5B7E-4D2A-9E61-0A4C2B7D8E0A"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [CoClass(typeof(HDX4ImageEffectClass))]
    public interface HDX4ImageEffect
    {
        void SetParameter(EVPEffectParameter eParameter, float value);
        void Process(EVPEffectType eEffectType, IPPImage2 image, IPPImage2 mask);
    }

    [ComImport, Guid("6C1F3A20-5B7E-4D2A-9E61-0A4C2B7D8E0B"), ClassInterface(ClassInterfaceType.None)]
    public class HDX4ImageEffectClass : HDX4ImageEffect
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void SetParameter(EVPEffectParameter eParameter, float value);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void Process(EVPEffectType eEffectType, IPPImage2 image, IPPImage2 mask);
    }
}
