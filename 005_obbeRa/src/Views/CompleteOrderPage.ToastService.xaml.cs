/*
 * Gives the partial page class a field for a toast notification service.
 */
using obbeRa.Services.Interfaces;

namespace obbeRa.Views
{
    public partial class CompleteOrderPage
    {
        /// <summary>
        /// Readonly, so only an initializer or constructor can assign it.
        /// </summary>
        private readonly IToastNotificationService _toastNotificationService;
    }
}
