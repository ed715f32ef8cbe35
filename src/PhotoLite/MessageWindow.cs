/*
 * Shows a modal wndMessage with the given text and returns its dialog result.
 */
namespace PhotoLite
{
    public class MessageWindow
    {
       public static System.Nullable<bool> Show(string message )
        {
             wndMessage msg = new wndMessage(message);
             return  msg.ShowDialog();
         }
     }
}
