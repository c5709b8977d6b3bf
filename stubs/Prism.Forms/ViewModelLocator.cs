// Stand-in for Prism.Forms' ViewModelLocator: the AutowireViewModel attached property, binding XPage to XPageViewModel resolved from the container.
using System;
using System.Collections.Generic;
using Prism.Navigation;
using Xamarin.Forms;

namespace Prism.Mvvm
{
    public static class ViewModelLocator
    {
        public static readonly BindableProperty AutowireViewModelProperty =
            BindableProperty.CreateAttached("AutowireViewModel", typeof(bool?), typeof(ViewModelLocator), null, propertyChanged: OnAutowireViewModelChanged);

        internal static readonly Dictionary<Type, Type> ViewModelTypes = new Dictionary<Type, Type>();

        public static bool? GetAutowireViewModel(BindableObject bindable) => (bool?)bindable.GetValue(AutowireViewModelProperty);

        public static void SetAutowireViewModel(BindableObject bindable, bool? value) => bindable.SetValue(AutowireViewModelProperty, value);

        private static void OnAutowireViewModelChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if ((bool?)newValue != true)
            {
                return;
            }
            var viewType = bindable.GetType();
            if (!ViewModelTypes.TryGetValue(viewType, out var viewModelType))
            {
                var name = viewType.FullName.Replace(".Views.", ".ViewModels.");
                viewModelType = viewType.Assembly.GetType(name + (name.EndsWith("View") ? "Model" : "ViewModel"));
            }
            if (viewModelType == null)
            {
                return;
            }
            var container = PrismApplicationBase.CurrentContainer;
            bindable.BindingContext = bindable is Page page
                ? container.Resolve(viewModelType, null, (typeof(INavigationService), new PageNavigationService(container) { Page = page }))
                : container.Resolve(viewModelType);
        }
    }
}
