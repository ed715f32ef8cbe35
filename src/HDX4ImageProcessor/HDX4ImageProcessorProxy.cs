/*
 * Wraps a native image library so a WPF view can load a photo, rotate it, run a chain of filters
 * on a working copy and save that copy, each on its own worker thread. The native objects sit in
 * static fields shared by every proxy instance. LoadImage, RotateImages, ProcessImage and
 * SaveTargetImage each hold one static lock while they touch those fields, so only one of them
 * runs at a time, and IsProcessing probes that lock. Results return through an AsyncOperation
 * created on the calling thread: completion args carry a frozen BitmapSource built by
 * GetBitmapsource. The On... handlers store it and raise SourceImageChanged, TargetImageChanged or
 * TargetFileSaved. LoadImage has to run first, because the other operations read the sourceImage
 * it fills.
 */
using System;
using System.Windows.Media.Imaging;
using System.ComponentModel;
using System.Threading;
using System.IO;
using System.Runtime.InteropServices;
using LibPPImageProcessor;

namespace HDX4ImageProcessor
{
    /// <summary>
    /// HDX4 ImageProcessor Proxy class
    /// </summary>
    public class HDX4ImageProcessorProxy
    {
        #region Variables
        /// <summary>
        /// One loader serves every instance; it creates the processor, images, filters and EXIF
        /// objects held in the fields below.
        /// </summary>
        private static HDX4ImageProcessorLoader loader = new HDX4ImageProcessorLoader(true);
        /// <summary>
        /// LoadImage and RotateImages fetch this again from the loader on every call, while
        /// ProcessImage fetches it only when it is null.
        /// </summary>
        public static CPPImageProcessor imageProcessor = null;
        /// <summary>
        /// Holds the loaded photo. Each LoadImage replaces it, and RotateImages rotates it in
        /// place, so later processing starts from the rotated orientation.
        /// </summary>
        private static IPPImage2 sourceImage = null;
        /// <summary>
        /// Created on first need by RotateImages or ProcessImage. Each ProcessImage rebuilds its
        /// content from sourceImage before applying filters.
        /// </summary>
        private static IPPImage2 targetImage = null;
        /// <summary>
        /// Read from the source after each load and rotation; SaveTargetImage writes the current
        /// target size into it before attaching it to the saved file.
        /// </summary>
        private static IPPEXIF22Info exifData = null;
        /// <summary>
        /// The rotator, resizer, enhancer and effect objects are each created once, when first
        /// needed, and then reused across calls.
        /// </summary>
        private static IPPImageRotation imageRotator = null;
        private static IPPResizerFilter imageResizer = null;
        private static IPPImageNaturalEnhancer imageNaturalEnhancer = null;
        private static HDX4ImageEffect imageEffectClass = null;
        /// <summary>
        /// Static, so the lock is shared by all proxy instances rather than held per instance.
        /// </summary>
        private static object lockObject = new object();
        #endregion

        #region Events
        /// <summary>
        /// Raised from the completion handlers, so they run on the context captured when the
        /// matching ...Async method created its AsyncOperation.
        /// </summary>
        public event Action SourceImageChanged;
        public event Action TargetImageChanged;
        public event Action TargetFileSaved;
        #endregion

        #region Public Properties
        /// <summary>
        /// Set to true only by a successful completion posted to the load handler; a failed
        /// operation never clears it.
        /// </summary>
        public bool IsSourceImageLoaded { get; private set; }
        public bool IsTargetImageLoaded { get; private set; }
        public bool IsProcessing
        {
            get
            {
                // Waits at most 1 ms for the lock. If it gets the lock it releases it at once and
                // reports false. If another thread holds the lock longer, it reports true. Monitor
                // is reentrant, so a thread that already holds the lock also gets false.
                if (Monitor.TryEnter(HDX4ImageProcessorProxy.lockObject, 1))
                {
                    Monitor.Exit(HDX4ImageProcessorProxy.lockObject);
                    return false;
                }
                else
                    return true;
            }
        }
        /// <summary>
        /// Set by RotateImages after it has posted its results.
        /// </summary>
        public int CurrentRotationAngle { get; private set; }
        #endregion

        #region Public Variables
        /// <summary>
        /// Start as placeholder images from the application's resources and are replaced by the
        /// completion handlers once a load or processing step succeeds.
        /// </summary>
        public BitmapSource sourceBitmapSource;
        public BitmapSource targetBitmapSource;
        #endregion

