/*
 * WebView subclass that adds no members or behaviour; its constructor is empty.
 */
using Xamarin.Forms;

namespace obbeRa.Controls
{
    public class SolneRenWebView : WebView
    {
        public SolneRenWebView()
        {

        }
    }
}
