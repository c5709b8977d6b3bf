/*
 * Page code-behind that keeps the prompts service passed to its constructor and, after each list
 * row tap, clears the selection so no row stays highlighted.
 */
using Xamarin.Forms;
using obbeRa.Services.Interfaces;
using obbeRa.Extensions;

namespace obbeRa.Views
{
    public partial class EntityFilesPage : ContentPage
    {
        private IUserPrompts userPrompts;
        public EntityFilesPage(IUserPrompts userPrompts)
        {
            InitializeComponent();
            this.userPrompts = userPrompts;
        }

        void Handle_ItemTapped(object sender, Xamarin.Forms.ItemTappedEventArgs e)
        {
            // The sender is cast to ListView, so only wire this handler to a ListView.
            if (e.Item != null)
            {
                ((ListView)sender).SelectedItem = null;
            }
        }
    }
}