        #region Constructor
        public HDX4ImageProcessorProxy()
        {
            // The three callbacks are built once here so that every Post and
            // PostOperationCompleted reuses the same delegates.
            this.AsyncOpLoadImageCompletedHandler = new SendOrPostCallback(this.AsyncOpLoadImageCompleted);
            this.AsyncOpProcessImageCompletedHandler = new SendOrPostCallback(this.AsyncOpProcessImageCompleted);
            this.AsyncOpSaveTargetImageCompletedHandler = new SendOrPostCallback(this.AsyncOpSaveTargetImageCompleted);
            this.IsSourceImageLoaded = false;
            this.IsTargetImageLoaded = false;
            this.CurrentRotationAngle = 0;

            this.sourceBitmapSource = new BitmapImage(new Uri("pack://application:,,,/Images/Main/ausschnitt2_grau.png"));
            this.targetBitmapSource = new BitmapImage(new Uri("pack://application:,,,/Images/Main/ausschnitt2.png"));
        }
        #endregion

        #region AsyncOp
        #region LoadImage
        /// <summary>
        /// Target of the completion posts from LoadImage and RotateImages, which both send
        /// ImageCompletedEventArgs.
        /// </summary>
        private SendOrPostCallback AsyncOpLoadImageCompletedHandler;

        // AsyncOp
        protected void AsyncOpLoadImageCompleted(object eventArgs)
        {
            // call On...
            ImageCompletedEventArgs e = eventArgs as ImageCompletedEventArgs;
            this.OnLoadImageCompleted(e);
        }
        /// <summary>
        /// A cancelled or failed result leaves the previous image and flag unchanged. The flag is
        /// set after the event, so SourceImageChanged handlers still see the old value of
        /// IsSourceImageLoaded.
        /// </summary>
        protected void OnLoadImageCompleted(ImageCompletedEventArgs e)
        {
            // check error and cancel
            if (e.Cancelled == false && e.Error == null)
            {
                // set new image
                this.sourceBitmapSource = e.Image;

                // raise event
                if (SourceImageChanged != null)
                    this.SourceImageChanged();

                this.IsSourceImageLoaded = true;
            }
        }
        #endregion

        #region ProcessImage
        /// <summary>
        /// LoadImage, RotateImages and ProcessImage all post to this callback to update the target
        /// view.
        /// </summary>
        private SendOrPostCallback AsyncOpProcessImageCompletedHandler;

        // AsyncOp
        protected void AsyncOpProcessImageCompleted(object eventArgs)
        {
            // call On...
            ImageCompletedEventArgs e = eventArgs as ImageCompletedEventArgs;
            this.OnProcessImageCompleted(e);
        }
        /// <summary>
        /// Works like OnLoadImageCompleted, but for the target: IsTargetImageLoaded becomes true
        /// only after TargetImageChanged has run.
        /// </summary>
        protected void OnProcessImageCompleted(ImageCompletedEventArgs e)
        {
            // check error and cancel
            if (e.Cancelled == false && e.Error == null)
            {
                // set new image
                this.targetBitmapSource = e.Image;

                // raise event
                if (TargetImageChanged != null)
                    this.TargetImageChanged();

                this.IsTargetImageLoaded = true;
            }
        }
        #endregion

        #region SaveTargetImage
        private SendOrPostCallback AsyncOpSaveTargetImageCompletedHandler;

        // AsyncOp
        protected void AsyncOpSaveTargetImageCompleted(object eventArgs)
        {
            // call On...
            AsyncCompletedEventArgs e = eventArgs as AsyncCompletedEventArgs;
            this.OnSaveTargetImageCompleted(e);
        }
        /// <summary>
        /// Only a successful save raises TargetFileSaved; a save error carried in e raises nothing
        /// here.
        /// </summary>
        protected void OnSaveTargetImageCompleted(AsyncCompletedEventArgs e)
        {
            // check error and cancel
            if (e.Cancelled == false && e.Error == null)
            {
                // raise event
                if (TargetFileSaved != null)
                    this.TargetFileSaved();
            }
        }
        #endregion
        #endregion

        #region Public Methods
        /// <summary>
        /// Returns the field itself, so the value changes after each successful load or rotation
        /// completes.
        /// </summary>
        public BitmapSource SourceImage
        {
            get { return this.sourceBitmapSource; }
        }
        public BitmapSource TargetImage
        {
            get { return this.targetBitmapSource; }
        }

