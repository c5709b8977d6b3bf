// Stand-in for XCT.Popups.Prism's popup types: parameters, result, the view model's IPopupAware and the PrismPopup view.
using System;
using Prism.Common;
using Xamarin.CommunityToolkit.UI.Views;

namespace XCT.Popups.Prism
{
    public interface IPopupParameters : IParameters
    {
    }

    public class PopupParameters : ParametersBase, IPopupParameters
    {
    }

    public interface IPopupResult
    {
        Exception Exception { get; }

        IPopupParameters Parameters { get; }
    }

    public interface IPopupAware
    {
        event Action<IPopupParameters> RequestDismiss;

        void OnPopupOpened(IPopupParameters parameters);

        void OnPopupDismissed();
    }

    public class PrismPopup : Popup
    {
        internal Action<IPopupParameters> Dismiss { get; set; }

        protected override void LightDismiss() => Dismiss?.Invoke(new PopupParameters());
    }
}
