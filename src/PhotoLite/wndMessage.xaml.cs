/*
 * Modal message window whose constructor sets owner and text, which can be dragged, and whose
 * buttons close it with false or true.
 */
namespace PhotoLite
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
   
    /// <summary>
    /// Interaction logic for wndMessage.xaml
    /// </summary>
    public partial class wndMessage : Window
    {
        public wndMessage(string message)
        {
            // Owner stays null when the main window is not a Window1, because the as cast then
            // yields null.
            this.Owner = Application.Current.MainWindow as Window1;
            this.InitializeComponent();
            this.txtMessage.Text = message;
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Setting DialogResult throws when the window was not opened with ShowDialog, so
                // the catch just closes it.
                this.DialogResult = false;
            }
            catch
            {
                this.Close();
            }
        }

        private void btnAboutOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Same fallback, but reports true.
                this.DialogResult = true;
            }
            catch
            {
                this.Close();
            }
        
        }

        public void HideButtons()
        {
            this.btnAboutOK.Visibility = Visibility.Hidden;
        }
    }
}
