// Stand-in for Prism.Forms' RegisterForNavigation and ContainerProvider<T>: pages registered by name, and a XAML value resolved from the container.
using System;
using Prism.Mvvm;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Prism.Ioc
{
    public static class ContainerRegistryExtensions
    {
        public static void RegisterForNavigation<TView>(this IContainerRegistry containerRegistry, string name = null) where TView : Page
        {
            containerRegistry.Register(typeof(object), typeof(TView), name ?? typeof(TView).Name);
        }

        public static void RegisterForNavigation<TView, TViewModel>(this IContainerRegistry containerRegistry, string name = null) where TView : Page
        {
            ViewModelLocator.ViewModelTypes[typeof(TView)] = typeof(TViewModel);
            containerRegistry.RegisterForNavigation<TView>(name);
        }
    }

    public class ContainerProvider<T> : IMarkupExtension
    {
        /// <summary>
        /// Has no Name property, unlike Prism's ContainerProvider&lt;T&gt;, so only the unnamed
        /// registration of T is resolved.
        /// </summary>
        public object ProvideValue(IServiceProvider serviceProvider) => PrismApplicationBase.CurrentContainer.Resolve(typeof(T));
    }
}
