// Stand-in for the outside WpfLocalization library, which no package registry serves: only the
// member the client calls. The client's XAML binds no localized values, so refreshing means
// giving the open windows the language of the current UI culture.
using System.Threading;
using System.Windows;
using System.Windows.Markup;

namespace WpfLocalization
{
    public static class LocalizationManager
    {
        public static void UpdateValues()
        {
            XmlLanguage language = XmlLanguage.GetLanguage(Thread.CurrentThread.CurrentUICulture.IetfLanguageTag);
            foreach (Window window in Application.Current.Windows)
            {
                window.Language = language;
            }
        }
    }
}
