/*
 * Settings screen that turns test results reported by its view model into status icons and passes
 * camera scan requests on. When a SettingsPageViewModel becomes the binding context, the page
 * subscribes to its reset, pass, fail and scan events. Each test handler maps a test name to one
 * of three images: serverResult, meterResult or printerResult. Destroy disposes the binding
 * context if it is disposable.
 */
using System;
using obbeRa.EventHandlers;
using obbeRa.Services.Interfaces;
using obbeRa.ViewModels;
using Microsoft.CSharp;
using Prism.Events;
using Prism.Navigation;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Color = Xamarin.Forms.Color;
using Point = Xamarin.Essentials.Point;

namespace obbeRa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsPage : TabbedPage, IDestructible
    {
        private IUserPrompts userPrompts;
        private readonly IInstrumentation instrumentation;
        private readonly IAppSettings settings;

        public SettingsPage(
            IUserPrompts userPrompts,
            IInstrumentation instrumentation,
            IAppSettings settings)
        {
            this.userPrompts = userPrompts;
            this.instrumentation = instrumentation;
            this.settings = settings;

            InitializeComponent();
        }
        
        /// <summary>
        /// Prism calls this when the page is torn down. If the binding context does not implement
        /// IDisposable, nothing happens.
        /// </summary>
        public void Destroy()
        {
            (BindingContext as IDisposable)?.Dispose();
        }

        void Handle_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (sender is ListView listView)
            {
                // Clearing the selection removes the highlight and lets the same row be tapped
                // again. Only the ListView that raised the event is changed.
                listView.SelectedItem = null;
            }
        }
        
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Handlers are wired only for a SettingsPageViewModel; any other binding context gets
            // none. They are added again each time the binding context changes to such a view
            // model.
            if (BindingContext is SettingsPageViewModel vm)
            {
                vm.TestFailed += _viewModel_TestFailed;
                vm.TestPassed += _viewModel_TestPassed;
                vm.TestReset += Vm_TestReset;
                vm.CameraScanRequested += _viewModel_CameraScanRequested;
            }
        }

        private void Vm_TestReset(object sender, DataEventArgs<string> e)
        {
            // Names must match "SERVER", "METER" or "PRINTER" exactly, case included. Any other
            // value leaves every icon unchanged. Each string is turned into an image source by
            // file name.
            switch (e.Value)
            {
                case "SERVER":
                    serverResult.Source = "untested_circle.png";
                    break;
                case "METER":
                    meterResult.Source = "untested_circle.png";
                    break;
                case "PRINTER":
                    printerResult.Source = "untested_circle.png";
                    break;
            }
        }

        /// <summary>
        /// Uses the same mapping as the reset handler but shows the pass image. For example, a
        /// value of "METER" changes only meterResult.
        /// </summary>
        private void _viewModel_TestPassed(object sender, DataEventArgs<string> e)
        {
            switch (e.Value)
            {
                case "SERVER":
                    serverResult.Source = "pass_circle.png";
                    break;
                case "METER":
                    meterResult.Source = "pass_circle.png";
                    break;
                case "PRINTER":
                    printerResult.Source = "pass_circle.png";
                    break;
            }
        }

        /// <summary>
        /// Failure events carry the name in TestName rather than Value. The fail image goes to the
        /// icon that matches it.
        /// </summary>
        private void _viewModel_TestFailed(object sender, TestFailedEventArgs e)
        {
            switch (e.TestName)
            {
                case "SERVER":
                    serverResult.Source = "fail_circle.png";
                    break;
                case "METER":
                    meterResult.Source = "fail_circle.png";
                    break;
                case "PRINTER":
                    printerResult.Source = "fail_circle.png";
                    break;
            }
        }

        /// <summary>
        /// Hands the view model as sender and the original args straight on to ScanQrCode.
        /// </summary>
        void _viewModel_CameraScanRequested(object sender, EventArgs e)
        {
            ScanQrCode(sender, e);
        }
    }
}
