// Stand-in for XCT.Popups.Prism's popup service and its registration: shows the popup registered under a name over the current page, with its view model from the container, and returns the parameters the view model closes it with.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Prism.Ioc;
using Xamarin.Forms;

namespace XCT.Popups.Prism
{
    public interface IPopupService
    {
        Task<IPopupResult> ShowPopupAsync(string name, IPopupParameters parameters = null);
    }

    public static class PopupRegistryExtensions
    {
        internal static readonly Dictionary<string, Type> ViewModelTypes = new Dictionary<string, Type>();

        public static IContainerRegistry RegisterPopupService(this IContainerRegistry containerRegistry) =>
            containerRegistry.RegisterSingleton(typeof(IPopupService), typeof(PopupService));

        public static IContainerRegistry RegisterPopup<TView, TViewModel>(this IContainerRegistry containerRegistry, string name = null) where TView : PrismPopup
        {
            name = name ?? typeof(TView).Name;
            ViewModelTypes[name] = typeof(TViewModel);
            return containerRegistry.Register(typeof(PrismPopup), typeof(TView), name);
        }
    }

    internal class PopupResult : IPopupResult
    {
        public Exception Exception { get; set; }

        public IPopupParameters Parameters { get; set; } = new PopupParameters();
    }

    internal class PopupService : IPopupService
    {
        private readonly IContainerProvider container;

        public PopupService(IContainerProvider container)
        {
            this.container = container;
        }

        public Task<IPopupResult> ShowPopupAsync(string name, IPopupParameters parameters = null) =>
            Device.InvokeOnMainThreadAsync(() => ShowAsync(name, parameters ?? new PopupParameters()));

        private async Task<IPopupResult> ShowAsync(string name, IPopupParameters parameters)
        {
            var closed = new TaskCompletionSource<IPopupResult>();
            try
            {
                var popup = (PrismPopup)container.Resolve(typeof(PrismPopup), name);
                var viewModel = container.Resolve(PopupRegistryExtensions.ViewModelTypes[name]);
                var aware = viewModel as IPopupAware;
                var navigation = Application.Current.MainPage.Navigation;
                popup.BindingContext = viewModel;
                popup.Dismiss = result => Device.BeginInvokeOnMainThread(async () =>
                {
                    if (popup.Dismiss == null)
                    {
                        return;
                    }
                    popup.Dismiss = null;
                    try
                    {
                        if (aware != null)
                        {
                            aware.RequestDismiss -= OnRequestDismiss;
                        }
                        await navigation.PopModalAsync();
                        aware?.OnPopupDismissed();
                        closed.TrySetResult(new PopupResult { Parameters = result ?? new PopupParameters() });
                    }
                    catch (Exception e)
                    {
                        closed.TrySetResult(new PopupResult { Exception = e });
                    }
                });
                void OnRequestDismiss(IPopupParameters result) => popup.Dismiss?.Invoke(result);
                if (aware != null)
                {
                    aware.RequestDismiss += OnRequestDismiss;
                    aware.OnPopupOpened(parameters);
                }
                await navigation.PushModalAsync(popup);
            }
            catch (Exception e)
            {
                closed.TrySetResult(new PopupResult { Exception = e });
            }
            return await closed.Task;
        }
    }
}
