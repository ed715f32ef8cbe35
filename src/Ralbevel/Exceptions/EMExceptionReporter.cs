using System;
using System.Windows;

namespace Ralbevel.Exceptions
{
    /// <summary>
    /// Reports an exception to the user in a message box. A message box can be shown from any
    /// thread, so the reporter also serves the AppDomain handler.
    /// </summary>
    public class EMExceptionReporter
    {
        public EMExceptionReporter(Exception ex)
        {
            string text = (ex == null) ? "An unknown error has occurred." : "An error has occurred:\n\n" + ex.Message;
            MessageBox.Show(text, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }
}