        /// <summary>
        /// Runs on a worker thread while holding the lock. It gets a fresh processor and source
        /// image, loads the file, then reads the EXIF data. It posts the same source picture twice:
        /// first with Post to the target handler, so the target view shows the loaded photo, then
        /// with PostOperationCompleted to the load handler. The order matters, because the
        /// AsyncOperation accepts no further posts after PostOperationCompleted. The method returns
        /// true even on failure; errors reach callers only through the event args.
        /// </summary>
        public bool LoadImage(string filename, AsyncOperation asyncOperation)
        {
            lock (HDX4ImageProcessorProxy.lockObject)
            {
                // Nothing sets this to true, so every posted result reports not cancelled.
                bool cancellationPending = false;
                Exception exException = null;

                // check global objects
                if (HDX4ImageProcessorProxy.loader != null)
                {
                    // create image processor
                    HDX4ImageProcessorProxy.imageProcessor = HDX4ImageProcessorProxy.loader.GetHDX4ImageProcessorObject();
                    // If no processor comes back, sourceImage is not replaced, and the load below
                    // works on whatever it held before; a null image throws, and the catch records
                    // the exception.
                    if (HDX4ImageProcessorProxy.imageProcessor != null)
                    {
                        // create image
                        HDX4ImageProcessorProxy.sourceImage = HDX4ImageProcessorProxy.loader.GetImage2(HDX4ImageProcessorProxy.imageProcessor);
                    }
                }

                // do computation
                try
                {
                    // The detected file format comes back through this out value and is not used
                    // afterwards.
                    EVPLImageFileFormat eFileFormat = EVPLImageFileFormat.PPI_FF_UNKNOWN;
                    HDX4ImageProcessorProxy.sourceImage.LoadFromFile(filename, out eFileFormat);
                }
                catch (Exception ex) { exException = ex; }

                // EXIF read errors are ignored. When no EXIF comes back, an empty EXIF object from
                // the loader is used, so SaveTargetImage has one to write the size tags into. The
                // previous image's EXIF is dropped first, so it is never written into this one.
                exifData = null;
                try
                {
                    HDX4ImageProcessorProxy.sourceImage.GetEXIF(out exifData);
                }
                catch (Exception) { }

                if (exifData == null)
                    exifData = HDX4ImageProcessorProxy.loader.GetEXIFInfoObject();

                // completedEventArgs for update target
                ImageCompletedEventArgs completedEventArgs1 = new ImageCompletedEventArgs(this.GetBitmapsource(HDX4ImageProcessorProxy.sourceImage, ref exException), exException, cancellationPending, asyncOperation.UserSuppliedState);
                // exException is passed by ref, so a conversion failure in GetBitmapsource
                // replaces the load error. Either error makes the handler skip the update.
                asyncOperation.Post(this.AsyncOpProcessImageCompletedHandler, completedEventArgs1);

                // completedEventArgs for update source
                ImageCompletedEventArgs completedEventArgs2 = new ImageCompletedEventArgs(this.GetBitmapsource(HDX4ImageProcessorProxy.sourceImage, ref exException), exException, cancellationPending, asyncOperation.UserSuppliedState);
                asyncOperation.PostOperationCompleted(this.AsyncOpLoadImageCompletedHandler, completedEventArgs2);

                return true;
            }
        }
        /// <summary>
        /// CreateOperation captures the current SynchronizationContext, so calling this from the UI
        /// thread makes the completion handlers run there. The worker is a foreground thread, so
        /// the process waits for it before it can end.
        /// </summary>
        public void LoadImageAsync(string filename)
        {
            // AppAsyncOperation
            AsyncOperation asyncOp = AsyncOperationManager.CreateOperation(null);

            // thread
            new Thread(() =>
            {
                this.LoadImage(filename, asyncOp);
            }).Start();
        }

