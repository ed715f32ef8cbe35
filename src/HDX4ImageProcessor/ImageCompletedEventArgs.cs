using System;
using System.Windows.Media.Imaging;

namespace HDX4ImageProcessor
{
    /// <summary>
    /// Provides data for an image completion event.
    /// </summary>
	public class ImageCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {
        private BitmapSource image;


        /// <summary>
        /// Initializes a new instance of the ImageCompletedEventArgs class.
        /// </summary>
        /// <param name="image">The <see cref="BitmapSource"/> that represents the completed image.</param>
        /// <param name="error">Any <see cref="Exception" /> that occured while processing the image; null otherwise.</param>
        /// <param name="cancelled">A Boolean value indicating whether the operation was cancelled.</param>
        /// <param name="userState">The unique identifier for the asynchronous task.</param> 
        public ImageCompletedEventArgs(BitmapSource image, Exception error, bool cancelled, object userState)
            : base(error, cancelled, userState)
        {
            this.image = image;
        }

        
        /// <summary>
        /// Gets a value that represents the completed image.
        /// </summary>
        public BitmapSource Image
        {
            get
            {
                // Throws if the operation failed or was cancelled, so Image returns only after a
                // successful operation.
                RaiseExceptionIfNecessary();
                // Freezing makes the image readable from other threads. It changes the stored
                // instance, so every read returns the same frozen image.
                image.Freeze();
                return image;
            }
        }
	}
}
