/*
 * Keeps the dispatcher chat message list scrolled to the newest message once bound to a
 * DispatcherChatPageViewModel, and stops rows from staying selected. Destroy disposes the binding
 * context if it implements IDisposable.
 */
using System;
using obbeRa.Helpers;
using obbeRa.Models.ViewModels;
using obbeRa.ViewModels;
using Prism.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace obbeRa.Views {
    public partial class DispatcherChatPage : global::Xamarin.Forms.ContentPage, IDestructible {
        public DispatcherChatPage() {
            InitializeComponent();
        }

        /// <summary>
        /// Prism calls this on IDestructible pages when they are removed, so the view model's
        /// cleanup happens here.
        /// </summary>
        public void Destroy()
        {
            if (this.BindingContext is IDisposable disposable)
            {
                disposable.Dispose();
            }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            var vm = BindingContext as DispatcherChatPageViewModel;
            if (vm != null)
            {
                vm.MessageList.CollectionChanged += (sender, e) =>
                {
                    // Clearing the list leaves Count at zero, so the handler returns before
                    // indexing Count - 1.
                    if (vm.MessageList.Count <= 0) return;
                    
                    var item = vm.MessageList[vm.MessageList.Count - 1];
                    MessagesListView.ScrollTo(item, ScrollToPosition.End, true);
                };
            }
        }

        /// <summary>
        /// Setting SelectedItem to null removes the row highlight.
        /// </summary>
        private void MyListView_OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            MessagesListView.SelectedItem = null;
        }

        private void MyListView_OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            MessagesListView.SelectedItem = null;
        }
    }
}