        /// <summary>
        /// Rotates the source and the target by the same amount, which keeps both views aligned.
        /// Each call is relative to the current orientation: two calls with 90 leave both images
        /// turned by 180. The source result goes to the load handler through Post, and the target
        /// result then completes the operation through the process handler.
        /// </summary>
        public bool RotateImages(int rotationAngle, AsyncOperation asyncOperation)
        {
            lock (HDX4ImageProcessorProxy.lockObject)
            {
                bool cancellationPending = false;
                Exception exException = null;

                // A scratch image taken from the processor that was in use before the refresh
                // below. Both rotations write into it, and each result is copied back with Assign
                // before the next Process call.
                IPPImage2 imageView = HDX4ImageProcessorProxy.loader.GetImage2(HDX4ImageProcessorProxy.imageProcessor);

                // check global objects
                if (HDX4ImageProcessorProxy.loader != null)
                {
                    // create image processor
                    HDX4ImageProcessorProxy.imageProcessor = HDX4ImageProcessorProxy.loader.GetHDX4ImageProcessorObject();
                    if (HDX4ImageProcessorProxy.imageProcessor != null)
                    {
                        // check imageRotator
                        if (HDX4ImageProcessorProxy.imageRotator == null)
                            HDX4ImageProcessorProxy.imageRotator = HDX4ImageProcessorProxy.loader.GetImageRotator();
                    }
                }

                // do computation
                try
                {
                    // Any angle not listed, for example 45, falls to default and sets no rotation.
                    // Both -90 and 270 select counter-clockwise.
                    switch (rotationAngle)
                    {
                        default:
                        case 0:
                            HDX4ImageProcessorProxy.imageRotator.SetWorkMode(EVPImageRotationMode.PPIRM_NO);
                            break;
                        case 90:
                            HDX4ImageProcessorProxy.imageRotator.SetWorkMode(EVPImageRotationMode.PPIRM_90_CW);
                            break;
                        case -90:
                        case 270:
                            HDX4ImageProcessorProxy.imageRotator.SetWorkMode(EVPImageRotationMode.PPIRM_90_CCW);
                            break;
                        case 180:
                            HDX4ImageProcessorProxy.imageRotator.SetWorkMode(EVPImageRotationMode.PPIRM_180);
                            break;
                    }

                    // Before the first processing there is no target yet; the target view shows the
                    // loaded source then, so the target starts as a copy of it.
                    if (HDX4ImageProcessorProxy.targetImage == null)
                    {
                        HDX4ImageProcessorProxy.targetImage = HDX4ImageProcessorProxy.loader.GetImage2(HDX4ImageProcessorProxy.imageProcessor);
                        HDX4ImageProcessorProxy.targetImage.Assign(HDX4ImageProcessorProxy.sourceImage);
                    }

                    // Writing into imageView and then assigning back keeps sourceImage and
                    // targetImage as the same objects for later calls.
                    HDX4ImageProcessorProxy.imageRotator.Process(HDX4ImageProcessorProxy.sourceImage, imageView);
                    HDX4ImageProcessorProxy.sourceImage.Assign(imageView);

                    HDX4ImageProcessorProxy.imageRotator.Process(HDX4ImageProcessorProxy.targetImage, imageView);
                    HDX4ImageProcessorProxy.targetImage.Assign(imageView);
                }
                catch (Exception ex) { exException = ex; }

                try
                {
                    // The EXIF data is read again from the rotated source, with the same
                    // empty-object fallback that LoadImage uses.
                    HDX4ImageProcessorProxy.sourceImage.GetEXIF(out exifData);
                }
                catch (Exception) { }

                if (exifData == null)
                    exifData = HDX4ImageProcessorProxy.loader.GetEXIFInfoObject();

                // completedEventArgs for update source
                ImageCompletedEventArgs completedEventArgs1 = new ImageCompletedEventArgs(this.GetBitmapsource(HDX4ImageProcessorProxy.sourceImage, ref exException), exException, cancellationPending, asyncOperation.UserSuppliedState);
                // Post is used first and PostOperationCompleted second, for the same reason as in
                // LoadImage.
                asyncOperation.Post(this.AsyncOpLoadImageCompletedHandler, completedEventArgs1);

                // completedEventArgs for update target
                ImageCompletedEventArgs completedEventArgs2 = new ImageCompletedEventArgs(this.GetBitmapsource(HDX4ImageProcessorProxy.targetImage, ref exException), exException, cancellationPending, asyncOperation.UserSuppliedState);
                asyncOperation.PostOperationCompleted(this.AsyncOpProcessImageCompletedHandler, completedEventArgs2);

                // backup `rotationAngle` for a process chain
                this.CurrentRotationAngle = rotationAngle;

                return true;
            }
        }
        public void RotateImagesAsync(int rotationAngle)
        {
            // AppAsyncOperation
            AsyncOperation asyncOp = AsyncOperationManager.CreateOperation(null);

            // thread
            new Thread(() =>
            {
                this.RotateImages(rotationAngle, asyncOp);
            }).Start();
        }

