/*
 * Creates a licensed COM image processor on first use and hands out filters from it.
 * GetHDX4ImageProcessorObject gets the component's IClassFactory2 through CoGetClassObject and
 * builds a key from the factory's license key. It then creates the instance with that key and
 * caches it in m_oHDX4ImageProcessorObj. Each filter getter first makes sure the cached instance
 * exists, asks it for a filter by interface GUID, and wraps the returned pointer as a managed COM
 * object. The constructor and finalizer can force a full garbage collection when asked.
 */
using System;
using LibPPImageProcessor;
using System.Runtime.InteropServices;

namespace HDX4ImageProcessor
{
    /// <summary>
    /// Loads (and unloads) HDX4ImageProcessorDLL
    /// </summary>
    internal class HDX4ImageProcessorLoader
    {
        /// <summary>
        /// Cached processor, null until the first successful GetHDX4ImageProcessorObject call.
        /// Every getter below reuses it.
        /// </summary>
        private LibPPImageProcessor.CPPImageProcessor m_oHDX4ImageProcessorObj;

        /// <summary>
        /// Mirrors COM's CLSCTX flag values, and combined members are bitwise ORs, e.g. CLSCTX_ALL
        /// = 0x1 | 0x4 | 0x10 | 0x2 = 0x17. Only CLSCTX_INPROC_SERVER is used here.
        /// </summary>
        [Flags]
        private enum CLSCTX : uint
        {
            CLSCTX_INPROC_SERVER = 0x1,
            CLSCTX_INPROC_HANDLER = 0x2,
            CLSCTX_LOCAL_SERVER = 0x4,
            CLSCTX_INPROC_SERVER16 = 0x8,
            CLSCTX_REMOTE_SERVER = 0x10,
            CLSCTX_INPROC_HANDLER16 = 0x20,
            CLSCTX_RESERVED1 = 0x40,
            CLSCTX_RESERVED2 = 0x80,
            CLSCTX_RESERVED3 = 0x100,
            CLSCTX_RESERVED4 = 0x200,
            CLSCTX_NO_CODE_DOWNLOAD = 0x400,
            CLSCTX_RESERVED5 = 0x800,
            CLSCTX_NO_CUSTOM_MARSHAL = 0x1000,
            CLSCTX_ENABLE_CODE_DOWNLOAD = 0x2000,
            CLSCTX_NO_FAILURE_LOG = 0x4000,
            CLSCTX_DISABLE_AAA = 0x8000,
            CLSCTX_ENABLE_AAA = 0x10000,
            CLSCTX_FROM_DEFAULT_CONTEXT = 0x20000,
            CLSCTX_INPROC = CLSCTX_INPROC_SERVER | CLSCTX_INPROC_HANDLER,
            CLSCTX_SERVER = CLSCTX_INPROC_SERVER | CLSCTX_LOCAL_SERVER | CLSCTX_REMOTE_SERVER,
            CLSCTX_ALL = CLSCTX_SERVER | CLSCTX_INPROC_HANDLER
        }
                      
        /// <summary>
        /// PreserveSig = false makes a failing HRESULT throw instead of being returned. The catch
        /// in GetHDX4ImageProcessorObject depends on that exception.
        /// </summary>
        [DllImport("ole32.dll", ExactSpelling = true, CharSet = CharSet.Unicode, PreserveSig = false)]
        [return: MarshalAs(UnmanagedType.Interface)]
        private static extern Object CoGetClassObject(
            [In()][MarshalAs(UnmanagedType.LPStruct)] Guid rclsid,
            CLSCTX dwClsContext,
            IntPtr pServerInfo,
            [In()][MarshalAs(UnmanagedType.LPStruct)]  Guid riid);

