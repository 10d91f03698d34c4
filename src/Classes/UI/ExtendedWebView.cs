/*
 * A WebView subclass with an empty constructor and no added behavior.
 */
namespace DralaNor.Classes.UI
{
    public class ExtendedWebView : WebView
    {
        public ExtendedWebView()
        {

        }
    }
}