        /// <summary>
        /// Rebuilds the target from the unmodified source on every call, so settings are not
        /// stacked on earlier results. The steps run in a fixed order: rotate or copy, negative,
        /// repair (deblocking, then denoising), optimization, effect, grain. Each step has its own
        /// try, so a failure is recorded and the later steps still run. exException keeps only the
        /// last failure. A single result is posted to the target handler.
        /// </summary>
        public bool ProcessImage(HDX4ImageProcessorSettings settings, AsyncOperation asyncOperation)
        {
            lock (HDX4ImageProcessorProxy.lockObject)
            {
                bool cancellationPending = false;
                Exception exException = null;

                // check global objects
                if (HDX4ImageProcessorProxy.loader != null)
                {
                    // check image processor
                    if (HDX4ImageProcessorProxy.imageProcessor == null)
                        HDX4ImageProcessorProxy.imageProcessor = HDX4ImageProcessorProxy.loader.GetHDX4ImageProcessorObject();
                    if (HDX4ImageProcessorProxy.imageProcessor != null)
                    {
                        // check another objects
                        if (HDX4ImageProcessorProxy.targetImage == null)
                            HDX4ImageProcessorProxy.targetImage = HDX4ImageProcessorProxy.loader.GetImage2(HDX4ImageProcessorProxy.imageProcessor);
                        if (HDX4ImageProcessorProxy.imageNaturalEnhancer == null)
                            HDX4ImageProcessorProxy.imageNaturalEnhancer = HDX4ImageProcessorProxy.loader.GetImageEnhancer();
                        if (HDX4ImageProcessorProxy.imageResizer == null)
                            HDX4ImageProcessorProxy.imageResizer = HDX4ImageProcessorProxy.loader.GetResizer();
                        if (HDX4ImageProcessorProxy.imageRotator == null)
                            HDX4ImageProcessorProxy.imageRotator = HDX4ImageProcessorProxy.loader.GetImageRotator();
                        if (HDX4ImageProcessorProxy.imageEffectClass == null)
                            HDX4ImageProcessorProxy.imageEffectClass = HDX4ImageProcessorProxy.loader.GetEffectFilter();
                    }
                }

                // do computation
                try
                {
                    // rotate rotation angle
                    if (settings.IsRotationEnabled && settings.RotationAngle > 0)
                    {
                        switch (settings.RotationAngle)
                        {
                            default:
                            case 0:
                                HDX4ImageProcessorProxy.imageRotator.SetWorkMode(EVPImageRotationMode.PPIRM_NO);
                                break;
                            case 90:
                                HDX4ImageProcessorProxy.imageRotator.SetWorkMode(EVPImageRotationMode.PPIRM_90_CW);
                                break;
                            case 270:
                                HDX4ImageProcessorProxy.imageRotator.SetWorkMode(EVPImageRotationMode.PPIRM_90_CCW);
                                break;
                            case 180:
                                HDX4ImageProcessorProxy.imageRotator.SetWorkMode(EVPImageRotationMode.PPIRM_180);
                                break;
                        }
                        HDX4ImageProcessorProxy.imageRotator.Process(HDX4ImageProcessorProxy.sourceImage, HDX4ImageProcessorProxy.targetImage);
                    }
                    else
                    {
                        // copy
                        HDX4ImageProcessorProxy.targetImage.Assign(HDX4ImageProcessorProxy.sourceImage);
                    }
                }
                catch (Exception ex) { exException = ex; }

                try
                {
                    // negative process
                    if (settings.IsNegativeEnabled)
                    {
                        // Effects work in place on targetImage, so each later step builds on the
                        // output of the earlier ones.
                        HDX4ImageProcessorProxy.imageEffectClass.Process(EVPEffectType.PPE_NEGATIVE, HDX4ImageProcessorProxy.targetImage, null);
                    }
                }
                catch (Exception ex) { exException = ex; }
                
                try
                {
                    // repair process
                    if (settings.IsRepairEnabled && settings.IsRepairDeblockingEnabled && settings.RepairDeblockingLevel > 0)
                    {
                        // Each effect reads its level from its own parameter slot: VALUE5 for
                        // deblocking and VALUE4 for denoising. The parameter must be set before
                        // Process. A level of 0 skips the step.
                        HDX4ImageProcessorProxy.imageEffectClass.SetParameter(EVPEffectParameter.PPEP_VALUE5, (float)settings.RepairDeblockingLevel);
                        HDX4ImageProcessorProxy.imageEffectClass.Process(EVPEffectType.PPE_JPEG_DEBLOCKING, HDX4ImageProcessorProxy.targetImage, null);
                    }
                    if (settings.IsRepairEnabled && settings.IsRepairDenoisingEnabled && settings.RepairDenoisingLevel > 0)
                    {
                        HDX4ImageProcessorProxy.imageEffectClass.SetParameter(EVPEffectParameter.PPEP_VALUE4, (float)settings.RepairDenoisingLevel);
                        HDX4ImageProcessorProxy.imageEffectClass.Process(EVPEffectType.PPE_DENOISING, HDX4ImageProcessorProxy.targetImage, null);
                    }
                }
                catch (Exception ex) { exException = ex; }

                try
                {
                    // optimization
                    if (settings.IsOptimizationEnabled)
                    {
                        // The two masks are 16 and 32; combined they give 48.
                        uint dwAutoParamValue = 1 << 4; // PPICOEM_AUTO_ENHANCEMENT_MASK = 1 << 4
                        uint dwColorBalanceValue = 1 << 5; // PPICOEM_ENABLE_COLOR_BALANCE_MASK = 1 << 5

                        // check mode
                        if (settings.IsOptimizationAutomaticEnabled)
                        {
                            dwColorBalanceValue = 1 << 5; // PPICOEM_ENABLE_COLOR_BALANCE_MASK = 1 << 5

                            // set full enhancement
                            uint dwEnhancementValue = 100;

                            HDX4ImageProcessorProxy.imageNaturalEnhancer.SetParams(dwEnhancementValue, dwAutoParamValue | dwColorBalanceValue, 0, 0, 0, 0);
                        }
                        else
                        {
                            // In manual mode the flags are 16 when colour balance is off and 48
                            // when it is on.
                            if (!settings.IsOptimizationColorBalanceEnabled)
                                dwColorBalanceValue = 0;

                            // set enhancement
                            uint dwEnhancementValue = (uint)settings.OptimizationNaturalEnhancementLevel;
                            if (dwEnhancementValue < 0)
                                dwEnhancementValue = 0;
                            // Upper limits are 200 for enhancement and 100 for white balance; for
                            // example, a level of 250 becomes 200.
                            if (dwEnhancementValue > 200)
                                dwEnhancementValue = 200;

                            // set white balance smart
                            uint dwWhiteBalanceSmart = (uint)settings.OptimizationNaturalColorBalanceLevel;
                            if (dwWhiteBalanceSmart < 0)
                                dwWhiteBalanceSmart = 0;
                            if (dwWhiteBalanceSmart > 100)
                                dwWhiteBalanceSmart = 100;

                            HDX4ImageProcessorProxy.imageNaturalEnhancer.SetParams(dwEnhancementValue, dwAutoParamValue | dwColorBalanceValue, dwWhiteBalanceSmart, 0, 0, 0);
                        }

                        HDX4ImageProcessorProxy.imageNaturalEnhancer.Process(HDX4ImageProcessorProxy.targetImage);
                    }
                }
                catch (Exception ex) { exException = ex; }

                try
                {
                    // effect
                    if (settings.IsEffectEnabled)
                    {
                        // The integer setting is cast straight to EVPEffectType, so its values
                        // have to follow that enum's numbering.
                        EVPEffectType eEffectType = (EVPEffectType)settings.EffectType;
                        HDX4ImageProcessorProxy.imageEffectClass.Process(eEffectType, HDX4ImageProcessorProxy.targetImage, null);
                    }
                }
                catch (Exception ex) { exException = ex; }

                try
                {
                    // grain
                    if (settings.IsGrainEnabled)
                    {
                        EVPEffectType eGrainType = EVPEffectType.PPE_NONE;
                        // Types 1 to 3 map to three grain effects, and each writes its
                        // transparency and strength into its own pair of parameter slots. Type 0
                        // or an unknown type leaves PPE_NONE, and Process is still called with
                        // that value.
                        switch (settings.GrainType)
                        {
                            default:
                            case 0:
                                break;
                            case 1: // soft
                                eGrainType = EVPEffectType.PPE_GRAIN_TYPE0;
                                HDX4ImageProcessorProxy.imageEffectClass.SetParameter(EVPEffectParameter.PPEP_VALUE6, (float)settings.GrainTransparencyLevel);
                                HDX4ImageProcessorProxy.imageEffectClass.SetParameter(EVPEffectParameter.PPEP_VALUE7, (float)settings.GrainStrengthLevel);
                                break;
                            case 2: // color
                                eGrainType = EVPEffectType.PPE_GRAIN_TYPE1;
                                HDX4ImageProcessorProxy.imageEffectClass.SetParameter(EVPEffectParameter.PPEP_VALUE8, (float)settings.GrainTransparencyLevel);
                                HDX4ImageProcessorProxy.imageEffectClass.SetParameter(EVPEffectParameter.PPEP_VALUE9, (float)settings.GrainStrengthLevel);
                                break;
                            case 3: // hard
                                eGrainType = EVPEffectType.PPE_GRAIN_TYPE2;
                                HDX4ImageProcessorProxy.imageEffectClass.SetParameter(EVPEffectParameter.PPEP_VALUE10, (float)settings.GrainTransparencyLevel);
                                HDX4ImageProcessorProxy.imageEffectClass.SetParameter(EVPEffectParameter.PPEP_VALUE11, (float)settings.GrainStrengthLevel);
                                break;
                        }
                        HDX4ImageProcessorProxy.imageEffectClass.Process(eGrainType, HDX4ImageProcessorProxy.targetImage, null);
                    }
                }
                catch (Exception ex) { exException = ex; }

                // completedEventArgs
                ImageCompletedEventArgs completedEventArgs = new ImageCompletedEventArgs(this.GetBitmapsource(HDX4ImageProcessorProxy.targetImage, ref exException), exException, cancellationPending, asyncOperation.UserSuppliedState);
                // The only post in this method, so the operation completes with the target result.
                asyncOperation.PostOperationCompleted(this.AsyncOpProcessImageCompletedHandler, completedEventArgs);

                return true;
            }
        }
        public void ProcessImageAsync(HDX4ImageProcessorSettings settings)
        {
            // AppAsyncOperation
            AsyncOperation asyncOp = AsyncOperationManager.CreateOperation(null);

            // thread
            new Thread(() =>
            {
                this.ProcessImage(settings, asyncOp);
            }).Start();
        }

