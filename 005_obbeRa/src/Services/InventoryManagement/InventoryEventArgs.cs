/*
 * Event data that carries one inventory view model, set on construction; only this class or a
 * subclass can replace it.
 */
using obbeRa.Models.ViewModels;
using System;

namespace obbeRa.Services.InventoryManagement
{
    public class InventoryEventArgs : EventArgs
    {
        public InventoryViewModel InventoryViewModel { get; protected set; }

        public InventoryEventArgs(InventoryViewModel viewModel)
        {
            this.InventoryViewModel = viewModel;
        }
    }
}
