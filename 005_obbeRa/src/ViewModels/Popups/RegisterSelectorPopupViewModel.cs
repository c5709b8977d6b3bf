/*
 * Backs a popup that lets the user pick one RegisterInfo from a list passed in when it opens.
 * Picking closes the popup with the choice under the "register" key. Cancelling closes it with
 * empty parameters, so the opener sees no register.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using MeterService.Models;
using Prism.Commands;
using Prism.Mvvm;
using XCT.Popups.Prism;

namespace obbeRa.ViewModels.Popups
{
	public class RegisterSelectorPopupViewModel : BindableBase, IPopupAware
	{
		private RegisterInfo _selectedRegister;
		private ObservableCollection<RegisterInfo> _registerList;

		public RegisterSelectorPopupViewModel()
		{
			CancelCommand = new DelegateCommand(() =>
			{
				RequestDismiss?.Invoke(new PopupParameters());
			});

			RegisterSelectedCommand = new DelegateCommand(() =>
			{
				// Without a selection the command does nothing and the popup stays open.
				if (SelectedRegister != null)
				{
					RequestDismiss?.Invoke(new PopupParameters
					{
						{
							"register", SelectedRegister
						}
					});
				}
			});
		}

		public event Action<IPopupParameters> RequestDismiss;

		public void OnPopupDismissed()
		{
		}

		public void OnPopupOpened(IPopupParameters parameters)
		{
			// A missing "registers" entry gives an empty list, so RegisterList is never null once
			// the popup has opened.
			if (!parameters.TryGetValue<List<RegisterInfo>>("registers", out var regs))
			{
				regs = new List<RegisterInfo>();
			}

			RegisterList = new ObservableCollection<RegisterInfo>(regs);
		}

		public ICommand CancelCommand { get; private set; }
		public ICommand RegisterSelectedCommand { get; private set; }

		public RegisterInfo SelectedRegister
		{
			get => _selectedRegister;
			set => SetProperty(ref _selectedRegister, value);
		}

		public ObservableCollection<RegisterInfo> RegisterList
		{
			get => _registerList;
			set => SetProperty(ref _registerList, value);
		}
	}
}
