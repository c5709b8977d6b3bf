/*
 * Backs a product picker. On navigation it loads a starting list chosen by stop type, narrows it
 * by subgroup and by groups excluded through a stored preference, and shows it. Typing narrows the
 * shown list locally through FilterResults. The search button queries the API when at least three
 * characters are entered and replaces the full list with the results. _all holds the full current
 * set and Products the shown subset, so the paths that change the list end by recomputing Products
 * from _all. Picking an item asks for confirmation, then navigates back with the product and any
 * compartment received on the way in.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Acr.UserDialogs;
using obbeRa.Interfaces;
using obbeRa.Models.DTO;
using obbeRa.Models.Exceptions;
using obbeRa.Resources;
using obbeRa.Services.Interfaces;
using Prism.Commands;
using Prism.Common;
using Prism.Navigation;
using Xamarin.CommunityToolkit.Helpers;
using ParametersDictionary = System.Collections.Generic.IDictionary<string, object>;

namespace obbeRa.ViewModels
{
    public class ProductSearchPageViewModel: ViewModelBase
    {
        private Guid _customerRefId;
        private string stopType = "order";
        private string _subGroupFilter;
        private string _compartment;
        private string _filter;
        /// <summary>
        /// Full working set that the filter runs against; Products is either this same instance or
        /// a filtered copy of it.
        /// </summary>
        private ObservableCollection<ProductDTO> _all;
        private ObservableCollection<ProductDTO> _filtered;
        /// <summary>
        /// Starts empty, so a stop type other than Load or Order leaves the page with no products;
        /// PerformSearch also falls back to it when the API returns null.
        /// </summary>
        private IEnumerable<ProductDTO> initialProducts = new List<ProductDTO>();
        private readonly INavigationService navigationService;
        private readonly ISolneRenAPI solneRenApi;
        private readonly IUserDialogs userDialogs;
        private readonly IInstrumentation instrumentation;
        private readonly IAppSettings appSettings;
        private readonly IPODHelpers podHelpers;
        private readonly IDeliveryDb database;

        public DelegateCommand FilterCommand { get; private set; }
        public DelegateCommand SearchButtonPressedCommand { get; private set; }
        public DelegateCommand<object> ListItemSelectedCommand { get; private set; }

        public ProductSearchPageViewModel(INavigationService navigationService,
            ISolneRenAPI solneRenApi,
            IUserDialogs userDialogs,
            IUserPrompts userPrompts,
            IInstrumentation instrumentation,
            IAppSettings appSettings,
            IPODHelpers podHelpers,
            IDeliveryDb database)
        {
            this.appSettings = appSettings;
            this.podHelpers = podHelpers;
            this.database = database;
            this.instrumentation = instrumentation;
            this.userPrompts = userPrompts;
            this.userDialogs = userDialogs;
            this.solneRenApi = solneRenApi;
            this.navigationService = navigationService;
            _all = new ObservableCollection<ProductDTO>();
            this.SearchButtonPressedCommand = new DelegateCommand(async () => await PerformSearch());
            this.FilterCommand = new DelegateCommand(() =>
            {
                // With nothing loaded there is nothing to filter, so the command returns without
                // touching Products.
                if (!_all.Any()) return;
                this.FilterResults();
            });

            this.ListItemSelectedCommand = new DelegateCommand<object>(async (obj) =>
            {
                // Anything that is not a ProductDTO is ignored; the confirmation text shows the
                // product name and the current stopType.
                if (obj is ProductDTO product)
                {
                    var confirm = await userPrompts.ConfirmAsync(
                        String.Format(AppResources.ProductSearchPage_AddProductConfirmText, product.ResolvedProductName, stopType),
                        AppResources.Global_Confirm,
                        AppResources.Global_Yes,
                        AppResources.Global_No);

                    if (confirm)
                    {
                        await this.SelectProduct(product);
                    }
                }
            });
        }

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);
            // customerRefId is required for searching, so navigation without it fails with
            // NavigationParameterException before any products are loaded.
            if (!parameters.TryGetValue<Guid>("customerRefId", out var customerRefId))
            {
                throw new NavigationParameterException("customerRefId", AppResources.ProductSearchPage_MissingCustomerErrorMessage);
            }

            // When stopType is absent it is set to Order, which loads the products on the truck
            // below.
            if (!parameters.TryGetValue<string>("stopType", out this.stopType))
            {
                this.stopType = "Order";
            }

            if(parameters.TryGetValue<string>("subgroup", out var subgroup))
                _subGroupFilter = subgroup;

            if(parameters.TryGetValue<string>("compartment", out var compartment))
                _compartment = compartment;

            // Plain == is case-sensitive: "load" or any other value matches neither branch, and
            // initialProducts stays the empty list.
            if (stopType == "Load")
            {
                initialProducts = this.podHelpers.GetProductsOnOrders().ToList();
            }
            else if (stopType == "Order")
            {
                initialProducts = this.podHelpers.GetProductsOnTruck().ToList();
            }

            if (!string.IsNullOrEmpty(_subGroupFilter))
            {
                // Keeps only products whose subgroup matches ignoring case; the Where is lazy and
                // runs when the collection is built below.
                initialProducts = initialProducts.Where(p => p.ItemSubGroupName.Equals(_subGroupFilter, StringComparison.OrdinalIgnoreCase));
            }

            // A missing preference counts as an empty list, which skips the group exclusion
            // entirely.
            var noAddGroups = database.GetPreferenceValue<List<string>>(AppConstants.g_NO_ADD_ITEM_GROUP_LIST_PREFERENCE_KEY)
                              ?? new List<string>();

            if (noAddGroups.Any())
            {
                // Group names are compared case-insensitively under the invariant culture, so
                // excluding "abc" also removes items in group "ABC".
                initialProducts = initialProducts.Where(p =>
                    !noAddGroups.Contains(p.ItemGroupName, StringComparer.Create(CultureInfo.InvariantCulture, true)));
            }

            _all = new ObservableCollection<ProductDTO>(initialProducts);
            Products = _all;

            _customerRefId = customerRefId;
        }

        public string Filter
        {
            get => _filter;
            set => SetProperty(ref _filter, value);
        }

        public ObservableCollection<ProductDTO> Products
        {
            get => _filtered;
            set
            {
                // The count text is re-raised only when a different collection is assigned, so the
                // displayed count follows each new filter result.
                SetProperty(ref _filtered, value, () =>
                    RaisePropertyChanged(nameof(ResultsCountString)));
            }
        }

        /// <summary>
        /// Shows a count of 0 while Products is still null.
        /// </summary>
        public LocalizedString ResultsCountString =>
            new LocalizedString(() => string.Format(AppResources.ProductSearchPage_ProductCountString, Products?.Count ?? 0));

        public async Task SelectProduct(ProductDTO product)
        {
            INavigationParameters parameters = new NavigationParameters
            {
                { "newItem", product }
            };

            // compartment is added only when InitializeAsync received a non-empty one.
            if (!string.IsNullOrEmpty(_compartment))
            {
                parameters.Add("compartment", _compartment);
            }
            await navigationService.GoBackAsync(parameters);
        }

        public void FilterResults()
        {
            if (_all != null)
            {
                // Blank or whitespace-only text restores the full list instance.
                if (string.IsNullOrWhiteSpace(_filter))
                {
                    Products = _all;
                }
                else
                {
                    // Example: Filter " ab " becomes "ab" and keeps an item whose Description is
                    // "Abc" (case-insensitive prefix). An item whose CustomerItemNo is "AB" passes
                    // only if another field matches, because that field needs an exact,
                    // case-sensitive match. Null text fields count as empty and never match a
                    // non-empty filter.
                    var filter = _filter.Trim();

                    Products = new ObservableCollection<ProductDTO>(
                        _all.Where(c => (c.CustomerItemDescription ?? "").StartsWith(filter, StringComparison.OrdinalIgnoreCase)
                                        || c.CustomerItemNo == filter
                                        || (c.ItemId ?? "").StartsWith(filter, StringComparison.OrdinalIgnoreCase)
                                        || (c.Description ?? "").StartsWith(filter, StringComparison.OrdinalIgnoreCase)));
                }
            }
        }

        public async Task PerformSearch()
        {
            try
            {
                // A null filter or one shorter than three characters makes the button do nothing;
                // the local filter still applies through FilterCommand.
                if ((_filter ?? "").Length >= 3)
                {
                    // Cancelling the loading dialog clears the filter and shows _all again.
                    var progressDialog = userDialogs.Loading($"{AppResources.ProductSearchPage_SearchingLoadingText}...", () =>
                    {
                        Filter = "";
                        this.FilterResults();
                    }, AppResources.Global_Cancel, true);
                    using (progressDialog)
                    {
                        try
                        {
                            // Cleared first, so if the API call throws, _all stays empty and the
                            // list shows no products after the error alert.
                            _all = new ObservableCollection<ProductDTO>();
                            var products = await this.solneRenApi.SearchForProducts(_customerRefId, _filter.Trim());
                            if (products == null)
                            {
                                // A null result falls back to the initial products, which are
                                // already narrowed by subgroup and excluded groups.
                                products = new List<ProductDTO>(initialProducts);
                            }

                            if (!string.IsNullOrEmpty(_subGroupFilter))
                            {
                                // API results get the same subgroup restriction as the initial
                                // load; ToList materializes them before the collection is built.
                                products = products.Where(p => p.ItemSubGroupName.Equals(_subGroupFilter, StringComparison.OrdinalIgnoreCase)).ToList();
                            }

                            _all = new ObservableCollection<ProductDTO>(products);
                        }
                        catch (Exception e)
                        {
                            Console.WriteLine("Error searching for products: {0}", e);
                            // The error report combines the session context from BuildErrorContext
                            // with the search text and the customer id.
                            var context = this.BuildErrorContext();
                            context.Add("searchText", _filter.Trim());
                            context.Add("customerRefId", _customerRefId.ToString());
                            this.instrumentation.ReportError(e, "ProductSearchPageViewModel.PerformSearch", context);
                            await this.userPrompts.AlertAsync(AppResources.ProductSearchPage_SearchErrorAlertText);
                        }

                        // Runs after both success and a handled failure: clearing Filter makes
                        // FilterResults show the whole new _all rather than a subset of it.
                        this.Filter = "";
                        this.FilterResults();
                    }
                }
            }
            catch (NullReferenceException)
            {
                // A NullReferenceException anywhere in the search also ends with the filter
                // cleared and the full list shown.
                this.Filter = "";
                this.FilterResults();
            }
        }

        /// <summary>
        /// Identifies the session in error reports by company, user and trip taken from the app
        /// settings.
        /// </summary>
        protected override Dictionary<string, string> BuildErrorContext()
        {
            return new Dictionary<string, string>
                {
                    { "companyCode", appSettings.CompanyCode },
                    { "userName", appSettings.UserName },
                    { "tripCode", appSettings.TripCode }
                };
        }

        public override void Dispose()
        {
            
        }
    }
}
