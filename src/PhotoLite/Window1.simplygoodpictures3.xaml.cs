/*
 * Runs the main photo window with its own chrome: a custom title bar, caption buttons and a resize
 * border, which pass dragging, sizing and the system menu to Windows through user32 calls. The
 * constructor reads the assembly title and company, an optional image path from the command line
 * and an install version from the registry. Window_Loaded then checks registration, starts the
 * update checks and hands the command-line path to the photo control. Most menu items forward to
 * the application assembly helper, and the content area switches between the photo and settings
 * controls through MakeVisible. StateChanged keeps PreviousWindowState current, and Activate uses
 * it to restore a minimized window.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

namespace PhotoLite
{
    using System.Diagnostics;
    using System.IO;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Windows.Interop;

    using Ralbevel.ApplicationUtils;
    using Ralbevel.ApplicationAssembly;

    /// <summary>
    /// Interaction logic for Window1.xaml
    /// </summary>
    public partial class Window1 : Window
    {
        /// <summary>
        /// Image path taken from the first command-line argument. It stays null unless the
        /// constructor accepted the file, and Window_Loaded reads it once to open the file.
        /// </summary>
        string cmdInputFile;
        /// <summary>
        /// True only while btnClose_Click is inside its Close call. Code that runs synchronously
        /// during that call, such as Closing handlers, can tell this close came from the caption
        /// button.
        /// </summary>
        public bool m_bClosing = false;
        private bool m_bManualUpdate = false;                  //true if we launched an update manually
        private bool m_bUpdateAvailable = false;
        /// <summary>
        /// Built in the constructor with this window as owner. Registration, update, upgrade and
        /// about dialogs all go through it.
        /// </summary>
        private EMApplicationAssembly appAssembly;        //EMApplicationAssembly instance
        public string sAPPINSTALL_VERSION = "";

        public string g_sAppTitle = "";
        public string g_sAppCompany = "";
        /// <summary>
        /// Registry path composed from company and title, for example company "C" and title "T"
        /// give Software\C\T.
        /// </summary>
        public string g_sAppRegKey = "";

        /// <summary>
        /// Cached lazily by ResizeBorder_MouseMove on its first call. The native handle does not
        /// exist yet when the constructor runs.
        /// </summary>
        private HwndSource hwndSource;
        #region Isolate from LogoDesigner

        #region Enumerations/Structures/Constants

        private const int GWL_STYLE = (-16);
        private const int WS_SYSMENU = 0x80000;
        public const int WM_SYSCOMMAND = 0x0112;
        public const int WM_CLOSE = 0x0010;
        private const int WM_SHOWWINDOW = 0x0018;

        /// <summary>
        /// SendMessage blocks until the window has handled the message; the resize code uses it so
        /// the sizing command finishes before the mouse handler returns.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll")]
        // getsystemmenu
        private static extern IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert);

        [DllImport("user32.dll")]
        private static extern bool EnableMenuItem(IntPtr hMenu, uint uIDEnableItem, uint uEnable);

        [DllImport("user32.dll")]
        private static extern UInt32 TrackPopupMenuEx(IntPtr hMenu, UInt32 uFlags, Int32 x, Int32 y, IntPtr hWnd, IntPtr tpmParams);

        /// <summary>
        /// With this flag TrackPopupMenuEx returns the chosen command ID instead of sending it, or
        /// 0 when the menu is dismissed.
        /// </summary>
        public const UInt32 TPM_RETURNCMD = 0x0100;

        private const UInt32 MF_INSERT = 0x00000000;
        private const UInt32 MF_CHANGE = 0x00000080;
        private const UInt32 MF_APPEND = 0x00000100;
        private const UInt32 MF_DELETE = 0x00000200;
        private const UInt32 MF_REMOVE = 0x00001000;
        private const UInt32 MF_BYCOMMAND = 0x00000000;
        private const UInt32 MF_BYPOSITION = 0x00000400;
        private const UInt32 MF_SEPARATOR = 0x00000800;
        private const UInt32 MF_ENABLED = 0x00000000;
        private const UInt32 MF_GRAYED = 0x00000001;
        private const UInt32 MF_DISABLED = 0x00000002;
        private const UInt32 MF_UNCHECKED = 0x00000000;
        private const UInt32 MF_CHECKED = 0x00000008;
        private const UInt32 MF_USECHECKBITMAPS = 0x00000200;
        private const UInt32 MF_STRING = 0x00000000;
        private const UInt32 MF_BITMAP = 0x00000004;
        private const UInt32 MF_OWNERDRAW = 0x00000100;
        private const UInt32 MF_POPUP = 0x00000010;
        private const UInt32 MF_MENUBARBREAK = 0x00000020;
        private const UInt32 MF_MENUBREAK = 0x00000040;

        private const UInt32 SC_SIZE = 0xF000;
        private const UInt32 SC_MOVE = 0xF010;
        private const UInt32 SC_MINIMIZE = 0xF020;
        private const UInt32 SC_MAXIMIZE = 0xF030;
        private const UInt32 SC_NEXTWINDOW = 0xF040;
        private const UInt32 SC_PREVWINDOW = 0xF050;
        /// <summary>
        /// SC_RESTORE is the one system-menu entry this window toggles, depending on whether the
        /// window is Normal.
        /// </summary>
        private const UInt32 SC_CLOSE = 0xF060;
        private const UInt32 SC_RESTORE = 0xF120;

        /// <summary>
        /// PostMessage queues the command and returns at once; the header handler uses it to run
        /// the menu choice after the popup has closed.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern bool PostMessage(IntPtr hWnd, UInt32 Msg, IntPtr wParam, IntPtr lParam);

        #endregion

        #endregion

        public Window1()
        {
            this.InitializeComponent();
            this.StateChanged += new EventHandler(Window1_StateChanged);

            // Must run after InitializeComponent, since the helper receives the fully built
            // window.
            this.appAssembly = new EMApplicationAssembly(this, 2, 5);

            // Index 0 of GetCommandLineArgs is the program itself, so a count above 1 means at
            // least one real argument. Only the first argument is considered.
            int iArgs = Environment.GetCommandLineArgs().Length;
            if (iArgs > 1)  // try to open a photo via cmd line (opens with...)
            { 
                try {
                    string path = Environment.GetCommandLineArgs()[1];
                    FileInfo fi = new FileInfo(path);
                    // Contains is a substring test on the filter setting. The lowercased extension
                    // ".jpg" matches if the filter text contains ".jpg" anywhere. A missing file,
                    // a bad path or any exception leaves cmdInputFile null.
                    if (fi.Exists && Properties.Settings.Default.ImageFileFilter.Contains( fi.Extension.ToLower()))
                        this.cmdInputFile = path;
                } catch {}
            }

            // ApplicationTitle
            AssemblyTitleAttribute aTitle = (AssemblyTitleAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyTitleAttribute));
            // GetCustomAttribute returns null when the attribute is absent, so the assembly must
            // carry a title attribute or this line throws.
            this.g_sAppTitle = aTitle.Title;

            // ApplicationCompany
            AssemblyCompanyAttribute aComp = (AssemblyCompanyAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyCompanyAttribute));
            // Same requirement as the title: without a company attribute, aComp is null and this
            // line throws.
            this.g_sAppCompany = aComp.Company;

            // Register Key
            this.g_sAppRegKey = @"Software\" + this.g_sAppCompany + @"\" + this.g_sAppTitle;

            this.Title = this.g_sAppTitle;

            // Passes an empty first argument, the value name, a fallback string and both registry
            // hives to the helper. The result is kept only in this public field.
            this.sAPPINSTALL_VERSION = AppHelper.Instance.GetRegistryString("", "InstallVersion", "unkown", new Microsoft.Win32.RegistryKey[] { Microsoft.Win32.Registry.LocalMachine, Microsoft.Win32.Registry.CurrentUser });
        }


        #region EventHandler

        
        #region Window

        private void Window1_StateChanged(object sender, EventArgs e)
        {
            // Remembered so that Activate restores a minimized window to the state it had before.
            if (WindowState != WindowState.Minimized)
                PreviousWindowState = WindowState;

            // Swaps the maximize caption image so it shows restore while maximized and maximize in
            // any other state, including after minimizing.
            if (WindowState == WindowState.Maximized)
                btnMax_Img.Source = new BitmapImage(new Uri("pack://application:,,,/Images/Main/CaptionRestore.png"));
            else
                btnMax_Img.Source = new BitmapImage(new Uri("pack://application:,,,/Images/Main/CaptionMaximize.png"));
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The update checks run only when registration succeeds. An unregistered start closes
            // the window instead and does nothing more.
            bool lbRegistered = this.appAssembly.CheckRegistration();

            // Close inside Loaded ends startup here. The return also skips the maximize setting
            // and opening the command-line file.
            if (!lbRegistered)
            {
                this.Close();
                return;
            }
            else
            {
                // Runs on every registered start; the automatic update check below only runs when
                // the AutoUpdate setting is on.
                this.appAssembly.CheckUpgradeNotifier();

                if (Properties.Settings.Default.AutoUpdate)
                {
                    this.appAssembly.CheckUpdateAsync();
                }
            }

            // Applied after the registration branch, so an unregistered start never maximizes.
            if (PhotoLite.Properties.Settings.Default.StartWindowMaximized)
                WindowState = WindowState.Maximized;

            // Non-null only if the constructor validated the first argument as an existing image
            // file.
            if (cmdInputFile != null)
                this.ucConvertPhoto.OpenCmdFile(cmdInputFile);
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
        }

        #endregion

        #region Header

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F1)
            {
                // Null sender and args are fine here, because the help handler ignores both.
                this.mainMenu_Help_Click(null, null);
            }
        }

        private void Border_Top_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The double-click test comes first, so the second click of a pair toggles maximize
            // instead of starting a drag.
            if (e.ClickCount == 2 && e.ChangedButton == MouseButton.Left)
            {
                if (this.WindowState == WindowState.Maximized)
                    this.WindowState = WindowState.Normal;
                else
                    this.WindowState = WindowState.Maximized;
            }
            else
            {
                Point p = e.GetPosition(this);

                // Check if Mouse was clicked down over the Application Icon
                if (e.ChangedButton == MouseButton.Left && p.X <= 30 && p.Y <= 30)
                {
                    // Takes the handle of the application's main window rather than this instance;
                    // the two are the same only while this window is the main window.
                    IntPtr windowHwnd = new System.Windows.Interop.WindowInteropHelper(System.Windows.Application.Current.MainWindow).Handle;

                    IntPtr mySysMenu = GetSystemMenu(windowHwnd, false);

                    if (System.Windows.Application.Current.MainWindow.WindowState == WindowState.Normal)
                    {
                        // While the window is Normal, Restore is disabled in the menu; when
                        // maximized or minimized it is enabled, so the menu offers only meaningful
                        // choices.
                        EnableMenuItem(mySysMenu, SC_RESTORE, MF_DISABLED);

                        // Cursor coordinates come from WinForms Control.MousePosition in screen
                        // pixels, which is what TrackPopupMenuEx expects for x and y.
                        UInt32 result = TrackPopupMenuEx(mySysMenu,
                            TPM_RETURNCMD,
                            System.Windows.Forms.Control.MousePosition.X,
                            System.Windows.Forms.Control.MousePosition.Y,
                            windowHwnd, IntPtr.Zero);

                        // A result of 0 means the menu was dismissed without a choice, so no
                        // command is posted.
                        if (result == 0)
                        {
                            return;
                        }
                        // The returned ID, for example SC_CLOSE 0xF060, is sent back as a
                        // WM_SYSCOMMAND so Windows carries out the chosen action.
                        PostMessage(windowHwnd, WM_SYSCOMMAND, new IntPtr(result), IntPtr.Zero);
                    }
                    else
                    {
                        EnableMenuItem(mySysMenu, SC_RESTORE, MF_ENABLED);

                        UInt32 result = TrackPopupMenuEx(mySysMenu,
                            TPM_RETURNCMD,
                            System.Windows.Forms.Control.MousePosition.X,
                            System.Windows.Forms.Control.MousePosition.Y,
                            windowHwnd, IntPtr.Zero);

                        if (result == 0)
                        {
                            return;
                        }
                        PostMessage(windowHwnd, WM_SYSCOMMAND, new IntPtr(result), IntPtr.Zero);
                    }
                    return;
                }

                if (e.ButtonState == MouseButtonState.Pressed &&
                    e.ChangedButton == MouseButton.Left)
                {
                    // DragMove requires the left button to be held, which the condition above
                    // guarantees. It returns once the button is released.
                    this.DragMove();
                }
                // and on Right click on the header
                else if (e.ChangedButton == MouseButton.Right)
                {
                    // A right click anywhere on the header gets the same system menu as the icon,
                    // with the same Restore toggling.
                    IntPtr windowHwnd = new System.Windows.Interop.WindowInteropHelper(System.Windows.Application.Current.MainWindow).Handle;

                    IntPtr mySysMenu = GetSystemMenu(windowHwnd, false);

                    if (System.Windows.Application.Current.MainWindow.WindowState == WindowState.Normal)
                    {
                        EnableMenuItem(mySysMenu, SC_RESTORE, MF_DISABLED);

                        UInt32 result = TrackPopupMenuEx(mySysMenu,
                            TPM_RETURNCMD,
                            System.Windows.Forms.Control.MousePosition.X,
                            System.Windows.Forms.Control.MousePosition.Y,
                            windowHwnd, IntPtr.Zero);

                        if (result == 0)
                        {
                            return;
                        }
                        PostMessage(windowHwnd, WM_SYSCOMMAND, new IntPtr(result), IntPtr.Zero);
                    }
                    else
                    {
                        EnableMenuItem(mySysMenu, SC_RESTORE, MF_ENABLED);

                        UInt32 result = TrackPopupMenuEx(mySysMenu,
                            TPM_RETURNCMD,
                            System.Windows.Forms.Control.MousePosition.X,
                            System.Windows.Forms.Control.MousePosition.Y,
                            windowHwnd, IntPtr.Zero);

                        if (result == 0)
                        {
                            return;
                        }
                        PostMessage(windowHwnd, WM_SYSCOMMAND, new IntPtr(result), IntPtr.Zero);
                    }
                }
            }
        }

        #endregion

        #region Quicklink Buttons

        private void btnMax_Click(object sender, RoutedEventArgs e)
        {
            if (this.WindowState == WindowState.Maximized)
                this.WindowState = WindowState.Normal;
            else
                this.WindowState = WindowState.Maximized;
        }

        private void btnMin_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // The flag is cleared again right after Close returns, so it is true only for the
            // duration of this call.
            this.m_bClosing = true;
            this.Close();
            this.m_bClosing = false;
        }
        #endregion

        #region Main Menu
        #region ContextMenus

        /// <summary>
        /// Menu handlers below hold no state; each one calls a single helper or another handler.
        /// </summary>
        private void mainMenu_Register_Click(object sender, RoutedEventArgs e)
        {
            this.appAssembly.ShowRegistrationDialog();
        }

        private void mainMenu_Update_Click(object sender, RoutedEventArgs e)
        {
            this.appAssembly.ShowUpdateDialog();
        }

        private void mainMenu_Settings_Click(object sender, RoutedEventArgs e)
        {
            // Reuses the settings button handler so both paths switch content the same way.
            this.btnShowSettings_Click(null, null);
        }

        private void mainMenu_Help_Click(object sender, RoutedEventArgs e)
        {
            AppHelper.Instance.CallHelp(null, "Help");
        }

        private void mainMenu_About_Click(object sender, RoutedEventArgs e)
        {
            this.appAssembly.ShowAboutDialogEx(false,true,false);
        }
        #endregion

        #endregion
        #endregion

        #region own Functions
        private void GoToWebPage(string WebUrl)
        {
            Process myProcess = new Process();
            // The URL is used directly as the program to start. Any start failure is swallowed, so
            // the caller gets no feedback.
            myProcess.StartInfo.FileName = WebUrl;
            try { myProcess.Start(); }
            catch { }
        }

        private void CallWebReg(string arguments)
        {
            // The helper executable is looked up next to the application's base directory. If it
            // is absent, nothing happens.
            string WebReg = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "WebReg.exe");
            if (File.Exists(WebReg))
            {
                Process webreg = new Process();
                webreg.StartInfo.FileName = WebReg;
                webreg.StartInfo.Arguments = arguments;
                try { webreg.Start(); }
                catch { }
            }
        }
        #endregion

        #region Change Content
        /// <summary>
        /// Collapses both content controls and then shows the requested one, so exactly one of them
        /// is visible when either is passed. The header is always made visible too.
        /// </summary>
        public void MakeVisible(UserControl uControl)
        {
            this.Border_Top.Visibility = Visibility.Visible;
            this.ucConvertPhoto.Visibility = Visibility.Collapsed;
            this.ucSettings.Visibility = Visibility.Collapsed;

            uControl.Visibility = Visibility.Visible;
        }

        public void btnShowConvertPhoto_Click(object sender, RoutedEventArgs e)
        {
            this.MakeVisible(this.ucConvertPhoto);
            this.Border_Top.Visibility = Visibility.Visible;
        }

        public void btnShowSettings_Click(object sender, RoutedEventArgs e)
        {
            this.MakeVisible(this.ucSettings);
            this.Border_Top.Visibility = Visibility.Visible;
        }
        #endregion

        /// <summary>
        /// Calculates the Resize cycle direction / resize by dragging
        /// </summary>
        private void ResizeBorder_MouseMove(object sender, MouseEventArgs e)
        {
            // PresentationSource needs the element to be in a shown window; by the time mouse
            // moves arrive, that is the case.
            if (this.hwndSource == null)
                this.hwndSource = PresentationSource.FromVisual(Window) as HwndSource;

            // The cast throws for a sender that is not a Border; only a null sender reaches the
            // null check as null.
            Border b = (Border)sender;
            if (b != null)
            {
                // No resize cursor or sizing while maximized; the cursor keeps whatever override
                // it had before.
                if (this.Window.WindowState == WindowState.Maximized)
                    return;

                // Position relative to the border, so each edge test uses a 5-pixel band inside
                // its bounds. Corners are tested before plain edges. On an 800×600 border, the
                // point (3, 598) satisfies X ≤ 5 and Y ≥ 595 and is taken as bottom left, not
                // left.
                Point pointerLocation = e.GetPosition(b);

                // TOP LEFT
                if (pointerLocation.X >= 0 && pointerLocation.X <= 5 &&
                    pointerLocation.Y >= 0 && pointerLocation.Y <= 5)
                {
                    Mouse.OverrideCursor = Cursors.SizeNWSE;

                    if (e.LeftButton == MouseButtonState.Pressed)
                        SendMessage(this.hwndSource.Handle, Window1.WM_SYSCOMMAND, new IntPtr(0xF004), IntPtr.Zero);
                }
                // BOTTOM LEFT
                else if (pointerLocation.X >= 0 && pointerLocation.X <= 5 &&
                    pointerLocation.Y <= b.ActualHeight && pointerLocation.Y >= b.ActualHeight - 5)
                {
                    Mouse.OverrideCursor = Cursors.SizeNESW;

                    if (e.LeftButton == MouseButtonState.Pressed)
                        SendMessage(this.hwndSource.Handle, Window1.WM_SYSCOMMAND, new IntPtr(0xF007), IntPtr.Zero);
                }
                // TOP RIGHT
                else if (pointerLocation.X <= b.ActualWidth && pointerLocation.X >= b.ActualWidth - 5 &&
                    pointerLocation.Y >= 0 && pointerLocation.Y <= 5)
                {
                    Mouse.OverrideCursor = Cursors.SizeNESW;

                    if (e.LeftButton == MouseButtonState.Pressed)
                        SendMessage(this.hwndSource.Handle, Window1.WM_SYSCOMMAND, new IntPtr(0xF005), IntPtr.Zero);
                }
                // BOTTOM RIGHT
                else if (pointerLocation.X <= b.ActualWidth && pointerLocation.X >= b.ActualWidth - 5 &&
                    pointerLocation.Y <= b.ActualHeight && pointerLocation.Y >= b.ActualHeight - 5)
                {
                    Mouse.OverrideCursor = Cursors.SizeNWSE;

                    if (e.LeftButton == MouseButtonState.Pressed)
                        SendMessage(this.hwndSource.Handle, Window1.WM_SYSCOMMAND, new IntPtr(0xF008), IntPtr.Zero);
                }
                // LEFT
                else if (pointerLocation.X >= 0 && pointerLocation.X <= 5)
                {
                    Mouse.OverrideCursor = Cursors.SizeWE;

                    if (e.LeftButton == MouseButtonState.Pressed)
                        SendMessage(this.hwndSource.Handle, Window1.WM_SYSCOMMAND, new IntPtr(0xF001), IntPtr.Zero);
                }
                // RIGHT
                else if (pointerLocation.X <= b.ActualWidth && pointerLocation.X >= b.ActualWidth - 5)
                {
                    Mouse.OverrideCursor = Cursors.SizeWE;

                    if (e.LeftButton == MouseButtonState.Pressed)
                        SendMessage(this.hwndSource.Handle, Window1.WM_SYSCOMMAND, new IntPtr(0xF002), IntPtr.Zero);
                }
                // TOP
                else if (pointerLocation.Y >= 0 && pointerLocation.Y <= 5)
                {
                    Mouse.OverrideCursor = Cursors.SizeNS;

                    if (e.LeftButton == MouseButtonState.Pressed)
                        SendMessage(this.hwndSource.Handle, Window1.WM_SYSCOMMAND, new IntPtr(0xF003), IntPtr.Zero);
                }
                // BOTTOM
                else if (pointerLocation.Y <= b.ActualHeight && pointerLocation.Y >= b.ActualHeight - 5)
                {
                    Mouse.OverrideCursor = Cursors.SizeNS;

                    if (e.LeftButton == MouseButtonState.Pressed)
                        SendMessage(this.hwndSource.Handle, Window1.WM_SYSCOMMAND, new IntPtr(0xF006), IntPtr.Zero);
                }
                else { Mouse.OverrideCursor = null; }
            }
        }

        /// <summary>
        /// if our window loses focus, the border of the resize grid will
        /// be displayed with the SystemColors.InactiveBorderBrush.
        /// </summary>
        private void Window_Deactivated(object sender, EventArgs e)
        {
            // Paired with Window_Activated, which sets the application color again when focus
            // returns.
            this.ResizeBorder.BorderBrush = SystemColors.InactiveBorderBrush;
        }

        /// <summary>
        /// If window gets focused, the border of the resize grid
        /// is set back to the application color.
        /// </summary>
        private void Window_Activated(object sender, EventArgs e)
        {
            // Parsed as ARGB: FF is full opacity and the rest is the green-olive application
            // color. A new brush is built on every activation.
            Color myAppBrushColor = (Color)System.Windows.Media.ColorConverter.ConvertFromString("#FF98AC3F");
            this.ResizeBorder.BorderBrush = new SolidColorBrush(myAppBrushColor);
        }

        /// <summary>
        /// sets the previous WindowState BEFORE the window gets minimized
        /// </summary>
        public WindowState PreviousWindowState { get; private set; }

        #region IWindow Members

        public IntPtr Handle
        {
            // WindowInteropHelper returns IntPtr.Zero until the native window has been created.
            get { return new System.Windows.Interop.WindowInteropHelper(this).Handle; }
        }

        #region SingleInstance stuff
        public void ApendArgs(string[] args)
        {
        }

        public bool Activate(bool restoreIfMinimized)
        {
            if (restoreIfMinimized && this.WindowState == System.Windows.WindowState.Minimized)
            {
                // Any previous state other than Normal restores to Maximized; a window never
                // maximized comes back Normal.
                this.WindowState = (this.PreviousWindowState == WindowState.Normal) ? WindowState.Normal : WindowState.Maximized;
            }
            // Returns the base Window.Activate result, which tells whether the window was brought
            // to the foreground.
            return base.Activate();
        }
        #endregion
        #endregion
    }
}
