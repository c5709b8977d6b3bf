/*
 * Backs a popup that collects a unit id, either typed in or filled from a scanned barcode. A
 * BarcodeEvent subscription made in the constructor copies each scan into UnitId until the popup
 * is dismissed. CompleteCommand returns the id under "unitId" once it is non-empty, and
 * CancelCommand closes with empty parameters after the user confirms.
 */
using System;
using System.Windows.Input;
using Acr.UserDialogs;
using BarcodeScanning.Components;
using obbeRa.Resources;
using obbeRa.Services.Interfaces;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Navigation;
using Xamarin.Essentials;
using XCT.Popups.Prism;

namespace obbeRa.ViewModels.Popups
{
	public partial class TransientAssetIdPopupViewModel : BindableBase, IPopupAware
	{
		private readonly INavigationService navigationService;
		private readonly IUserDialogs userDialogs;
		private readonly IUserPrompts userPrompts;
		private readonly IInstrumentation instrumentation;
		private readonly IEventAggregator eventAggregator;
		/// <summary>
		/// Kept so the barcode handler can be removed on dismiss; while it is subscribed, every
		/// scan overwrites whatever the user typed.
		/// </summary>
		private SubscriptionToken barcodeToken;

		private string _unitId;

		public event Action<IPopupParameters> RequestDismiss;

		public TransientAssetIdPopupViewModel(INavigationService navigationService, IUserDialogs userDialogs, IUserPrompts userPrompts, IInstrumentation instrumentation, IEventAggregator eventAggregator)
		{
			this.navigationService = navigationService;
			this.userDialogs = userDialogs;
			this.userPrompts = userPrompts;
			this.instrumentation = instrumentation;
			this.eventAggregator = eventAggregator;

			barcodeToken = this.eventAggregator.GetEvent<BarcodeEvent>().Subscribe(arg =>
			{
				// UnitId raises a property change for the bound view, so the update is posted to
				// the main thread whichever thread publishes the event.
				MainThread.BeginInvokeOnMainThread(() =>
				{
					UnitId = arg.Barcode;
				});
			});

			// ObservesProperty re-evaluates the can-execute check whenever UnitId changes, so the
			// command stays disabled while the id is null or empty, including after a scan
			// delivers an empty barcode.
			CompleteCommand = new DelegateCommand(() =>
			{
				RequestDismiss?.Invoke(new PopupParameters
				{
					{
						"unitId",  UnitId
					}
				});
			}, () => !string.IsNullOrEmpty(UnitId))
			.ObservesProperty(() => UnitId);

			CancelCommand = new DelegateCommand(async () =>
			{
				if (await userPrompts.ConfirmAsync(AppResources.MobileFormsPage_CancelConfirmText, AppResources.Global_Confirm, AppResources.Global_Yes, AppResources.Global_No))
				{
					RequestDismiss?.Invoke(new PopupParameters());
				}
			});
		}

		public void OnPopupDismissed()
		{
			// Dismissal is the only place the subscription is released, so scans stop reaching
			// this view model once the popup closes.
			if (barcodeToken != null)
			{
				eventAggregator.GetEvent<BarcodeEvent>().Unsubscribe(barcodeToken);
			}
		}

		public void OnPopupOpened(IPopupParameters parameters)
		{
		}

		public ICommand CompleteCommand { get; private set; }
		public ICommand CancelCommand { get; private set; }
		public ICommand ScanAssetIdCommand { get; private set; }

		public string UnitId
		{
			get => _unitId;
			set => SetProperty(ref _unitId, value);
		}
	}
}
