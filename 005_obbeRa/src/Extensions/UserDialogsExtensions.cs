using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using obbeRa.Resources;
using Prism.Commands;
using Prism.Navigation;

namespace obbeRa.Extensions
{
    public static class UserDialogsExtensions
    {
        /// <summary>
        /// Shows the loading text and waits a moment so it is drawn before the caller's work starts.
        /// </summary>
        public static async Task ShowLoadingWithDelay(this IUserDialogs userDialogs, string title, int delayMilliseconds = 100)
        {
            userDialogs.ShowLoading(title);
            await Task.Delay(delayMilliseconds);
        }

        /// <summary>
        /// Runs the work behind the loading text, which is hidden again whatever the outcome.
        /// </summary>
        public static async Task<T> AsyncLoadAsync<T>(this IUserDialogs userDialogs, Func<Task<T>> work)
        {
            userDialogs.ShowLoading($"{AppResources.Global_Loading}...");
            try
            {
                return await work();
            }
            finally
            {
                userDialogs.HideLoading();
            }
        }
    }

    public static class NavigationExtensions
    {
        public static Task<INavigationResult> PushModal(this INavigationService navigationService, string name, INavigationParameters parameters = null)
        {
            return navigationService.NavigateAsync(name, parameters, useModalNavigation: true);
        }

        public static void RaiseCanExecuteChanged(this ICommand command)
        {
            (command as DelegateCommandBase)?.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Keeps only what a dialer takes (digits and a leading "+"); empty when nothing is left.
        /// </summary>
        public static string FormatForCoreLocationImplementation(this string phoneNumber)
        {
            var digits = new string((phoneNumber ?? "").Where(char.IsDigit).ToArray());
            return digits.Length > 0 && (phoneNumber ?? "").TrimStart().StartsWith("+") ? "+" + digits : digits;
        }
    }
}
