/*
 * Builds the read-only list of completed mobile forms shown on this page from the navigation
 * parameters it arrives with. OnNavigatedTo picks a scope from an optional "objectType" hook and
 * "objectRefId" id. It asks mobileForms for the forms on that object and, for some hooks, reads
 * database tables to collect forms attached to related child records. The result is sorted into
 * Forms, which the view binds to, and ViewFormCommand passes a chosen form back to mobileForms for
 * display.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Acr.UserDialogs;
using solneRen.MobileForms.Models;
using MobileForm = solneRen.MobileForms.Models.MobileForm;
using obbeRa.Models.DataModel;
using obbeRa.Models.ViewModels;
using obbeRa.Services.Interfaces;
using Prism.Commands;
using Prism.Navigation;

namespace obbeRa.ViewModels.Misc
{
	public class CompletedFormsPageViewModel : ViewModelBase
	{
		private readonly INavigationService navigationService;
		private readonly IMobileFormsHelpers mobileForms;
		private readonly IUserDialogs userDialogs;
		private readonly IDeliveryDb database;
		private ObservableCollection<CompletedFormViewModel> _forms;

		public CompletedFormsPageViewModel(INavigationService navigationService, IMobileFormsHelpers mobileForms, IUserPrompts userPrompts, IUserDialogs userDialogs, IDeliveryDb database)
		{
			this.navigationService = navigationService;
			this.mobileForms = mobileForms;
			this.userPrompts = userPrompts;
			this.userDialogs = userDialogs;
			this.database = database;

			ViewFormCommand = new DelegateCommand<MobileForm>(async arg =>
			{
				await this.mobileForms.ShowCompletedMobileForm(arg);
			});
		}

		public override void OnNavigatedTo(INavigationParameters parameters)
		{
			base.OnNavigatedTo(parameters);

			var attempts = new List<CompletedFormViewModel>();

			// With no hook, both filters are null, so every completed form is requested; a hook
			// without an id requests all forms of that hook type.
			if (!parameters.TryGetValue<MobileFormHook>("objectType", out var type))
			{
				attempts = mobileForms.GetCompletedForms(null, null);
			}
			else
			{
				if (!parameters.TryGetValue<Guid>("objectRefId", out var refId))
				{
					attempts = mobileForms.GetCompletedForms(type, null);
				}
				else
				{
					// With both values present, the hook decides which related records are
					// followed as well.
					switch (type)
					{
						case MobileFormHook.Load:

							attempts = mobileForms.GetCompletedForms(MobileFormHook.Load, refId);
							// A load also shows the forms of its orders: each LoadDetail row of
							// this load gives a DetailRefId that is queried as an Order, so a load
							// with two detail rows makes three lookups.
							var detIds = database.GetTable<LoadDetail>(ld => ld.LoadRefId == refId).Select(ld => ld.DetailRefId).ToList();
							detIds.ForEach(d =>
							{
								attempts.AddRange(mobileForms.GetCompletedForms(MobileFormHook.Order, d));
							});
							break;
						case MobileFormHook.Order:

							attempts = mobileForms.GetCompletedForms(MobileFormHook.Order, refId);
							break;
						case MobileFormHook.OrderDetail:

							attempts = mobileForms.GetCompletedForms(MobileFormHook.OrderDetail, refId);
							// Each OrderDetail row under this id contributes its unit-filling
							// forms.
							var odetIds = database.GetTable<OrderDetail>(ld => ld.OrderRefId == refId).Select(ld => ld.DetailRefId).ToList();
							odetIds.ForEach(d =>
							{
								attempts.AddRange(mobileForms.GetCompletedForms(MobileFormHook.UnitFilling, d));
							});
							// Assets are found through the filling records of those detail ids,
							// and Distinct keeps an asset filled more than once from having its
							// forms added again.
							var assetIds = database.GetTable<AssetFillingRecord>().Where(r => odetIds.Contains(r.OrderDetailRefId)).Select(f => f.AssetRefId).Distinct().ToList();
							assetIds.ForEach(f =>
							{
								attempts.AddRange(mobileForms.GetCompletedForms(MobileFormHook.Asset, f));
							});
							break;
						case MobileFormHook.UnitFilling:

							attempts = mobileForms.GetCompletedForms(MobileFormHook.UnitFilling, refId);
							// Here refId is matched against OrderDetailRefId, so the asset forms
							// come from assets recorded as filled under this unit-filling id.
							var refIds = database.GetTable<AssetFillingRecord>().Where(r => r.OrderDetailRefId == refId).Select(f => f.AssetRefId).Distinct().ToList();

							refIds.ForEach(f =>
							{
								attempts.AddRange(mobileForms.GetCompletedForms(MobileFormHook.Asset, f));
							});
							break;
						case MobileFormHook.Asset:

							attempts = mobileForms.GetCompletedForms(MobileFormHook.Asset, refId);
							break;
						// An unrecognised hook leaves the list empty.
						default:
							break;
					}
				}
			}

			// Every form is marked read-only before it reaches the page.
			attempts.ForEach(f =>
			{
				f.CompletedForm.IsReadonly = true;
			});

			// Sorted oldest first by CompletedOn. A new collection is assigned through
			// SetProperty, so the bound list is replaced and notified on each navigation.
			Forms = new ObservableCollection<CompletedFormViewModel>(attempts.OrderBy(f => f.CompletedOn));
		}

		public ICommand ViewFormCommand { get; private set; }

		public ObservableCollection<CompletedFormViewModel> Forms
		{
			get => _forms;
			set => SetProperty(ref _forms, value);
		}

		public override void Dispose()
		{
		}
	}
}
