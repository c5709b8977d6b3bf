/*
 * Builds the tote list's header, item and footer templates in code, then hooks into the page
 * lifecycle: on teardown it disposes its binding context, and a hardware back press hands closing
 * to the view model.
 */
using System;
using obbeRa.Extensions;
using obbeRa.ViewModels;
using Prism.Navigation;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace obbeRa.Views
{
    public partial class EditLoadDetailPage : IDestructible
    {
        private EditLoadDetailPageViewModel _viewModel;

        public EditLoadDetailPage()
        {
            InitializeComponent();
            // The XAML's list templates are empty; the cells are built in code.
            toteListView.HeaderTemplate = CreateToteListCellTemplate();
            toteListView.ItemTemplate = new DataTemplate(CreateLoadItemCell);
            toteListView.FooterTemplate = new DataTemplate(LoadDataTemplate);
        }

        /// <summary>
        /// Disposes only when the binding context implements IDisposable; otherwise nothing
        /// happens.
        /// </summary>
        public void Destroy()
        {
            (BindingContext as IDisposable)?.Dispose();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
        }

        protected override bool OnBackButtonPressed()
        {
            var bindingContext = BindingContext;

            if (bindingContext is EditLoadDetailPageViewModel viewModel)
            {
                Device.BeginInvokeOnMainThread(async () => { await viewModel.Close(); });
                // Returning true consumes the press, so the page stays until Close finishes; other
                // binding contexts get default back navigation.
                return true;
            }

            return base.OnBackButtonPressed();
        }
    }
}
