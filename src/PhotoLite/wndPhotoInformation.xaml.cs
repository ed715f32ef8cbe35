/*
 * Shows one PhotoFileListItem through data binding, with the item as DataContext, and closes when
 * its button is clicked.
 */
namespace PhotoLite
{
    using System.Windows;
    using PhotoFileListData;

    /// <summary>
    /// Interaction logic for wndPhotoInformation.xaml
    /// </summary>
    public partial class wndPhotoInformation : Window
    {
        public wndPhotoInformation(PhotoFileListItem item)
        {
            this.InitializeComponent();
            this.DataContext = item;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
