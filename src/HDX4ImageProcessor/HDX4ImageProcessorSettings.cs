using System;
using LibPPImageProcessor;
using System.Drawing;

namespace HDX4ImageProcessor
{
    /// <summary>
    /// HDX4 ImageProcessor settings repository
    /// </summary>
    [Serializable]
    public class HDX4ImageProcessorSettings
    {
        #region Properties

        /// <summary>
        /// Is the rotation feature enabled.
        /// </summary>
        public bool IsRotationEnabled { get; set; }

        /// <summary>
        /// Rotation angle, 0°, 90°, 180° or 270°
        /// </summary>
        public int RotationAngle { get; set; }

        /// <summary>
        /// Is the resizer feature enabled.
        /// </summary>
        public bool IsResizingEnabled { get; set; }

        /// <summary>
        /// Size of image to resize to.
        /// </summary>
        public Size ResizingTargetSize { get; set; }

        /// <summary>
        /// Resizing method used, one of the “HD_RESIZER_METHOD_*” constants
        /// </summary>
        public int ResizingMethod { get; set; }

        /// <summary>
        /// Border color to add to the image.
        /// </summary>
        public Color ResizingBorderColor { get; set; }
        
        /// <summary>
        /// Is the photo negative feature enabled.
        /// </summary>
        public bool IsNegativeEnabled { get; set; }
        
        /// <summary>
        /// Is the repair feature enabled.
        /// </summary>
        public bool IsRepairEnabled { get; set; }

        /// <summary>
        /// Is the blocking (deblocking) repair restoration enabled.
        /// </summary>
        public bool IsRepairDeblockingEnabled { get; set; }
        
        /// <summary>
        /// Strength for blocking (deblocking) and repair restoration, value range -4...5
        /// </summary>
        public double RepairDeblockingLevel { get; set; }
        
        /// <summary>
        /// Is the denoising repair restoration enabled.
        /// </summary>
        public bool IsRepairDenoisingEnabled { get; set; }
        
        /// <summary>
        /// Strength for Denoising (blur) and repair restoration, value range -4...5
        /// </summary>
        public double RepairDenoisingLevel { get; set; }
        
        /// <summary>
        /// Is the special effect feature enabled.
        /// </summary>
        public bool IsEffectEnabled { get; set; }

        /// <summary>
        /// Type of special effect, one of the “HD_IMGEFFECT_TYPE_* ” constants
        /// </summary>
        public int EffectType { get; set; }
        
        /// <summary>
        /// Is the grain filter enabled.
        /// </summary>
        public bool IsGrainEnabled { get; set; }

        /// <summary>
        /// Type of grain filter, one of the “HD_IMGEFFECT_GRAIN_* ” constants
        /// </summary>
        public int GrainType { get; set; }
        
        /// <summary>
        /// strength value for film grain enhancement, value range 0...100.
        /// </summary>
        public double GrainStrengthLevel { get; set; }
        
        /// <summary>
        /// Transparency value for film grain enhancement, value range 0...100 
        /// </summary>
        public double GrainTransparencyLevel { get; set; }
        
        /// <summary>
        /// Is the optimizing feature enabled.
        /// </summary>
        public bool IsOptimizationEnabled { get; set; }

        /// <summary>
        /// Is automatic optimization enabled.
        /// </summary>
        public bool IsOptimizationAutomaticEnabled { get; set; }
        
        /// <summary>
        /// Enhancement level for natural enhancement of single colors and color combinations.
        /// </summary>
        public double OptimizationNaturalEnhancementLevel { get; set; }
        
        /// <summary>
        /// Is the natural color balance enabled.
        /// </summary>
        public bool IsOptimizationColorBalanceEnabled { get; set; }
        
        /// <summary>
        /// The level for natural color balance, value range 0...100.
        /// </summary>
        public double OptimizationNaturalColorBalanceLevel { get; set; }
        
        /// <summary>
        /// Null until set, because the constructor leaves both filenames unset.
        /// </summary>
        public string SourceImageFilename { get; set; }
        
        public string TargetImageFilename { get; set; }

        /// <summary>
        /// JPEG, Extended_JPEG, JPEG2000, TIFF, Extended_TIFF
        /// </summary>
        public uint TargetImageFileFormat { get; set; }

        /// <summary>
        /// Specify the quality for the JPEG compression; 0 with lowest and 100 is highest quality.
        /// </summary>
        public uint JPEGQuality { get; set; }

        #endregion

        #region Constructor

        /// <summary>
        /// HDX4 ImageProcessor Configuration Constructor
        /// </summary>
        public HDX4ImageProcessorSettings()
        {
            // The setters do not check the documented ranges or angle values, so callers must keep
            // them. ResizingMethod and ResizingBorderColor are not set here and stay 0 and
            // Color.Empty.
            IsRotationEnabled = false;
            RotationAngle = 0;
            IsResizingEnabled = false;
            ResizingTargetSize = new Size(0, 0);
            IsNegativeEnabled = false;
            IsRepairEnabled = false;
            IsRepairDeblockingEnabled = false;
            // Both repair levels start at 2.0, inside the documented range of -4 to 5, while their
            // features stay off.
            RepairDeblockingLevel = 2.0;
            IsRepairDenoisingEnabled = false;
            RepairDenoisingLevel = 2.0;
            IsEffectEnabled = false;
            EffectType = 0;
            IsGrainEnabled = false;
            GrainType = 1;
            GrainStrengthLevel = 0;
            GrainTransparencyLevel = 0;
            // Optimization is the only feature on by default. It starts with full natural
            // enhancement (100) and color balance at 50 on the 0 to 100 scale.
            IsOptimizationEnabled = true;
            IsOptimizationAutomaticEnabled = false;
            OptimizationNaturalEnhancementLevel = 100;
            IsOptimizationColorBalanceEnabled = true;
            OptimizationNaturalColorBalanceLevel = 50;
            TargetImageFileFormat = 2;
            // Read from the application's saved settings, so every new instance picks up the
            // currently stored JPEG quality. The settings store must be readable when this
            // constructor runs.
            JPEGQuality = PhotoLite.Properties.Settings.Default.JPEGQuality;
        }

        #endregion
    }
}
