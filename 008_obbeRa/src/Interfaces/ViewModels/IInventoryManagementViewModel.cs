namespace obbeRa.Interfaces.ViewModels
{
    /// <summary>
    /// Marks the view models of the inventory-management pages.
    /// </summary>
    public interface IInventoryManagementViewModel
    {
    }
}
