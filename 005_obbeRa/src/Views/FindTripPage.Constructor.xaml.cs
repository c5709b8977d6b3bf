/*
 * Supplies a parameterless constructor for this Xamarin.Forms content page.
 */
using obbeRa.Extensions;
using obbeRa.ViewModels.Pretrip;
using Xamarin.Forms;

namespace obbeRa.Views
{
    public partial class FindTripPage : ContentPage
    {
        /// <summary>
        /// The body is empty, so only the implicit ContentPage base constructor runs.
        /// </summary>
        public FindTripPage()
        {
        }
    }
}
