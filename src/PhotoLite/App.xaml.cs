/*
 * Starts the WPF application from its own Main method. It shows a splash screen unless the first
 * argument is /help, allows only one running instance, and routes unhandled exceptions to
 * EMExceptionReporter. Application_Startup builds the main window, gives it a view model backed by
 * a settings file in the user program-data folder, and defaults the input and output folders to My
 * Pictures. Application_Exit saves the settings. Command lines from later starts reach the running
 * window through SingleInstanceCallback, which moves the work onto the UI thread.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Markup;
using Microsoft.Win32;
using System.Windows.Threading;
using Ralbevel.Exceptions;
using Ralbevel.Localization;
using Ralbevel.ApplicationUtils;
using Ralbevel.InstanceManager;

namespace PhotoLite
{
    public partial class App : Application
    {
        [STAThread]
        public static void Main(string[] args)
        {
            // Registered first, so failures during the splash screen or the single-instance check
            // are also reported.
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);

            try
            {
                // The splash screen is skipped for /help, because that path shuts down in
                // OnStartup; Show(true, true) makes it close automatically and stay topmost.
                if (args.Length == 0 || args.GetValue(0).ToString() != "/help")
                {
                    SplashScreen objSplashScreen = new SplashScreen("Images/Splash/Splash_SimplyGoodPictures3.png"); // implicit pack://application:,,,/
                    objSplashScreen.Show(true, true);
                }

                App objApp = new App();
                // A later start hands its command line to the running window and ends here.
                if (!SingleInstance.CreateSingleInstance("PhotoLite", objApp.SingleInstanceCallback))
                    return;
                // Called only after the single-instance check, so a start that hands off its
                // arguments never loads the application's XAML.
                objApp.InitializeComponent();
                objApp.Run();
            }
            catch (Exception ex)
            {
                new EMExceptionReporter(ex);
            }
        }

        public App()
        {
            // Sets the default Language of every FrameworkElement to the current culture; WPF
            // otherwise formats bound numbers and dates as en-US.
            FrameworkElement.LanguageProperty.OverrideMetadata(typeof(FrameworkElement), new FrameworkPropertyMetadata(System.Windows.Markup.XmlLanguage.GetLanguage(System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag)));
            

            DispatcherUnhandledException += new DispatcherUnhandledExceptionEventHandler(OnApplicationException);
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(OnAppDomainException);
        }

        private void OnApplicationException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            new EMExceptionReporter(e.Exception);
            // Marking the exception handled keeps the application running after a UI-thread
            // exception has been reported.
            e.Handled = true;
        }
        private void OnAppDomainException(object sender, UnhandledExceptionEventArgs e)
        {
            Exception ex = e.ExceptionObject as Exception;
            if (ex != null)
            {
                new EMExceptionReporter(ex);
            }
        }

        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            new EMExceptionReporter(e.ExceptionObject as Exception);
        }

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            Application.Current.MainWindow = new Window1();
            try
            {
                // Create MainWindowViewModel
                string settingFilePath = System.IO.Path.Combine(AppHelper.Instance.GetUserProgramDataFolder(null, false), "Settings.dat");
                var myVM = new PhotoLite.ViewModel.MainWindowViewModel(settingFilePath);
                Application.Current.MainWindow.DataContext = myVM;

                // Preset directory to "My Pictures"
                if (string.IsNullOrWhiteSpace(PhotoLite.Properties.Settings.Default.OutputDirectory))
                {
                    PhotoLite.Properties.Settings.Default.OutputDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
                }
                if (string.IsNullOrWhiteSpace(PhotoLite.Properties.Settings.Default.InputDirectory))
                {
                    PhotoLite.Properties.Settings.Default.InputDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
                }

                Application.Current.MainWindow.Show();
            }
            catch(Exception)
            {
                throw;
            }

            
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            // Help
            if(e.Args.Length > 0 && e.Args.GetValue(0).ToString() == "/help")
            {
                string CurrentLanguage = TranslationManager.Instance.CurrentLanguage;
                AppHelper.Instance.CallHelp(null, "Help");
                Application.Current.Shutdown();
                return;
            }

            base.OnStartup(e);
        }

        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            Window1 window1 = MainWindow as Window1;
            if (window1 == null) { return; }
            // Runs on every activation and passes this process's own command line, whose element 0
            // is the program path, to the window.
            window1.ApendArgs(System.Environment.GetCommandLineArgs());
        }

        void SingleInstanceCallback(object sender, InstanceCallbackEventArgs args)
        {
            // Marshals to the UI thread with a synchronous Invoke. The help check looks at index 1
            // because forwarded arrays, like the one in OnActivated, start with the program path.
            // The window is activated with true.
            if (args == null || this.Dispatcher == null) { return; };

            Action<bool> action = (doAction) =>
            {
                Window1 window1 = MainWindow as Window1;
                if (window1 == null) { return; }

                // Check for Help
                if(args.CommandLineArgs.Length > 1 && args.CommandLineArgs.GetValue(1).ToString() == "/help")
                {
                    AppHelper.Instance.CallHelp(null, "Help");
                    return;
                }

                window1.ApendArgs(args.CommandLineArgs);

                window1.Activate(doAction);
            };
            this.Dispatcher.Invoke(action, true);
        }

        private void Application_Exit(object sender, ExitEventArgs e)
        {
            // Persists the settings, including the folder defaults filled in at startup.
            PhotoLite.Properties.Settings.Default.Save();
        }
    }
}