        /// <summary>
        /// Writes the current target size into two pairs of EXIF tags, drops the embedded
        /// thumbnail, attaches the EXIF to the target and saves it. When imageProcessor is null
        /// nothing is written, yet no error is recorded, so the completion reports success and
        /// TargetFileSaved is raised.
        /// </summary>
        public bool SaveTargetImage(string filename, EVPLImageFileFormat eFileFormat, uint dwJPEGQuality, AsyncOperation asyncOperation)
        {
            lock (HDX4ImageProcessorProxy.lockObject)
            {
                bool cancellationPending = false;
                Exception exException = null;

                try
                {
                    if (HDX4ImageProcessorProxy.imageProcessor != null)
                    {
                        if (HDX4ImageProcessorProxy.exifData != null)
                        {
                            int height = 0;
                            int width = 0;
                            // The size is read from the target, so the tags reflect any rotation
                            // applied since loading.
                            HDX4ImageProcessorProxy.targetImage.GetSize(out width, out height);
                            HDX4ImageProcessorProxy.exifData.SetTag((EVPLEXIF22Tag)0x41001, width);
                            HDX4ImageProcessorProxy.exifData.SetTag((EVPLEXIF22Tag)0x41002, height);
                            HDX4ImageProcessorProxy.exifData.SetTag((EVPLEXIF22Tag)0x2A002, width);
                            HDX4ImageProcessorProxy.exifData.SetTag((EVPLEXIF22Tag)0x2A003, height);

                            // Removes the thumbnail carried over from the source, so the saved
                            // file has none.
                            HDX4ImageProcessorProxy.exifData.RemoveThumbnail();

                            HDX4ImageProcessorProxy.targetImage.SetEXIF(exifData);
                        }

                        // dwJPEGQuality is passed through unchanged to the native save call.
                        HDX4ImageProcessorProxy.targetImage.SaveToFile(filename, eFileFormat, dwJPEGQuality);
                    }
                }
                catch (Exception ex) { exException = ex; }

                AsyncCompletedEventArgs completedEventArgs = new AsyncCompletedEventArgs(exException, cancellationPending, asyncOperation.UserSuppliedState);
                asyncOperation.PostOperationCompleted(this.AsyncOpSaveTargetImageCompletedHandler, completedEventArgs);

                return true;
            }
        }
        /// <summary>
        /// Uses the same thread and AsyncOperation pattern as LoadImageAsync.
        /// </summary>
        public void SaveTargetImageAsync(string filename, EVPLImageFileFormat eFileFormat, uint dwJPEGQuality)
        {
            // AppAsyncOperation
            AsyncOperation asyncOp = AsyncOperationManager.CreateOperation(null);

            // thread
            new Thread(() =>
            {
                this.SaveTargetImage(filename, eFileFormat, dwJPEGQuality, asyncOp);
            }).Start();
        }
        public void SaveTargetImageAsync(HDX4ImageProcessorSettings settings)
        {
            // The format setting is cast to EVPLImageFileFormat, so its values must match that
            // enum's numbering.
            this.SaveTargetImageAsync(settings.TargetImageFilename, (EVPLImageFileFormat)settings.TargetImageFileFormat, settings.JPEGQuality);
        }

