/*
 * Page that disposes its binding context, when disposable, once Prism destroys the page.
 */
using System;
using Prism.Navigation;
using Xamarin.Forms;

namespace obbeRa.Views
{
    public partial class OrderSearchPage : ContentPage, IDestructible
    {
        public OrderSearchPage()
        {
            InitializeComponent();
        }

        public void Destroy()
        {
            // A null or non-disposable context becomes null here, so nothing is disposed.
            var disposableContext = BindingContext as IDisposable;
            disposableContext?.Dispose();
        }
    }
}
