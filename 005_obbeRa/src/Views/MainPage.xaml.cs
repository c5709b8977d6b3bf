/*
 * Xamarin.Forms page that builds its XAML layout and, when Prism destroys it, disposes its binding
 * context if that context is disposable.
 */
namespace obbeRa.Views {
    public partial class MainPage : Xamarin.Forms.ContentPage, Prism.Navigation.IDestructible {
        
        public MainPage() {
            this.InitializeComponent();
        }
        
        public void Destroy() {
            // A null or non-disposable binding context yields null here, so nothing is disposed.
            System.IDisposable disposable = this.BindingContext as System.IDisposable;
            if ((disposable != null)) {
                disposable.Dispose();
            }
        }
    }
}
