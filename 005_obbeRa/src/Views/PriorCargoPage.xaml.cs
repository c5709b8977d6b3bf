/*
 * Page that disposes its binding context, when disposable, once Prism navigation destroys it.
 */
using Prism.Navigation;
using Xamarin.Forms;

namespace obbeRa.Views
{
    public partial class PriorCargoPage : ContentPage, IDestructible
    {
        /// <summary>
        /// A null or non-disposable binding context is skipped.
        /// </summary>
        public void Destroy()
        {
            (BindingContext as System.IDisposable)?.Dispose();
        }
    }
}
