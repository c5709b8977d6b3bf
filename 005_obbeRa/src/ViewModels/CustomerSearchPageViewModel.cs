/*
 * Backs a customer search screen that starts with the customers already on orders and returns the
 * one the user picks to the previous page. The user can narrow that list locally by text, or run a
 * remote search by text, current position or both. _all holds the full result set and Customers
 * holds what is shown, either _all itself or a filtered copy. Each remote search rebuilds _all and
 * then clears the filter so the new results all show. Both list taps and map pin events ask for a
 * yes/no confirmation before SelectCustomer navigates back, and Dispose drops the pin
 * subscription.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using obbeRa.Events;
using obbeRa.Models.DTO;
using obbeRa.Models.ViewModels;
using obbeRa.Services.Interfaces;
using MvvmHelpers;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Unity;
using Unity.Resolution;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Essentials;

namespace obbeRa.ViewModels
{
	public class CustomerSearchPageViewModel : ViewModelBase
	{
		readonly INavigationService navigationService;
		readonly IEventAggregator eventAggregator;
		readonly IUserDialogs userDialogs;
		readonly ISolneRenAPI solneRenAPI;
		readonly IGpsManager gpsManager;
		readonly IAppSettings appSettings;
		readonly IInstrumentation instrumentation;
		readonly IPODHelpers podHelpers;

		/// <summary>
		/// Full, unfiltered results; InitializeAsync and PerformSearch replace this collection
		/// rather than clearing it.
		/// </summary>
		ObservableCollection<CustomerSearchResultViewModel> _all;

		Prism.Events.SubscriptionToken pinClickedToken;

		/// <summary>
		/// Kept so a search whose API call returns null can fall back to these customers.
		/// </summary>
		IEnumerable<CustomerDTO> initialCustomers = new List<CustomerDTO>();

		public CustomerSearchPageViewModel(INavigationService navigationService, IEventAggregator eventAggregator, IUserPrompts userPrompts, IUserDialogs userDialogs, ISolneRenAPI solneRenAPI, IGpsManager gpsManager, IAppSettings appSettings, IInstrumentation instrumentation, IPODHelpers podHelpers)
		{
			this.instrumentation = instrumentation;
			this.podHelpers = podHelpers;
			this.appSettings = appSettings;
			this.gpsManager = gpsManager;
			this.solneRenAPI = solneRenAPI;
			this.userDialogs = userDialogs;
			this.userPrompts = userPrompts;
			this.eventAggregator = eventAggregator;
			this.navigationService = navigationService;

			_all = new ObservableCollection<CustomerSearchResultViewModel>();

			ShowOnMapCommand = new DelegateCommand(() =>
			{
				ShowOnMap = !ShowOnMap;
			});

			// Flips nearby mode before searching, so each press alternates between position-based
			// and text-only searches.
			GeoSearchCommand = new DelegateCommand(async () =>
			{
				SearchNearby = !SearchNearby;
				await PerformSearch();
			});

			SearchButtonPressedCommand = new DelegateCommand(async () =>
			{
				await PerformSearch();
			});

			FilterCommand = new DelegateCommand(() =>
			{
				// With nothing loaded there is nothing to narrow, so filtering is skipped.
				if (!_all.Any()) { return; }

				FilterResults();
			});

			ListItemSelectedCommand = new DelegateCommand<object>(async (obj) =>
			{
				if (obj is CustomerSearchResultViewModel item)
				{
					var confirm = await userPrompts.ConfirmAsync(string.Format(Resources.AppResources.CustomerSearchPage_AddNewOrderConfirmText, item.Name), Resources.AppResources.Global_Confirm, Resources.AppResources.Global_Yes, Resources.AppResources.Global_No);
					if (confirm)
					{
						await SelectCustomer(item);
					}
				}
			});

			// The token is kept so Dispose can unsubscribe; a tapped pin goes through the same
			// confirm-then-select path as a list item.
			pinClickedToken = this.eventAggregator.GetEvent<MapPinClickedEvent>()
				.Subscribe(async (t) =>
				{

					var result = t as CustomerSearchResultViewModel;
					var confirm = await userPrompts.ConfirmAsync(string.Format(Resources.AppResources.CustomerSearchPage_AddNewOrderConfirmText, result.Name), Resources.AppResources.Global_Confirm, Resources.AppResources.Global_Yes, Resources.AppResources.Global_No);
					if (confirm)
					{
						await SelectCustomer(result);
					}
				});
		}

		public override async Task InitializeAsync(INavigationParameters parameters)
		{
			await base.InitializeAsync(parameters);

			initialCustomers = podHelpers.GetCustomersOnOrders();

			// Each DTO is wrapped by resolving a view model from the container, with the DTO
			// passed as its "customer" constructor argument.
			var vms = initialCustomers.ToList().ConvertAll(c => App.IocContainer.Resolve<CustomerSearchResultViewModel>(new ParameterOverride("customer", c)));
			_all = new ObservableCollection<CustomerSearchResultViewModel>(vms);
			// Shown list starts as the same collection as _all, so nothing is filtered yet.
			this.Customers = _all;

		}

		public DelegateCommand FilterCommand { get; private set; }
		public DelegateCommand GeoSearchCommand { get; private set; }
		public DelegateCommand ShowOnMapCommand { get; private set; }
		public DelegateCommand SearchButtonPressedCommand { get; private set; }
		public DelegateCommand<object> ListItemSelectedCommand { get; private set; }

		string _filter;
		public string Filter { get { return _filter; } set { SetProperty(ref _filter, value); } }

		bool _searchNearby;
		public bool SearchNearby { get { return _searchNearby; } set { SetProperty(ref _searchNearby, value); } }

		bool _showOnMap;
		public bool ShowOnMap { get { return _showOnMap; } set { SetProperty(ref _showOnMap, value); } }

		ObservableCollection<CustomerSearchResultViewModel> _filtered;
		public ObservableCollection<CustomerSearchResultViewModel> Customers
		{
			get { return _filtered; }
			// The count label is raised only when this reference changes, which is why searches
			// reassign Customers through FilterResults.
			set { SetProperty(ref _filtered, value, () => RaisePropertyChanged(nameof(ResultCountString))); }
		}

		/// <summary>
		/// A null list counts as 0.
		/// </summary>
		public LocalizedString ResultCountString => new LocalizedString(() => string.Format(Resources.AppResources.CustomerSearchPage_CustomerCountString, Customers?.Count ?? 0));

		public async Task SelectCustomer(CustomerSearchResultViewModel customer)
		{
			var param = new NavigationParameters();

			// The chosen view model goes back to the previous page under the "customer" key.
			param.Add("customer", customer);

			await navigationService.GoBackAsync(param);
		}

		public void FilterResults()
		{
			if (_all != null)
			{
				if (string.IsNullOrWhiteSpace(_filter))
				{
					Customers = _all;
				}
				else
				{
					var filter = _filter.Trim();

					// A filter of " spr " is trimmed to "spr" and matches a name, city or state
					// starting with it in any case. The account number must equal the filter
					// exactly. A null field is treated as empty and never matches.
					Customers = new ObservableCollection<CustomerSearchResultViewModel>(_all.Where(c => (c.Name ?? "").StartsWith(filter, StringComparison.OrdinalIgnoreCase) || c.AccountNumber == filter || (c.City ?? "").StartsWith(filter, StringComparison.OrdinalIgnoreCase) || (c.State ?? "").StartsWith(filter, StringComparison.OrdinalIgnoreCase)));
				}
			}
		}

		public async Task PerformSearch()
		{
			try {
			// Text searches need at least 3 characters unless nearby mode is on. With "ab" and
			// nearby off nothing happens and the current results stay.
			if ((_filter ?? "").Length < 3 && SearchNearby == false)
			{
			}
			else
			{
				// Replaced before loading, so after a failure _all holds only what was added
				// before the error.
				_all = new ObservableCollection<CustomerSearchResultViewModel>();

				// Cancelling the loading dialog clears the filter and shows whatever _all holds at
				// that moment.
				using (var dialog = userDialogs.Loading(Resources.AppResources.CustomerSearchPage_SearchingLoadingText + "...", () => { Filter = ""; FilterResults(); }, Resources.AppResources.Global_Cancel, true))
				{
					try
					{
						// Without nearby mode the API still receives this 0,0 position.
						Plugin.Geolocator.Abstractions.Position pos = new Plugin.Geolocator.Abstractions.Position() { Latitude = 0, Longitude = 0 };

						if (SearchNearby)
						{
							pos = await gpsManager.GetLocationAsync(10000);
						}

						var customers = await solneRenAPI.SearchForCustomers((_filter ?? "").Trim(), pos);

						if (customers == null)
						{
							// A copy is used so initialCustomers itself is not changed.
							customers = new List<CustomerDTO>(initialCustomers);
						}

						foreach (var c in customers)
						{
							var vm = App.IocContainer.Resolve<CustomerSearchResultViewModel>(new ParameterOverride("customer", c));
							_all.Add(vm);
						}
					}
					catch (Exception ex)
					{
						Console.WriteLine("Error searching for customers: {0}", ex);

						// The error report carries company, user and trip codes plus the trimmed
						// search text. The alert is then shown and the method falls through to
						// reset the list.
						var context = BuildErrorContext();
						context.Add("searchText", (_filter ?? "").Trim());
						instrumentation.ReportError(ex, nameof(CustomerSearchPageViewModel) + "." + nameof(PerformSearch), context);

						await userPrompts.AlertAsync(Resources.AppResources.CustomerSearchPage_SearchErrorAlertText);
					}

					// Clearing the filter reassigns Customers to the new _all, which refreshes
					// both the list and its count.
					Filter = "";
					FilterResults();
				}
			}
		}
		catch (System.NullReferenceException)
			{
				// A null reference anywhere in the search is swallowed and the list reset instead
				// of the exception propagating.
				Filter = "";
				FilterResults(); //just in case they cancel this
			}
		}

		protected override Dictionary<string, string> BuildErrorContext()
		{
			return new Dictionary<string, string>
			{
				{"companyCode", appSettings.CompanyCode },
				{"userName", appSettings.UserName },
				{"tripCode", appSettings.TripCode }
			};
		}

		public override void Dispose()
		{
			// Stops pin events from reaching this view model after it is disposed.
			this.eventAggregator.GetEvent<MapPinClickedEvent>().Unsubscribe(pinClickedToken);
		}
	}
}
