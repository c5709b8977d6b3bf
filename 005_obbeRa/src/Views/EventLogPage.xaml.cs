/*
 * Code-behind for a Xamarin.Forms content page whose constructor only loads the page's
 * XAML-defined layout.
 */
using obbeRa.Models;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;

namespace obbeRa.Views
{
    public partial class EventLogPage : Xamarin.Forms.ContentPage
    {
        public EventLogPage()
        {
            // Builds the controls declared in the XAML; without this call the page stays empty.
            InitializeComponent();
        }
    }
}
