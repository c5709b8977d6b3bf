/*
 * Immutable description of an inventory operation: its name, help text, and whether it needs a
 * bulk product or a metered vehicle, all set once by the constructor.
 */
namespace obbeRa.Models.ViewModels
{
    public class InventoryOperation
    {
        public InventoryOperation(string name, bool isBulk, bool metered, string helpText)
        {
            OperationName = name;
            RequiresBulkProduct = isBulk;
            RequiresMeteredVehicle = metered;
            HelpText = helpText;
        }

        public string OperationName { get; private set; }

        public bool RequiresBulkProduct { get; private set; }

        public bool RequiresMeteredVehicle { get; private set; }

        public string HelpText { get; private set; }
    }
}