        /// <summary>
        /// Declares the COM IClassFactory2 interface. Because it is IUnknown-based, calls go
        /// through the vtable by position, so the methods must stay in this order.
        /// </summary>
        [ComImport(), Guid("B196B28F-BAB4-101A-B69C-00AA00341D07"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface IClassFactory2
        {
            [return: MarshalAs(UnmanagedType.Interface)]
            object CreateInstance([In(), MarshalAs(UnmanagedType.Interface)] Object unused,
                [In(), MarshalAs(UnmanagedType.LPStruct)] Guid iid);

            void LockServer(int fLock);

            IntPtr GetLicInfo();

            [return: MarshalAs(UnmanagedType.BStr)]
            string RequestLicKey([In(), MarshalAs(UnmanagedType.U4)] int reserved);

            [return: MarshalAs(UnmanagedType.Interface)]
            object CreateInstanceLic([In(), MarshalAs(UnmanagedType.Interface)] Object pUnkOuter,
                [In(), MarshalAs(UnmanagedType.Interface)] Object pUnkReserved,
                [In(), MarshalAs(UnmanagedType.LPStruct)] Guid iid,
                [In(), MarshalAs(UnmanagedType.BStr)] string bstrKey);
        };
      
        /// <summary>
        /// When true, both the constructor and the finalizer force a collection.
        /// </summary>
        private bool m_bCallGC = true;

        /// <summary>
        /// Constructor
        /// </summary>
        public HDX4ImageProcessorLoader(bool bCallGC)
        {
            m_bCallGC = bCallGC;
            if (m_bCallGC)
                Collect();
        }

        /// <summary>
        /// Destructor
        /// </summary>
        ~HDX4ImageProcessorLoader()
        {
            m_oHDX4ImageProcessorObj = null;
            if (m_bCallGC)
                Collect();
        }

        /// <summary>
        /// Collect garbage
        /// </summary>
        public void Collect()
        {
            // Forces a full collection, then blocks until the finalizers queued by it have run.
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        /// <summary>
        /// Create and/or returns HDX4ImageProcessor object
        /// </summary>
        /// <returns></returns>
        public CPPImageProcessor GetHDX4ImageProcessorObject()
        {
            // Returns the cached instance, so the factory and key are used only once per loader.
            if (m_oHDX4ImageProcessorObj != null)
                return m_oHDX4ImageProcessorObj;

            string sLicenseKey = null;
            string sCorrectionFactor;
            string sEncodedKey;
            int iCorrectionLength, iLicenseKeyLength;
            IClassFactory2 oLoaderFactory = null;
            int j = 0;

            // Let class factory create the component.
            try
            {
                // Asks for the factory of the processor coclass in an in-process server. Any
                // failure to obtain it is rethrown as MissingComponentException naming the
                // component.
                oLoaderFactory = CoGetClassObject(typeof(LibPPImageProcessor.CPPImageProcessorClass).GUID, CLSCTX.CLSCTX_INPROC_SERVER, IntPtr.Zero, typeof(IClassFactory2).GUID) as IClassFactory2;
            }
            catch
            {
                throw new Ralbevel.Exceptions.MissingComponentException("HDX4ImageProcessor", Ralbevel.Exceptions.ActionType.RequiredComponentMissing);
            }
                        
            // The factory supplies the runtime license key, and the reserved argument is passed as
            // 0.
            sLicenseKey = oLoaderFactory.RequestLicKey(0);
            sCorrectionFactor = "LICENSE_CORRECTION_FACTOR_PLACEHOLDER";
            iCorrectionLength = sCorrectionFactor.Length;
            iLicenseKeyLength = sLicenseKey.Length;
            sEncodedKey = "";
            j = 0;
            // Interleaves the two strings: for each correction character, append it and then the
            // next key character, wrapping the key index to 0 at its end. For "ABC" and key "xy"
            // this gives "AxByCx". The result is twice the correction string's length.
            for (int i = 0; i < iCorrectionLength; i++)
            {
                sEncodedKey += sCorrectionFactor.Substring(i, 1);
                if (j >= iLicenseKeyLength)
                    j = 0;
                sEncodedKey += sLicenseKey.Substring(j, 1);
                j++;
            }
                        
            // Creates the instance without aggregation, requesting IPPImageProcessor with the
            // built key. The result is cached for later calls.
            m_oHDX4ImageProcessorObj = (LibPPImageProcessor.CPPImageProcessor)oLoaderFactory.CreateInstanceLic(null, null,
                typeof(LibPPImageProcessor.IPPImageProcessor).GUID, sEncodedKey);

            return m_oHDX4ImageProcessorObj;
        }

        /// <summary>
        /// Returns IPPImageNaturalEnhancer object
        /// </summary>
        /// <returns></returns>
        public IPPImageNaturalEnhancer GetImageEnhancer()
        {
            if (m_oHDX4ImageProcessorObj == null)
            {
                m_oHDX4ImageProcessorObj = GetHDX4ImageProcessorObject();
                if (m_oHDX4ImageProcessorObj == null)
                    return null;
            }
            
            IntPtr oPtr;
            // CreateFilter looks up the filter by its interface GUID and returns a raw interface
            // pointer.
            m_oHDX4ImageProcessorObj.CreateFilter(typeof(IPPImageNaturalEnhancer).GUID, out oPtr);
            IPPImageNaturalEnhancer oReturn = (IPPImageNaturalEnhancer)Marshal.GetObjectForIUnknown(oPtr);
            // GetObjectForIUnknown gives a runtime callable wrapper that holds its own reference.
            // The reference that came with the raw pointer is released here, leaving the wrapper
            // as the holder.
            Marshal.Release(oPtr);
            
            return oReturn;
        }
        
        /// <summary>
        /// Returns IPPResizerFilter object
        /// </summary>
        /// <returns></returns>
        public IPPResizerFilter GetResizer()
        {
            if (m_oHDX4ImageProcessorObj == null)
            {
                m_oHDX4ImageProcessorObj = GetHDX4ImageProcessorObject();
                if (m_oHDX4ImageProcessorObj == null)
                    return null;
            }
            
            IntPtr oPtr;
            // Same create, wrap and release pattern as GetImageEnhancer, for the resizer
            // interface.
            m_oHDX4ImageProcessorObj.CreateFilter(typeof(IPPResizerFilter).GUID, out oPtr);
            IPPResizerFilter oReturn = (IPPResizerFilter)Marshal.GetObjectForIUnknown(oPtr);
            Marshal.Release(oPtr);

            return oReturn;
        }

        /// <summary>
        /// Returns IPPImageRotation object
        /// </summary>
        /// <returns></returns>
        public IPPImageRotation GetImageRotator()
        {
            if (m_oHDX4ImageProcessorObj == null)
            {
                m_oHDX4ImageProcessorObj = GetHDX4ImageProcessorObject();
                if (m_oHDX4ImageProcessorObj == null)
                    return null;
            }

            IntPtr oPtr;
            // Same pattern again, for the rotation interface.
            m_oHDX4ImageProcessorObj.CreateFilter(typeof(IPPImageRotation).GUID, out oPtr);
            IPPImageRotation oReturn = (IPPImageRotation)Marshal.GetObjectForIUnknown(oPtr);
            Marshal.Release(oPtr);

            return oReturn;
        }

        /// <summary>
        /// Returns HDX4ImageEffectClass object
        /// </summary>
        /// <returns></returns>
        public HDX4ImageEffectClass GetEffectFilter()
        {
            if (m_oHDX4ImageProcessorObj == null)
            {
                m_oHDX4ImageProcessorObj = GetHDX4ImageProcessorObject();
                if (m_oHDX4ImageProcessorObj == null)
                    return null;
            }

            // The effect filter is constructed directly as a new COM class instance rather than
            // through CreateFilter; the processor is only ensured beforehand.
            return new HDX4ImageEffectClass();
        }

        /// <summary>
        /// Returns IPPEXIF22Info object
        /// </summary>
        public IPPEXIF22Info GetEXIFInfoObject()
        {
            if (m_oHDX4ImageProcessorObj == null)
            {
                m_oHDX4ImageProcessorObj = GetHDX4ImageProcessorObject();
                if (m_oHDX4ImageProcessorObj == null)
                    return null;
            }
            
            IntPtr oPtr;
            // Same create, wrap and release pattern, for IPPEXIF22Info.
            m_oHDX4ImageProcessorObj.CreateFilter(typeof(IPPEXIF22Info).GUID, out oPtr);
            IPPEXIF22Info oReturn = (IPPEXIF22Info)Marshal.GetObjectForIUnknown(oPtr);
            Marshal.Release(oPtr);

            return oReturn;
        }

        /// <summary>
        /// Any exception from CreateImage becomes null. The cast to IPPImage2 asks the COM object
        /// for that interface and sits outside the try, so only CreateImage failures are turned
        /// into null.
        /// </summary>
        public IPPImage2 GetImage2(IPPImageProcessor oImageProcessor)
        {
            if (oImageProcessor == null)
                return null;

            IPPImage oImageObj = null;
            try
            {
                oImageProcessor.CreateImage(out oImageObj);
            }
            catch
            {
                return null;
            }
            return (IPPImage2)oImageObj;
        }

        /// <summary>
        /// Same as the overload above, but called on the processor coclass type, such as the cached
        /// instance.
        /// </summary>
        public IPPImage2 GetImage2(CPPImageProcessor oImageProcessor)
        {
            if (oImageProcessor == null)
                return null;

            IPPImage oImageObj = null;
            try
            {
                oImageProcessor.CreateImage(out oImageObj);
            }
            catch
            {
                return null;
            }
            return (IPPImage2)oImageObj;
        }

        /// <summary>
        /// Like GetImage2 but returns the IPPImage as created, with no cast.
        /// </summary>
        public IPPImage GetImage(IPPImageProcessor oImageProcessor)
        {
            if (oImageProcessor == null)
                return null;

            IPPImage oImageObj = null;
            try
            {
                oImageProcessor.CreateImage(out oImageObj);
            }
            catch
            {
                return null;
            }
            return oImageObj;
        }
    }
}
