/*
 * Gives the XAML-compiled tabbed inventory summary page a parameterless constructor that does no
 * setup of its own.
 */
using obbeRa.Services.Interfaces;
using obbeRa.ViewModels;
using MvvmHelpers;
using Prism.Commands;
using Prism.Navigation;
using Xamarin.Forms;

namespace obbeRa.Views
{
    [Xamarin.Forms.Xaml.XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class InventorySummaryPage : TabbedPage
    {
        /// <summary>
        /// Only the implicit base TabbedPage constructor runs here.
        /// </summary>
        public InventorySummaryPage()
        {

        }
    }
}
