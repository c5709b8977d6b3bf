/*
 * Builds the page from its XAML and, when Prism destroys the page, disposes its binding context if
 * that object implements IDisposable.
 */
using System;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using obbeRa.Controls;
using Prism.Navigation;

namespace obbeRa.Views
{
    public partial class PointOfInterestSearchPage : ContentPage, IDestructible
    {
        public PointOfInterestSearchPage()
        {
            InitializeComponent();        
        }

        /// <summary>
        /// The pattern match skips a binding context that is null or not disposable.
        /// </summary>
        public void Destroy()
        {
            //dispose the disposable view model
            if (BindingContext is IDisposable disposable)
                disposable.Dispose();
        }
    }
}
