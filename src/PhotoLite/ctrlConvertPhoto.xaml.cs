namespace PhotoLite
{
    using System.Windows.Controls;
    using PhotoLite.ViewModel;

    /// <summary>
    /// Interaction logic for ctrlConvertPhoto.xaml
    /// </summary>
    public partial class ctrlConvertPhoto : UserControl
    {
        public ctrlConvertPhoto()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Loads the photo given on the command line through the window's view model.
        /// </summary>
        public void OpenCmdFile(string path)
        {
            ((MainWindowViewModel)this.DataContext).LoadImage(path);
        }
    }
}
