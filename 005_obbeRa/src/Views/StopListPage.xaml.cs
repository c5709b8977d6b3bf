/*
 * Code-behind for a Xamarin.Forms page that builds its XAML-defined layout, disposes its binding
 * context when Prism destroys the page, and clears the list's selection after each tap.
 */
using obbeRa.ViewModels;
using Prism.Common;
using Prism.Navigation;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace obbeRa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StopListPage : ContentPage,IDestructible
    {
        public StopListPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Prism calls this through IDestructible; the "as" cast with "?." skips disposal when the
        /// binding context is null or not IDisposable.
        /// </summary>
        public void Destroy()
        {
            (BindingContext as IDisposable)?.Dispose();
        }

        void Handle_ItemTapped(object sender, Xamarin.Forms.ItemTappedEventArgs e)
        {
                // A null tapped item returns early and leaves the selection as it is.
                if (e.Item == null)
                    return;

                //Deselect Item
                (sender as ListView).SelectedItem = null;
        }
    }
}
