using Xamarin.Forms;

namespace obbeRa.Views
{
    public partial class FindTripPage : ContentPage
    {
        /// <summary>
        /// Page has no code-behind logic; bindings resolve against view model.
        /// </summary>
        public FindTripPage()
        {
            // Must run first so XAML bindings and named elements exist.
            InitializeComponent();
            // The XAML's item template is empty; the trip card is built in code.
            tripListView.ItemTemplate = new DataTemplate(LoadTripTemplate);
        }
    }
}
