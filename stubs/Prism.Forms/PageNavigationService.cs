// Stand-in for Prism.Forms' PageNavigationService: URI navigation over Xamarin.Forms pages created from the container, with the navigation lifecycle calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Prism.Ioc;
using Prism.Mvvm;
using Xamarin.Forms;

namespace Prism.Navigation
{
    public class PageNavigationService : INavigationService
    {
        private readonly IContainerProvider _container;

        // How many navigations of the service are under way; a page a navigation page pops outside them is popped by the device's back button.
        private static int _navigating;

        public PageNavigationService(IContainerProvider container)
        {
            _container = container;
        }

        internal Page Page { get; set; }

        private static INavigation AppNavigation => Application.Current.MainPage.Navigation;

        public async Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters, bool? useModalNavigation, bool animated)
        {
            _navigating++;
            try
            {
                var absolute = name.StartsWith("/");
                var segments = name.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                var from = absolute ? TopPage() : Page ?? TopPage();
                var navigationPage = absolute ? null : from?.Parent as NavigationPage;
                var container = navigationPage;
                var stack = navigationPage?.Navigation.NavigationStack.ToList() ?? new List<Page>();
                var index = stack.IndexOf(from);
                var replaced = new List<Page>();
                while (segments.Count > 0 && segments[0] == "..")
                {
                    segments.RemoveAt(0);
                    if (index < 1)
                    {
                        throw new InvalidOperationException($"'{name}' goes back further than the navigation stack.");
                    }
                    replaced.Add(stack[index--]);
                }
                var first = true;
                foreach (var segment in segments)
                {
                    var parts = segment.Split(new[] { '?' }, 2);
                    var segmentParameters = CreateParameters(parts.Length > 1 ? parts[1] : null, parameters, NavigationMode.New);
                    if (first && !await CanNavigateAsync(from, segmentParameters))
                    {
                        throw new InvalidOperationException("IConfirmNavigation returned false");
                    }
                    var page = CreatePage(parts[0]);
                    // Only IInitializeAsync runs before the page is shown. Prism also calls
                    // IInitialize and INavigatingAware at this point.
                    await InitializeAsync(page, segmentParameters);
                    if (absolute && first)
                    {
                        if (Application.Current.MainPage != null)
                        {
                            while (AppNavigation.ModalStack.Count > 0)
                            {
                                replaced.Add(await AppNavigation.PopModalAsync(false));
                            }
                            replaced.Add(Application.Current.MainPage);
                        }
                        Application.Current.MainPage = page;
                    }
                    else if (page is NavigationPage || (first && useModalNavigation == true) || navigationPage == null)
                    {
                        await AppNavigation.PushModalAsync(page, animated);
                        navigationPage = null;
                    }
                    else
                    {
                        await navigationPage.PushAsync(page, animated);
                    }
                    // A TabbedPage or MasterDetailPage is shown like any other page here. Prism
                    // instead uses the following segment to pick its tab or fill its detail.
                    navigationPage = page as NavigationPage ?? navigationPage;
                    if (first)
                    {
                        if (!absolute)
                        {
                            replaced.ForEach(old => container.Navigation.RemovePage(old));
                        }
                        Invoke<INavigatedAware>(from, a => a.OnNavigatedFrom(segmentParameters));
                    }
                    Invoke<INavigatedAware>(page, a => a.OnNavigatedTo(segmentParameters));
                    first = false;
                }
                replaced.ForEach(Destroy);
                return new NavigationResult { Success = true };
            }
            catch (Exception e)
            {
                return new NavigationResult { Exception = e };
            }
            finally
            {
                _navigating--;
            }
        }

        public async Task<INavigationResult> GoBackAsync(INavigationParameters parameters, bool? useModalNavigation, bool animated)
        {
            _navigating++;
            try
            {
                var page = Page ?? TopPage();
                var segmentParameters = CreateParameters(null, parameters, NavigationMode.Back);
                if (!await CanNavigateAsync(page, segmentParameters))
                {
                    throw new InvalidOperationException("IConfirmNavigation returned false");
                }
                var navigationPage = page.Parent as NavigationPage;
                Page removed;
                if (useModalNavigation != true && navigationPage != null && navigationPage.Navigation.NavigationStack.Count > 1)
                {
                    removed = page;
                    if (navigationPage.CurrentPage == page)
                    {
                        await navigationPage.PopAsync(animated);
                    }
                    else
                    {
                        navigationPage.Navigation.RemovePage(page);
                    }
                }
                else
                {
                    removed = (Page)navigationPage ?? page;
                    if (!AppNavigation.ModalStack.Contains(removed))
                    {
                        throw new InvalidOperationException("There is no page to go back to.");
                    }
                    await AppNavigation.PopModalAsync(animated);
                }
                Invoke<INavigatedAware>(page, a => a.OnNavigatedFrom(segmentParameters));
                Invoke<INavigatedAware>(TopPage(), a => a.OnNavigatedTo(segmentParameters));
                Destroy(removed);
                return new NavigationResult { Success = true };
            }
            catch (Exception e)
            {
                return new NavigationResult { Exception = e };
            }
            finally
            {
                _navigating--;
            }
        }

