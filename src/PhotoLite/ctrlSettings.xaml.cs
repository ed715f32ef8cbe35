/*
 * Shows the settings page bound directly to the shared Settings.Default, so edits change the live
 * settings at once. Its back button hands over to the main window's convert-photo page.
 */
namespace PhotoLite
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for ctrlSettings.xaml
    /// </summary>
    public partial class ctrlSettings : UserControl
    {
        public ctrlSettings()
        {
            this.InitializeComponent();
            this.DataContext = Properties.Settings.Default;
        }

        /// <summary>
        /// The cast assumes this control is hosted in a Window1 and throws InvalidCastException
        /// anywhere else.
        /// </summary>
        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            ((Window1)Window.GetWindow(this)).btnShowConvertPhoto_Click(sender, e);
        }
    }
}
