/*
 * Declares no members beyond an explicit public parameterless constructor.
 */
namespace obbeRa.Services.InventoryManagement
{
    public class InvManagementConstants
    {
        public InvManagementConstants() { }
    }
}
