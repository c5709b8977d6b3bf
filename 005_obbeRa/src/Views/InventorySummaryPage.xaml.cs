/*
 * Tabbed page that loads its XAML layout and clears the inventory list's selection after each
 * pick.
 */
using obbeRa.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace obbeRa.Views
{
    public partial class InventorySummaryPage : TabbedPage
    {
        public InventorySummaryPage()
        {
            InitializeComponent();
        }

        public void InventoryItem_Selected(object sender, EventArgs e)
        {
            // Clearing selection lets the same row be selected again later.
            inventoryListView.SelectedItem = null;
        }
    }
}
