// Stand-in for Prism.Unity.Forms' PrismApplication and its Unity container extension.
using System;
using System.Linq;
using Prism.Ioc;
using Unity;
using Unity.Injection;
using Unity.Resolution;
using Xamarin.Forms;

namespace Prism.Unity
{
    public abstract class PrismApplication : PrismApplicationBase
    {
        protected PrismApplication(IPlatformInitializer platformInitializer = null)
            : base(platformInitializer)
        {
        }

        protected override IContainerExtension CreateContainerExtension() => new UnityContainerExtension();
    }

    public class UnityContainerExtension : IContainerExtension
    {
        public IUnityContainer Instance { get; } = new UnityContainer();

        public IContainerRegistry Register(Type from, Type to, string name = null)
        {
            // Types deriving from NavigationPage are built with their parameterless constructor
            // here, a case that Prism's Unity extension does not single out.
            if (typeof(NavigationPage).IsAssignableFrom(to))
            {
                Instance.RegisterType(from, to, name, new InjectionConstructor());
            }
            else
            {
                Instance.RegisterType(from, to, name);
            }
            return this;
        }

        public IContainerRegistry RegisterSingleton(Type from, Type to)
        {
            Instance.RegisterSingleton(from, to);
            return this;
        }

        public IContainerRegistry RegisterInstance(Type type, object instance)
        {
            Instance.RegisterInstance(type, instance);
            return this;
        }

        public object Resolve(Type type, string name = null, params (Type Type, object Instance)[] overrides)
        {
            return Instance.Resolve(type, name, overrides.Select(o => (ResolverOverride)new DependencyOverride(o.Type, o.Instance)).ToArray());
        }
    }

    public static class PrismIocExtensions
    {
        public static IUnityContainer GetContainer(this IContainerProvider containerProvider) => ((UnityContainerExtension)containerProvider).Instance;

        public static IUnityContainer GetContainer(this IContainerRegistry containerRegistry) => ((UnityContainerExtension)containerRegistry).Instance;
    }
}

namespace Prism.Unity.Forms
{
    internal static class Placeholder
    {
    }
}
