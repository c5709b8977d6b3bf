// Stand-in for Prism.Forms' PrismApplicationBase and IPlatformInitializer: builds the container, registers Prism's services and the app's types, then starts the app.
using Prism.Events;
using Prism.Ioc;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;

namespace Prism
{
    public interface IPlatformInitializer
    {
        void RegisterTypes(IContainerRegistry containerRegistry);
    }

    public abstract class PrismApplicationBase : Application
    {
        internal static IContainerExtension CurrentContainer { get; private set; }

        protected PrismApplicationBase(IPlatformInitializer platformInitializer)
        {
            var container = CreateContainerExtension();
            CurrentContainer = container;
            Container = container;
            container.RegisterInstance(typeof(IContainerProvider), container);
            container.RegisterInstance(typeof(IContainerExtension), container);
            // Only these Prism services are registered. Prism's base class also registers dialog,
            // page-dialog and module services, among others.
            container.RegisterSingleton(typeof(IEventAggregator), typeof(EventAggregator));
            container.Register(typeof(IDeviceService), typeof(DeviceService));
            container.Register(typeof(INavigationService), typeof(PageNavigationService));
            platformInitializer?.RegisterTypes(container);
            RegisterTypes(container);
            NavigationService = new PageNavigationService(container);
            OnInitialized();
        }

        public IContainerProvider Container { get; }

        protected INavigationService NavigationService { get; }

        protected abstract IContainerExtension CreateContainerExtension();

        protected abstract void RegisterTypes(IContainerRegistry containerRegistry);

        protected abstract void OnInitialized();
    }
}
