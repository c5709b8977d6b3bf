/*
 * Builds the customer search view, focuses its search bar at construction, and disposes a
 * disposable binding context when Prism destroys the page.
 */
using obbeRa.Extensions;
using obbeRa.Models;
using obbeRa.Views.ContentViews;
using Prism.Navigation;
using System;
using Xamarin.Forms;

namespace obbeRa.Views
{
    public partial class CustomerSearchPage : ContentPage, IDestructible
    {
        public CustomerSearchPage()
        {
            InitializeComponent();
            // Must follow InitializeComponent, which creates searchBar from the XAML.
            searchBar.Focus();
        }

        public void Destroy()
        {
            // Binding contexts that are not IDisposable are left untouched.
            if (BindingContext is IDisposable disposable)
            {
                disposable.Dispose();
            }
        }
    }
}
