using System.Globalization;

namespace Ralbevel.Localization
{
    /// <summary>
    /// Gives the language the program's user interface runs in.
    /// </summary>
    public class TranslationManager
    {
        private static readonly TranslationManager instance = new TranslationManager();

        public static TranslationManager Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// The name of the current UI culture, such as "de-DE".
        /// </summary>
        public string CurrentLanguage
        {
            get { return CultureInfo.CurrentUICulture.Name; }
        }
    }
}
