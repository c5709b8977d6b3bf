/*
 * Shows the outcome of three diagnostic tests on a tabbed page by swapping status images. When a
 * DiagnosticsPageViewModel becomes the binding context, the page subscribes to its reset, pass and
 * fail events. Each handler maps the test name "SERVER", "METER" or "PRINTER" to one result image
 * and sets an untested, pass or fail circle.
 */
using Prism.Events;
using obbeRa.EventHandlers;
using obbeRa.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace obbeRa.Views
{
    public partial class DiagnosticsPage : TabbedPage
    {
        public DiagnosticsPage()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // A null or other binding context leaves the page without handlers, so no images
            // change.
            if (!(this.BindingContext is DiagnosticsPageViewModel vm))
                return;

            vm.TestFailed += _viewModel_TestFailed;
            vm.TestPassed += _viewModel_TestPassed;
            vm.TestReset += Vm_TestReset;
        }

        /// <summary>
        /// Restores the named test's untested image; for example "METER" resets meterResult.
        /// </summary>
        private void Vm_TestReset(object sender, DataEventArgs<string> e)
        {
            switch (e.Value)
            {
                case "SERVER":
                    this.serverResult.Source = "untested_circle.png";
                    break;
                case "METER":
                    this.meterResult.Source = "untested_circle.png";
                    break;
                case "PRINTER":
                    this.printerResult.Source = "untested_circle.png";
                    break;
                // Names other than the three tests fall through and change nothing.
                default:
                    break;
            }
        }

        /// <summary>
        /// Marks the named test as passed with the pass image.
        /// </summary>
        private void _viewModel_TestPassed(object sender, DataEventArgs<string> e)
        {
            switch (e.Value)
            {
                case "SERVER":
                    this.serverResult.Source = "pass_circle.png";
                    break;
                case "METER":
                    this.meterResult.Source = "pass_circle.png";
                    break;
                case "PRINTER":
                    this.printerResult.Source = "pass_circle.png";
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Failure events carry the name in TestName instead of Value because they use
        /// TestFailedEventArgs.
        /// </summary>
        private void _viewModel_TestFailed(object sender, TestFailedEventArgs e)
        {
            switch (e.TestName)
            {
                case "SERVER":
                    this.serverResult.Source = "fail_circle.png";
                    break;
                case "METER":
                    this.meterResult.Source = "fail_circle.png";
                    break;
                case "PRINTER":
                    this.printerResult.Source = "fail_circle.png";
                    break;
                default:
                    break;
            }
        }
    }
}
