/*
 * A tabbed page that picks up its LoadPageViewModel when bound, switches tabs when the view model
 * raises its start and complete events, sends image size changes back to it, and disposes it when
 * destroyed.
 */
using System;
using obbeRa;
using obbeRa.Models;
using obbeRa.ViewModels;
using Plugin.Media.Abstractions;
using Prism.Navigation;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace obbeRa.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LoadPage : TabbedPage, IDestructible
	{
		LoadPageViewModel vm;
		public LoadPage()
		{
			InitializeComponent();
		}

		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();
			if (BindingContext is LoadPageViewModel vm)
			{
				// The field is set only here, so Image_SizeChanged needs a LoadPageViewModel to be
				// bound first.
				this.vm = vm;
				vm.StartButtonClicked += Vm_StartButtonClicked;
				vm.CompleteButtonClicked += Vm_CompleteButtonClicked;
			}
		}

		public void Destroy()
		{
			if (BindingContext is IDisposable vm)
				vm.Dispose();
		}

		void Image_SizeChanged(object sender, EventArgs e)
		{
			//we need to pass the image properties to the view
			if (sender is Image image)
			{
				vm.ImageWidth = image.Width;
				vm.ImageHeight = image.Height;
			}
		}

		private void LoadDetailsList_ItemTapped(object sender, Xamarin.Forms.ItemTappedEventArgs e)
		{
			if (e.Item == null)
				return;

			(sender as Xamarin.Forms.ListView).SelectedItem = null;
		}

		private void Vm_CompleteButtonClicked(object sender, EventArgs e)
		{
			// CurrentPage is set on the main thread, so the view model can raise these events from
			// any thread.
			Device.BeginInvokeOnMainThread(() =>
			{
				CurrentPage = Children[0];
			});
		}

		private void Vm_StartButtonClicked(object sender, EventArgs e)
		{
			Device.BeginInvokeOnMainThread(() =>
			{
				// Start moves to the second tab, and the complete handler above returns to the
				// first.
				CurrentPage = Children[1];
			});
		}
	}
}
