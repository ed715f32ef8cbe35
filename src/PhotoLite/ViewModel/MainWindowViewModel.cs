/*
 * View model for a WPF photo window that binds repair and optimisation options to one settings
 * object and drives an asynchronous image proxy. The settings are read with DataContractSerializer
 * when the view model is built, and written back from its finalizer. Loading, processing, rotating
 * and saving are exposed as lazily created relay commands that call the proxy. Completion comes
 * back through two proxy events. SourceImageChanged triggers automatic processing once per load,
 * and TargetImageChanged refreshes the result and hides the wait control.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.IsolatedStorage;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using Microsoft.Win32;

using Ralbevel.ApplicationUtils;

using PhotoLite.Properties;

using PhotoFileListData;

using HDX4ImageProcessor;

namespace PhotoLite.ViewModel
{
	/// <summary>
	/// This class contains properties that a View can data bind to.
	/// </summary>
	public class MainWindowViewModel : INotifyPropertyChanged
	{
		#region Private Constants & Fields

		/// <summary>
		/// Property names passed to OnPropertyChanged by the option setters below, kept as
		/// constants so bindings and notifications use the same strings.
		/// </summary>
		public const string IsRepairEnabledPropertyName = "IsRepairEnabled";
        public const string IsRepairDeblockingEnabledPropertyName = "IsRepairDeblockingEnabled";
        public const string RepairDeblockingLevelPropertyName = "RepairDeblockingLevel";
        public const string IsRepairDenoisingEnabledPropertyName = "IsRepairDenoisingEnabled";
        public const string RepairDenoisingLevelPropertyName = "RepairDenoisingLevel";
        public const string IsOptimizationEnabledPropertyName = "IsOptimizationEnabled";
        public const string IsOptimizationAutomaticEnabledPropertyName = "IsOptimizationAutomaticEnabled";
        public const string OptimizationNaturalEnhancementLevelPropertyName = "OptimizationNaturalEnhancementLevel";
        public const string IsOptimizationColorBalanceEnabledPropertyName = "IsOptimizationColorBalanceEnabled";
        public const string OptimizationNaturalColorBalanceLevelPropertyName = "OptimizationNaturalColorBalanceLevel";

        /// <summary>
        /// Performs the actual load, process, rotate and save work; every command in this class
        /// goes through this one instance and its events.
        /// </summary>
        private HDX4ImageProcessorProxy imageProcessorProxy = new HDX4ImageProcessorProxy();

        /// <summary>
        /// Settings shared by all option properties; this same object is passed to the proxy for
        /// processing and saving and is serialized to the settings file.
        /// </summary>
        private HDX4ImageProcessorSettings _imageProcessorModel;

        /// <summary>
        /// Placeholder images from the application's pack resources, shown until ImageOriginal or
        /// ImageProcessed is assigned.
        /// </summary>
        public ImageSource _imageOriginal
			= new BitmapImage(new Uri("pack://application:,,,/Images/Main/ausschnitt2_grau.png"));

		public ImageSource _imageProcessed
			= new BitmapImage(new Uri("pack://application:,,,/Images/Main/ausschnitt2.png"));

		/// <summary>
		/// Path the finalizer writes the settings to; it is the same file the constructor reads.
		/// </summary>
		string settingsFilename;

		/// <summary>
		/// Holds the file information for the current source image; it is refreshed on each load
		/// and handed to the information dialog.
		/// </summary>
		public PhotoFileListData.PhotoFileListItem currentPhotoFileListItem = new PhotoFileListItem();

		// A value indicating wether or not the wait control is visible
		Visibility waitControlVisibility = Visibility.Collapsed;

		#endregion Private Constants & Fields


		#region Public Constructors

		/// <summary>
		/// Initializes a new instance of the MainWindowViewModel class with the specified data file.
		/// </summary>
		public MainWindowViewModel(string dataFile)
		{
			// Stored before anything else because the finalizer depends on it even if reading the
			// file fails.
			settingsFilename = dataFile;

			if (!File.Exists(dataFile))
			{
                // First run: the defaults are assigned through the public properties, so each one
                // writes into the new settings object and raises its change notification.
                _imageProcessorModel = new HDX4ImageProcessorSettings();

				IsRepairEnabled = false;

                IsRepairDeblockingEnabled = false;
                IsRepairDenoisingEnabled = false;

				RepairDeblockingLevel = 5.0;
				RepairDenoisingLevel = 5.0;

                IsOptimizationEnabled = true;
                IsOptimizationAutomaticEnabled = false;
                IsOptimizationColorBalanceEnabled = false;

                OptimizationNaturalEnhancementLevel = 100.0;
                OptimizationNaturalColorBalanceLevel = 75.0;
			}
			else
            {
                // If reading the file throws anything other than a SerializationException, such as
                // an IO error, that exception leaves the constructor.
                using (FileStream stream = File.OpenRead(dataFile))
                {
                    DataContractSerializer serializer = new DataContractSerializer(typeof(HDX4ImageProcessorSettings));

                    try
                    {
                        _imageProcessorModel = (HDX4ImageProcessorSettings)serializer.ReadObject(stream);
                    }
                    catch(SerializationException)
                    {
                        // A corrupt or incompatible file gives a fresh settings object; the
                        // defaults assigned in the other branch are not applied here.
                        _imageProcessorModel = new HDX4ImageProcessorSettings();
                    }
                }
			}

            // The color balance getter reads this cached field rather than the model, so the field
            // is synced from the loaded or default settings and bound controls are told to re-read
            // it.
            _isOptimizationColorBalanceEnabled = _imageProcessorModel.IsOptimizationColorBalanceEnabled;
            OnPropertyChanged(IsOptimizationColorBalanceEnabledPropertyName);
            OnPropertyChanged("IsOptimizationColorBalanceDisabled");

            // Subscribed once for all loads; LoadImage clears loaded, so the work below is done
            // once for each load.
            imageProcessorProxy.SourceImageChanged += ()=> {
                if (!loaded)
                {
                    // Reads the file details for the newly loaded source so the information dialog
                    // shows the current image.
                    currentPhotoFileListItem.SetFromFilename(_imageProcessorModel.SourceImageFilename, this.imageProcessorProxy);

                    OnPropertyChanged("SourceImage");

                    // Processing starts automatically after each load, using the current settings;
                    // this also creates the command and attaches the TargetImageChanged handler
                    // the first time.
                    ProcessImageCommand.Execute(_imageProcessorModel);

                    loaded = true;
                }
            };
        }

		/// <summary>
		/// Destructor for the class <see cref="MainWindowViewModel"/>.
		/// </summary>
		~MainWindowViewModel()
		{
			// Settings are saved only when the stored path passes IsValidPath; the directory is
			// created first so File.Create does not fail on a missing folder. File.Create
			// overwrites any existing file.
			if (settingsFilename.IsValidPath())
			{
				string dir = Path.GetDirectoryName(settingsFilename);

				if (!Directory.Exists(dir))
				{
					Directory.CreateDirectory(dir);
				}

				using (FileStream stream = File.Create(settingsFilename))
				{
					DataContractSerializer serializer = new DataContractSerializer(typeof(HDX4ImageProcessorSettings));

					serializer.WriteObject(stream, _imageProcessorModel);
				}
			}
		}

		#endregion Public Constructors


		#region Public Properties

        public HDX4ImageProcessorSettings ImageProcessorModel
        {
            get
            {
                return _imageProcessorModel;
            }
        }

        /// <summary>
        /// Read-through to the proxy; the view learns of changes only from the SourceImage and
        /// TargetImage notifications raised by the event handlers.
        /// </summary>
        public BitmapSource SourceImage
        {
            get
            {
                return this.imageProcessorProxy.SourceImage;
            }
        }

        public BitmapSource TargetImage
        {
            get
            {
                return this.imageProcessorProxy.TargetImage;
            }
        }

        public PhotoFileListData.PhotoFileListItem ImageInfo
        {
            get
            {
                return this.currentPhotoFileListItem;
            }
        }

        /// <summary>
        /// The setter always raises the notification, even when the value is unchanged.
        /// </summary>
        public Visibility WaitControlVisibility
        {
            get
            {
                return this.waitControlVisibility;
            }
            set
            {
                waitControlVisibility = value;

                OnPropertyChanged("WaitControlVisibility");
            }
        }

        /// <summary>
        /// Guards the SourceImageChanged handler; LoadImage clears it and the handler sets it after
        /// its one-time work.
        /// </summary>
        private bool loaded;

		#endregion Public Properties


		#region Relaying Command Properties

        /// <summary>
        /// Cached copy of the color balance flag; the IsOptimizationColorBalanceEnabled getter
        /// returns this field instead of the model's value.
        /// </summary>
        private bool _isOptimizationColorBalanceEnabled = false;

		public RelayCommand loadImageCommand;

		/// <summary>
		/// Returns a command that loads an Image.
		/// </summary>
		public ICommand LoadImageCommand
		{
			get
			{
                if (this.loadImageCommand == null)
                {
                    // The empty file name makes LoadImage open the file dialog.
                    this.loadImageCommand = new RelayCommand(
                        param => this.LoadImage(""),
                        param => this.CanLoadImage()
                        );
                }
				return loadImageCommand;
			}
		}

        public RelayCommand processImageCommand;

		/// <summary>
		/// Returns a command that processes an Image.
		/// </summary>
		public RelayCommand ProcessImageCommand
		{
			get
            {
                if (processImageCommand == null)
                {
                    // Subscribed once, with the command. Processing completes through this event,
                    // which refreshes the bound target image and hides the wait control.
                    imageProcessorProxy.TargetImageChanged += ()=> {
                        OnPropertyChanged("TargetImage");
                        WaitControlVisibility = Visibility.Collapsed;
                    };

                    processImageCommand = new RelayCommand(
                        param =>
                        {
                            WaitControlVisibility = Visibility.Visible;
                            // The wait control stays visible until the proxy raises
                            // TargetImageChanged.
                            imageProcessorProxy.ProcessImageAsync(_imageProcessorModel);
                        },
                        param => this.CanProcessImage()
                    );
                }
				return processImageCommand;
			}
		}

        public RelayCommand saveImageCommand;

		/// <summary>
		/// Returns a command that saves an Image as file on disk.
		/// </summary>
		public RelayCommand SaveImageCommand
		{
			get
            {
                if (this.saveImageCommand == null)
                {
                    this.saveImageCommand = new RelayCommand(
                        param => this.SaveTargetImage(),
                        param => this.CanSaveTargetImage()
                        );
                }
				return saveImageCommand;
			}
		}

        public RelayCommand imageInformationCommand;

		public RelayCommand ImageInformationCommand
		{
			get
            {
                if (this.imageInformationCommand == null)
                {
                    // Uses the same condition as saving, so the information dialog is available
                    // only once a target image exists.
                    imageInformationCommand = new RelayCommand(
                        param => this.ShowImageInformation(),
                        param => this.CanSaveTargetImage()
                    );
                }
				return imageInformationCommand;
			}
		}

        public RelayCommand rotateImageLeftCommand;

        public RelayCommand RotateImageLeftCommand
        {
            get
            {
                if (this.rotateImageLeftCommand == null)
                {
                    // A negative angle turns the image left and a positive one turns it right;
                    // both commands are enabled only when a target image is loaded.
                    this.rotateImageLeftCommand = new RelayCommand(
                        param => this.RotateImage(-90),
                        param => this.CanSaveTargetImage()
                    );
                }
                return rotateImageLeftCommand;
            }
        }

        public RelayCommand rotateImageRightCommand;

        public RelayCommand RotateImageRightCommand
        {
            get
            {
                if (this.rotateImageRightCommand == null)
                {
                    this.rotateImageRightCommand = new RelayCommand(
                        param => this.RotateImage(90),
                        param => this.CanSaveTargetImage()
                    );
                }
                return rotateImageRightCommand;
            }
        }

		public RelayCommand applicationCloseCommand;

		public RelayCommand ApplicationCloseCommand
		{
			get
			{
                if (this.applicationCloseCommand == null)
				{
					// The close command can always execute.
					this.applicationCloseCommand = new RelayCommand(
						param => Application.Current.Shutdown(),
						param => true
						);
				}
				return applicationCloseCommand;
			}
		}

		#endregion Relaying Command Properties


		#region Methods

		public bool CanLoadImage()
        {
            return true;
        }

		public bool CanProcessImage()
        {
            // Requiring an idle proxy prevents a second processing run from starting while one is
            // still in progress.
            return imageProcessorProxy.IsSourceImageLoaded && !imageProcessorProxy.IsProcessing;
        }

		public bool CanSaveTargetImage()
        {
            return imageProcessorProxy.IsTargetImageLoaded;
		}

		/// <summary>
		/// Methode zur Auswahl und zum Laden eines Bildes
		/// </summary>
		public void LoadImage(string fileName = "")
		{
            // Cleared so the SourceImageChanged handler does its work (info update,
            // notification, automatic processing) only once for this load.
            loaded = false;

            if (string.IsNullOrWhiteSpace (fileName))
            {
                // No file name given: the user picks one, starting in the last input directory or,
                // if that no longer exists, the common pictures folder.
                OpenFileDialog dialog = new OpenFileDialog();

			    dialog.Filter = Settings.Default.ImageFileFilter;
                dialog.Multiselect = false;

			    string strInputDir = Settings.Default.InputDirectory;

			    if (!Directory.Exists(strInputDir))
			    {
				    strInputDir = Environment.GetFolderPath(Environment.SpecialFolder.CommonPictures);
			    }

			    if (!string.IsNullOrWhiteSpace(strInputDir))
			    {
				    DirectoryInfo diParam = new DirectoryInfo(strInputDir);

				    if (diParam.Exists)
					    dialog.InitialDirectory = strInputDir;
			    }

			    bool? dialogstate = dialog.ShowDialog(Application.Current.MainWindow);

			    // On a cancelled dialog the method returns with loaded already cleared and the
			    // previous source file name kept.
			    if (!dialogstate.GetValueOrDefault() || !dialogstate.HasValue)
                    return;

                _imageProcessorModel.SourceImageFilename = dialog.FileName;
            }
            else
            {
                _imageProcessorModel.SourceImageFilename = fileName;
            }

		    // Remembered so the next dialog opens in the same folder; it reaches disk only when
		    // Settings.Default.Save runs, which this class calls only in SaveTargetImage.
		    Settings.Default.InputDirectory = Path.GetDirectoryName(_imageProcessorModel.SourceImageFilename);

            // The result arrives through SourceImageChanged, whose handler updates the file info
            // and starts processing.
            imageProcessorProxy.LoadImageAsync(_imageProcessorModel.SourceImageFilename);
        }

		/// <summary>
		/// Shows the PhotoInformation dialog.
		/// </summary>
		public void ShowImageInformation()
		{
			wndPhotoInformation wnd = new wndPhotoInformation(this.currentPhotoFileListItem);
			wnd.Owner = Application.Current.MainWindow;
			wnd.ShowDialog();
		}

		public void RotateImage(int rotationAngle)
		{
            // Only shows the wait control; it is hidden by the TargetImageChanged handler attached
            // in ProcessImageCommand.
            WaitControlVisibility = Visibility.Visible;
            imageProcessorProxy.RotateImagesAsync(rotationAngle);
        }

		/// <summary>
		/// saves target image as file on disk
		/// </summary>
		public void SaveTargetImage()
		{
            try
            {
                WaitControlVisibility = Visibility.Visible;

                // With this option set, output goes to the folder the source was loaded from.
                if(Settings.Default.UseInputDirectoryAsOutputDirectory)
                {
                    Settings.Default.OutputDirectory = Settings.Default.InputDirectory;
                }

                SaveFileDialog dialog = new SaveFileDialog();

                // The format index selects the extension; for example, "png" gives DefaultExt
                // "png" and the filter "(*.png)|*.png".
                string strSaveExtension = Settings.Default.OutputPictureTypes[Settings.Default.SelectedPictureFormat];

                string saveExtension = "." + strSaveExtension;

            	dialog.DefaultExt = strSaveExtension;
                dialog.Filter = "(*" + saveExtension + ")|*" + saveExtension;
                dialog.InitialDirectory = Settings.Default.OutputDirectory;

                // here we have to fix the file name if there is already a file existing ...
                var outputFileName = Path.Combine(Settings.Default.OutputDirectory, Path.GetFileNameWithoutExtension(_imageProcessorModel.SourceImageFilename));

                var pcExtension = "";
                var index = 0;

                // Finds the first free name. For source photo.jpg, the extension ".png" and output
                // folder D:\out, it tries D:\out\photo.png first, then photo_0000.png,
                // photo_0001.png and so on.
                while(File.Exists(outputFileName + pcExtension + saveExtension))
                {
                    pcExtension = string.Format(@"_{0:0000}", index);
                    ++index;
                }

                outputFileName += pcExtension + saveExtension;

                // Only the file name is proposed; the dialog opens in the output directory and the
                // user may still choose another folder or name.
                dialog.FileName = Path.GetFileName(outputFileName);

                bool? exportstate = dialog.ShowDialog(Application.Current.MainWindow);

                if (exportstate.GetValueOrDefault() && exportstate.HasValue)
                {
                    // The chosen folder becomes the next default output directory, and all
                    // settings, including the remembered input directory, are saved now.
                    Settings.Default.OutputDirectory = Path.GetDirectoryName(dialog.FileName);
                    Settings.Default.Save();

                    // The JPEG quality and the target path travel inside the settings object,
                    // which is the only argument the proxy's save receives.
                    _imageProcessorModel.JPEGQuality = Settings.Default.JPEGQuality;
                    _imageProcessorModel.TargetImageFilename = dialog.FileName;

                    imageProcessorProxy.SaveTargetImageAsync(_imageProcessorModel);
                }
            }
            catch(Exception exc)
            {
                // Errors are passed to the exception reporter instead of propagating to the
                // command.
                new Ralbevel.Exceptions.EMExceptionReporter(exc);
            }
            finally
            {
                // Runs whenever the method leaves, including after a cancelled dialog or an error,
                // whether or not the asynchronous save has finished.
                WaitControlVisibility = Visibility.Collapsed;
            }
        }
        
		/// <summary>
		/// Gets or Sets the images (original, processed).
		/// </summary>
		public ImageSource ImageOriginal
		{
			get
			{
				return _imageOriginal;
			}
			set
			{
				// Compares references, so a notification is raised only when a different image
				// object is assigned.
				if (_imageOriginal != value)
				{
					_imageOriginal = value;
					OnPropertyChanged("ImageOriginal");
				}
			}
		}

		public ImageSource ImageProcessed
		{
			get
			{
				return _imageProcessed;
			}
			set
			{
				if (_imageProcessed != value)
				{
					_imageProcessed = value;
					OnPropertyChanged("ImageProcessed");
				}
			}
		}

		public bool IsRepairEnabled
		{
			get
			{
				return(_imageProcessorModel.IsRepairEnabled);
			}
            set
            {
                // Like the other option setters, this one writes straight into the settings object
                // and raises a notification only when the value really changes, so assigning the
                // same value is silent.
                if (_imageProcessorModel.IsRepairEnabled != value)
                {
                    _imageProcessorModel.IsRepairEnabled = value;

                    OnPropertyChanged(IsRepairEnabledPropertyName);
                }
            }
		}

		public bool IsRepairDeblockingEnabled
		{
			get
			{
				return(_imageProcessorModel.IsRepairDeblockingEnabled);
			}
            set
            {
                if (_imageProcessorModel.IsRepairDeblockingEnabled != value)
                {
                    _imageProcessorModel.IsRepairDeblockingEnabled = value;

                    OnPropertyChanged(IsRepairDeblockingEnabledPropertyName);
                }
            }
		}

		public double RepairDeblockingLevel
		{
			get
			{
				return(_imageProcessorModel.RepairDeblockingLevel);
			}
			set
			{
				if (_imageProcessorModel.RepairDeblockingLevel != value)
				{
					_imageProcessorModel.RepairDeblockingLevel = value;

					OnPropertyChanged(RepairDeblockingLevelPropertyName);
				}
			}
		}
        
		public bool IsRepairDenoisingEnabled
		{
			get
			{
				return _imageProcessorModel.IsRepairDenoisingEnabled;
			}
			set
			{
				if (_imageProcessorModel.IsRepairDenoisingEnabled != value)
				{
					_imageProcessorModel.IsRepairDenoisingEnabled = value;

					OnPropertyChanged(IsRepairDenoisingEnabledPropertyName);
				}
			}
		}

		public double RepairDenoisingLevel
		{
			get
			{
				return _imageProcessorModel.RepairDenoisingLevel;
			}
			set
			{
				if (_imageProcessorModel.RepairDenoisingLevel != value)
				{
					_imageProcessorModel.RepairDenoisingLevel = value;

					OnPropertyChanged(RepairDenoisingLevelPropertyName);
				}
			}
		}

		public bool IsOptimizationEnabled
		{
			get
			{
				return _imageProcessorModel.IsOptimizationEnabled;
			}
			set
			{
				if (_imageProcessorModel.IsOptimizationEnabled != value)
				{
					_imageProcessorModel.IsOptimizationEnabled = value;

					OnPropertyChanged(IsOptimizationEnabledPropertyName);
					// Also notifies the derived Disabled properties so any controls bound to them
					// re-evaluate.
					OnPropertyChanged("IsOptimizationAutomaticDisabled");

                    OnPropertyChanged("IsOptimizationColorBalanceDisabled");
                }
            }
		}
        
		/// <summary>
		/// Derived from the automatic flag only; it is notified whenever that flag or
		/// IsOptimizationEnabled changes.
		/// </summary>
		public bool IsOptimizationAutomaticDisabled
		{
			get
			{
				return !IsOptimizationAutomaticEnabled;
			}
		}

		public bool IsOptimizationAutomaticEnabled
		{
			get
			{
				return _imageProcessorModel.IsOptimizationAutomaticEnabled;
			}
			set
			{
				if (_imageProcessorModel.IsOptimizationAutomaticEnabled != value)
				{
					_imageProcessorModel.IsOptimizationAutomaticEnabled = value;

					OnPropertyChanged(IsOptimizationAutomaticEnabledPropertyName);
					OnPropertyChanged("IsOptimizationAutomaticDisabled");
				}
			}
		}

		public double OptimizationNaturalEnhancementLevel
		{
			get
			{
				return _imageProcessorModel.OptimizationNaturalEnhancementLevel;
			}
			set
			{
				if (_imageProcessorModel.OptimizationNaturalEnhancementLevel != value)
				{
					_imageProcessorModel.OptimizationNaturalEnhancementLevel = value;

					OnPropertyChanged(OptimizationNaturalEnhancementLevelPropertyName);
				}
			}
		}

		/// <summary>
		/// Computed from the cached flag, so it is notified together with
		/// IsOptimizationColorBalanceEnabled.
		/// </summary>
		public bool IsOptimizationColorBalanceDisabled
		{
			get
			{
				return !IsOptimizationColorBalanceEnabled;
			}
		}

		public bool IsOptimizationColorBalanceEnabled
		{
			get
			{
                return _isOptimizationColorBalanceEnabled;
			}
			set 
	        {
                // Enabling sets the color balance level to 100 directly in the model, so no
                // OptimizationNaturalColorBalanceLevel notification is raised for that change.
                if(value)
                {
                    _isOptimizationColorBalanceEnabled = true;

                    _imageProcessorModel.OptimizationNaturalColorBalanceLevel = 100;
                    _imageProcessorModel.IsOptimizationColorBalanceEnabled = true; 
                }
                else
                {
                    _isOptimizationColorBalanceEnabled = false;

                    _imageProcessorModel.OptimizationNaturalColorBalanceLevel = OptimizationNaturalColorBalanceLevel;
                    _imageProcessorModel.IsOptimizationColorBalanceEnabled = false;
                }

				// Unlike the other setters, these notifications are raised on every assignment,
				// even when the value is unchanged.
				OnPropertyChanged(IsOptimizationColorBalanceEnabledPropertyName);
				OnPropertyChanged("IsOptimizationColorBalanceDisabled");
			}
		}

		public double OptimizationNaturalColorBalanceLevel
		{
			get
			{
				return _imageProcessorModel.OptimizationNaturalColorBalanceLevel;
			}
			set
			{
				if (_imageProcessorModel.OptimizationNaturalColorBalanceLevel != value)
				{
					_imageProcessorModel.OptimizationNaturalColorBalanceLevel = value;

					OnPropertyChanged(OptimizationNaturalColorBalanceLevelPropertyName);
				}
			}
		}
        
		#endregion Methods

		#region INotifyPropertyChanged Members & Methods

        /// <summary>
        /// Because of Conditional("DEBUG"), calls to this method are removed from release builds;
        /// it looks the name up among the object's properties through TypeDescriptor.
        /// </summary>
        [Conditional("DEBUG")]
		[DebuggerStepThrough]
		public void VerifyPropertyName(string propertyName)
		{
			// Verify that the property name matches a real,
			// public, instance property on this object.
			if (TypeDescriptor.GetProperties(this)[propertyName] == null)
			{
				string msg = "Invalid property name: " + propertyName;

				// With the default false, an unknown name is ignored and no exception is raised.
				if (this.ThrowOnInvalidPropertyName)
					throw new Exception(msg);
			}
		}

		/// <summary>
		/// Returns whether an exception is thrown
		/// when an invalid property name is passed to the VerifyPropertyName method.
		/// The default value is false.
		/// </summary>
		protected virtual bool ThrowOnInvalidPropertyName { get; private set; }

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Raises this object's PropertyChanged event.
		/// </summary>
		/// <param name="propertyName">The property that has a new value.</param>
		protected virtual void OnPropertyChanged(string propertyName)
		{
			// The handler is copied to a local first so that a subscriber removed between the null
			// check and the call cannot cause a NullReferenceException.
			PropertyChangedEventHandler handler = this.PropertyChanged;
			if (handler != null)
			{
				var e = new PropertyChangedEventArgs(propertyName);
				handler(this, e);
			}
		}

		#endregion
	}
}