        /// <summary>
        /// Copies the native image row by row into a managed array and wraps it in a BitmapSource.
        /// Any exception is handed to the caller in error, and an empty BitmapImage is returned.
        /// </summary>
        public BitmapSource GetBitmapsource(IPPImage ippImage, ref Exception error)
        {
            try
            {
                EVPLImagePixelFormat ePFormat;
                ippImage.GetPixelFormat(out ePFormat);
                int width = -1;
                int height = -1;
                ippImage.GetSize(out width, out height);

                // 0 = PPIPF_UNKNOWN
                // 1 = PPIPF_UBGR8
                // 2 = PPIPF_ABGR8
                // 3 = PPIPF_UYUY8
                // 4 = PPIPF_Y8
                int bitsPerPixel = 0;
                // 24 or 32, and 0 for other formats. For example, ABGR8 at width 1000 gives
                // 32 / 8 = 4 bytes per pixel, so each row is 4000 bytes.
                if (ePFormat == EVPLImagePixelFormat.PPIPF_UBGR8)
                    bitsPerPixel = 24;
                if (ePFormat == EVPLImagePixelFormat.PPIPF_ABGR8)
                    bitsPerPixel = 32;

                MemoryStream memStream = new MemoryStream();
                // The buffer holds one row. For a format other than the two above, bitsPerPixel
                // stays 0, so the buffer and each row are zero bytes long.
                byte[] bData = new byte[width * (bitsPerPixel / 8)];
                int dwLineSize = 0;
                int dwPDataLine = 0;
                ippImage.GetDataLineProperties(out dwLineSize, out dwPDataLine);
                
                // The row buffer is pinned so the native GetDataLine can write to a fixed address;
                // the handle is freed once all rows have been copied.
                GCHandle clrDataLine = GCHandle.Alloc(bData, GCHandleType.Pinned);
                IntPtr pLineData = clrDataLine.AddrOfPinnedObject();

                // do write to stream
                for (int i = 0; i < height; i++)
                {
                    // Each row is read into the pinned buffer and appended to the stream with no
                    // padding, so the stream ends up height * width * bytesPerPixel bytes long.
                    ippImage.GetDataLine(i, pLineData, width * (bitsPerPixel / 8), width * (bitsPerPixel / 8), 0);
                    memStream.Write(bData, 0, width * (bitsPerPixel / 8));
                }

                clrDataLine.Free();

                byte[] myPixels = memStream.ToArray();
                // The pixel format matches the rows read above: Bgr24 for 24 bits, Bgr32 otherwise.
                var pixelFormat = (bitsPerPixel == 24) ? System.Windows.Media.PixelFormats.Bgr24 : System.Windows.Media.PixelFormats.Bgr32;
                // BitmapSource.Create needs myPixels to hold at least stride * height bytes. For
                // example, Bgr32 at width 1000 gives a stride of (32000 + 7) / 8 = 4000 bytes, so
                // height 500 needs 2,000,000 bytes.
                int stride = (width * pixelFormat.BitsPerPixel + 7) / 8;

                // The bitmap is created at 96 dpi with no palette.
                BitmapSource retBitmapSource = BitmapSource.Create(width, height, 96, 96, pixelFormat, null, myPixels, stride);
                // A frozen bitmap can be read from any thread, which lets this worker-built image
                // be used by the UI thread that the handlers run on.
                retBitmapSource.Freeze();

                return retBitmapSource;
            }
            catch (Exception ex)
            {
                error = ex;
                // Along with the error set above, this empty image makes the completion handlers
                // skip the update.
                return new BitmapImage();
            }
        }
        #endregion
    }
}