        internal async Task<INavigationResult> GoBackToRootAsync(INavigationParameters parameters)
        {
            _navigating++;
            try
            {
                var page = Page ?? TopPage();
                var segmentParameters = CreateParameters(null, parameters, NavigationMode.Back);
                var navigationPage = page.Parent as NavigationPage ?? throw new InvalidOperationException("The page is not in a NavigationPage.");
                if (!await CanNavigateAsync(page, segmentParameters))
                {
                    throw new InvalidOperationException("IConfirmNavigation returned false");
                }
                var removed = navigationPage.Navigation.NavigationStack.Skip(1).Reverse().ToList();
                await navigationPage.PopToRootAsync(false);
                Invoke<INavigatedAware>(page, a => a.OnNavigatedFrom(segmentParameters));
                Invoke<INavigatedAware>(navigationPage.RootPage, a => a.OnNavigatedTo(segmentParameters));
                removed.ForEach(Destroy);
                return new NavigationResult { Success = true };
            }
            catch (Exception e)
            {
                return new NavigationResult { Exception = e };
            }
            finally
            {
                _navigating--;
            }
        }

        /// <summary>
        /// Does for a page the device's back button popped from a navigation page what GoBackAsync does for the page it pops.
        /// </summary>
        private static void OnPopped(Page page)
        {
            if (_navigating > 0)
            {
                return;
            }
            var parameters = CreateParameters(null, null, NavigationMode.Back);
            Invoke<INavigatedAware>(page, a => a.OnNavigatedFrom(parameters));
            Invoke<INavigatedAware>(TopPage(), a => a.OnNavigatedTo(parameters));
            Destroy(page);
        }

        private static NavigationParameters CreateParameters(string query, INavigationParameters parameters, NavigationMode mode)
        {
            var result = new NavigationParameters(query) { Mode = mode };
            foreach (var parameter in parameters ?? Enumerable.Empty<KeyValuePair<string, object>>())
            {
                result.Add(parameter.Key, parameter.Value);
            }
            return result;
        }

        private Page CreatePage(string name)
        {
            if (!(_container.Resolve(typeof(object), name) is Page page))
            {
                throw new InvalidOperationException($"No page is registered for navigation with the name '{name}'.");
            }
            if (page is NavigationPage navigationPage)
            {
                navigationPage.Popped += (sender, e) => OnPopped(e.Page);
            }
            if (ViewModelLocator.GetAutowireViewModel(page) == null)
            {
                ViewModelLocator.SetAutowireViewModel(page, true);
            }
            return page;
        }

        private static Page TopPage()
        {
            var page = Application.Current.MainPage == null ? null : AppNavigation.ModalStack.LastOrDefault() ?? Application.Current.MainPage;
            return page is NavigationPage navigationPage ? navigationPage.CurrentPage : page;
        }

        private static IEnumerable<object> Targets(Page page)
        {
            return page == null ? Enumerable.Empty<object>() : new[] { page, page.BindingContext }.Distinct();
        }

        /// <summary>
        /// Only IConfirmNavigationAsync is asked. Prism also checks the synchronous
        /// IConfirmNavigation on the page and its view model.
        /// </summary>
        private static async Task<bool> CanNavigateAsync(Page page, INavigationParameters parameters)
        {
            foreach (var target in Targets(page).OfType<IConfirmNavigationAsync>())
            {
                if (!await target.CanNavigateAsync(parameters))
                {
                    return false;
                }
            }
            return true;
        }

        private static async Task InitializeAsync(Page page, INavigationParameters parameters)
        {
            foreach (var target in Targets(page).OfType<IInitializeAsync>())
            {
                await target.InitializeAsync(parameters);
            }
        }

        private static void Invoke<T>(Page page, Action<T> action)
        {
            foreach (var target in Targets(page).OfType<T>())
            {
                action(target);
            }
        }

        private static void Destroy(Page page)
        {
            var children = page is NavigationPage navigationPage ? navigationPage.Navigation.NavigationStack.Reverse().ToList() : new List<Page>();
            children.ForEach(Destroy);
            // Only IDestructible is called. Prism's page destruction also clears the page's
            // behaviors and its binding context.
            Invoke<IDestructible>(page, d => d.Destroy());
        }
    }
}
