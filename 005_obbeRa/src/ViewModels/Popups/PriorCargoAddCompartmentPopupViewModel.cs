/*
 * Backs a popup where the user enters a new compartment's name and capacity. CompleteCommand
 * validates both values and, when they pass, closes the popup with a NewCompartment under the
 * "compartment" key. CancelCommand asks for confirmation and closes with empty parameters, so the
 * opener can tell a cancel from a save by the missing key. Opening and dismissal are only logged.
 */
using System;
using System.Windows.Input;
using Acr.UserDialogs;
using obbeRa.Models;
using obbeRa.Resources;
using obbeRa.Services.Interfaces;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using XCT.Popups.Prism;

namespace obbeRa.ViewModels.Popups
{
	public partial class PriorCargoAddCompartmentPopupViewModel : BindableBase, IPopupAware
	{
		private readonly INavigationService navigationService;
		private readonly IUserDialogs userDialogs;
		private readonly IUserPrompts userPrompts;
		private readonly IInstrumentation instrumentation;

		private string _compartmentName;
		private double? _capacity;

		public PriorCargoAddCompartmentPopupViewModel(INavigationService navigationService, IUserDialogs userDialogs, IUserPrompts userPrompts, IInstrumentation instrumentation)
		{
			this.navigationService = navigationService;
			this.userDialogs = userDialogs;
			this.userPrompts = userPrompts;
			this.instrumentation = instrumentation;

			CompleteCommand = new DelegateCommand(async () =>
			{
				// A blank name, a missing capacity or a capacity of exactly zero shows a
				// missing-data alert and keeps the popup open; other values, negative ones
				// included, pass.
				if (string.IsNullOrWhiteSpace(CompartmentName) || (Capacity is null || Capacity == 0))
				{
					await this.userPrompts.AlertAsync(AppResources.PriorCargoPage_AddCompartmentPopup_SaveCompartmentErrorAlertText, AppResources.Global_MissingData, AppResources.Global_Ok);
					return;
				}

				// The name is trimmed and the capacity is converted to an int, which rounds to the
				// nearest whole number, so 1234.6 is saved as 1235.
				RequestDismiss?.Invoke(new PopupParameters
				{
					{
						"compartment",  new NewCompartment { 
							CompartmentName = _compartmentName?.Trim(), 
							Capacity = Convert.ToInt32(_capacity) 
						}
					}
				});
			});

			CancelCommand = new DelegateCommand(async () =>
			{
				// Answering no leaves the popup open with its entered values.
				if (await userPrompts.ConfirmAsync(AppResources.MobileFormsPage_CancelConfirmText, AppResources.Global_Confirm, AppResources.Global_Yes, AppResources.Global_No))
				{
					RequestDismiss?.Invoke(new PopupParameters());
				}

				// This log line runs whether or not the user confirmed the cancel.
				this.instrumentation.Verbose("add compartment canceled. closing", "ADD_COMPARTMENT");
			});
		}

		public event Action<IPopupParameters> RequestDismiss;

		public void OnPopupDismissed()
		{
			instrumentation.Verbose("closing popup", "ADD_COMPARTMENT");
		}

		public void OnPopupOpened(IPopupParameters parameters)
		{
			instrumentation.Verbose("opening popup", "ADD_COMPARTMENT");
		}

		public ICommand CompleteCommand { get; private set; }
		public ICommand CancelCommand { get; private set; }

		public string CompartmentName
		{
			get => _compartmentName;
			set => SetProperty(ref _compartmentName, value);
		}

		public double? Capacity
		{
			get => _capacity;
			set => SetProperty(ref _capacity, value);
		}
	}
}
