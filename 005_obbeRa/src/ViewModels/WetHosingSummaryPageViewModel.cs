/*
 * Shows the wet-hosing asset fills for one order detail, together with read-only fills from other
 * details of the same order whose item sub-groups are compatible, and keeps a running quantity
 * total. InitializeAsync must run first. It reads four required navigation parameters, queries the
 * compatibility matrix, items, order details and filling records, merges the results sorted by
 * pump-on time, and subscribes to quantity changes. Choosing a row through SelectAssetCommand asks
 * for confirmation, then navigates back with the matching asset and a filled flag.
 */
using obbeRa.Components;
using obbeRa.Models.DataModel;
using obbeRa.Resources;
using obbeRa.Services.Interfaces;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Prism.Commands;
using Unity;
using Unity.Resolution;

namespace obbeRa.ViewModels
{
    public class WetHosingSummaryPageViewModel : ViewModelBase
    {
        //Initial Data Members
        private Guid _thisDetailRefId;

        //Dependency Injection
        private readonly INavigationService navigationService;
        private readonly IDeviceService deviceService;
        private readonly IInstrumentation instrumentation;
        private readonly IDeliveryDb database;
        private readonly IPODHelpers podHelpers;

        //Data Bound Properties
        private FullyObservableCollection<WetHosingViewModel> _assetFillingRecords;
        private double _assetFillingTotal;

        //Constructor
        public WetHosingSummaryPageViewModel(INavigationService navigationService, IDeviceService deviceService, IUserPrompts userPrompts, IInstrumentation instrumentation, IDeliveryDb database, IPODHelpers podHelpers) : base()
        {
            this.navigationService = navigationService;
            this.deviceService = deviceService;
            this.userPrompts = userPrompts;
            this.instrumentation = instrumentation;
            this.database = database;
            this.podHelpers = podHelpers;

            // The command parameter is cast with as, so a null or non-WetHosingViewModel argument
            // does nothing. The refill only proceeds when the user answers Yes.
            SelectAssetCommand = new DelegateCommand<object>(async (obj) =>
            {
                var asset = obj as WetHosingViewModel;
                if (asset != null)
                {
                    if (await this.userPrompts.ConfirmAsync(AppResources.WethosingSummaryPage_RefillConfirmText, AppResources.WethosingSummaryPage_RefillConfirmTitle, AppResources.Global_Yes, AppResources.Global_No))
                    {
                        ReturnSelectedAsset(asset);
                    }
                }
            });

            // Gives bindings a non-null, empty collection until InitializeAsync replaces it.
            AssetFillingRecords = new FullyObservableCollection<WetHosingViewModel>();
        }

        //SetUp ViewModel
        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);

            // Checks run in this order, so the first missing parameter is the one named in the
            // thrown ArgumentException.
            if (!parameters.TryGetValue("assetFills", out FullyObservableCollection<WetHosingViewModel> assetFillings))
                throw new ArgumentException(string.Format(AppResources.Global_GenericParameterMissingFormat, "assetFills"));
            if (!parameters.TryGetValue("detailRefId", out Guid thisDetailRefId))
                throw new ArgumentException(string.Format(AppResources.Global_GenericParameterMissingFormat, "detailRefId"));
            _thisDetailRefId = thisDetailRefId;

            if (!parameters.TryGetValue("itemSubGroup", out string itemSubgroup))
                throw new ArgumentException(string.Format(AppResources.Global_GenericParameterMissingFormat, "itemSubGroup"));
            if (!parameters.TryGetValue("orderRefId", out Guid orderRefId))
                throw new ArgumentException(string.Format(AppResources.Global_GenericParameterMissingFormat, "orderRefId"));
            IEnumerable<WetHosingViewModel> compatibleFillings = GetCompatibleAssetFills(itemSubgroup, orderRefId, thisDetailRefId);


            // The passed-in fills come first, then the compatible ones. OrderBy is a stable sort,
            // so fills with equal PumpOnTime keep that relative order.
            List<WetHosingViewModel> allFillings = new List<WetHosingViewModel>(assetFillings);
            allFillings.AddRange(compatibleFillings);
            AssetFillingRecords = new FullyObservableCollection<WetHosingViewModel>(allFillings.OrderBy(f => f.PumpOnTime));
            
            // Seeds the total. For example, quantities 100 and 250.5 give 350.5. The handler below
            // recomputes the whole sum rather than applying a delta.
            AssetFillingTotal = _assetFillingRecords.Sum(arg => arg.Quantity);
            AssetFillingRecords.ItemPropertyChanged += (sender, e) =>
            {
                // Only Quantity edits change the total; other property changes on a row are
                // ignored.
                if (e.PropertyName == "Quantity")
                {
                    AssetFillingTotal = _assetFillingRecords.Sum(arg => arg.Quantity);
                }
            };
        }

        /// <summary>
        /// Builds read-only view models for fills on other details of the same order whose items
        /// fall in a sub-group compatible with itemSubGroup. Matrix rows are grouped by their
        /// trimmed, upper-cased CompatibleSubGroup, and each group maps to the upper-cased
        /// ItemSubGroup values of its rows.
        /// </summary>
        private IEnumerable<WetHosingViewModel> GetCompatibleAssetFills(string itemSubGroup, Guid orderRefId, Guid thisDetailRefId)
        {
            List<WetHosingViewModel> assetFillingRecords = new List<WetHosingViewModel>();
            //Build Compatible Item Groups
            IEnumerable<IGrouping<string, ProductCompatibilityMatrix>> compGroups = database.GetTable<ProductCompatibilityMatrix>().GroupBy(m => m.CompatibleSubGroup.ToUpper().Trim());

            //Setup Query to retain only groups we care about
            if (itemSubGroup != null)
                compGroups = compGroups.Where(group => group.Key == itemSubGroup.ToUpper());

            //Get Dictionary Object for comparable mapping      [GROUP(UPPER)] => { <GROUP_ITEM_1(UPPER)>, <GROUP_ITEM_2(UPPER)> }
            var dictionary = compGroups.ToDictionary(group => group.Key, group => group.Select(g => g.ItemSubGroup.ToUpper()).ToList());

            //Make sure this item group is added, but wasn't included in compatibility data from DB
            if (!dictionary.ContainsKey(itemSubGroup.ToUpper()))
                dictionary.Add(itemSubGroup.ToUpper(), new List<string> { itemSubGroup.ToUpper() });

            // After the step above, the key is always present, so this branch runs.
            if (dictionary.TryGetValue(itemSubGroup.ToUpper(), out List<string> compatibleSubGroups))
            {
                //Now pull all asset fills for any items in those compatible groups
                var compatibleItemRefIds = database.GetTable<Item>()
                        .Where(i => compatibleSubGroups.Contains(i.ItemSubGroupName, StringComparer.Create(CultureInfo.CurrentCulture, true)))
                        .Select(i => i.ItemRefId);
                // Restricts matches to details of the same order whose item is in a compatible
                // sub-group.
                var compatibleDetailRefIds = database.GetTable<OrderDetail>().Where(d => d.OrderRefId == orderRefId && compatibleItemRefIds.Contains(d.ItemRefId))
                    .Select(d => d.DetailRefId).ToList();

                // The current detail's fills arrive through the "assetFills" parameter, so it is
                // dropped here to keep them from appearing twice.
                compatibleDetailRefIds.Remove(thisDetailRefId);

                assetFillingRecords = database.GetTable<AssetFillingRecord>().Where(f => compatibleDetailRefIds.Contains(f.OrderDetailRefId)).ToList()
                    .ConvertAll(f =>
                    {
                        // Each record is passed to the view model's "assetFill" constructor
                        // parameter through the container. CanEdit is false, so these rows only
                        // display and do not count as editable fills.
                        var vm = App.IocContainer.Resolve<WetHosingViewModel>(new ParameterOverride("assetFill", f));
                        vm.CanEdit = false;
                        return vm;
                    });
            }

            return assetFillingRecords;
        }

        //Data Bound Properties
        public ICommand SelectAssetCommand { get; private set; }
        public FullyObservableCollection<WetHosingViewModel> AssetFillingRecords
        {
            get { return _assetFillingRecords; }
            set { SetProperty(ref _assetFillingRecords, value); }
        }
        /// <summary>
        /// Sum of Quantity over AssetFillingRecords, kept current by the ItemPropertyChanged
        /// handler.
        /// </summary>
        public double AssetFillingTotal
        {
            get { return _assetFillingTotal; }
            set { SetProperty(ref _assetFillingTotal, value); }
        }

        /// <summary>
        /// Navigation runs on the main thread. SingleOrDefault yields null when no asset has the
        /// row's AssetRefId and throws if several do.
        /// </summary>
        private void ReturnSelectedAsset(WetHosingViewModel vm)
        {
            deviceService.BeginInvokeOnMainThread(async () =>
            {
                //Return to the previous view
                var asset = database.GetTable<Asset>().SingleOrDefault(a => a.AssetRefId == vm.AssetRefId);
                // The "asset" and "filled" keys are what the previous page receives. The two flags
                // request non-modal, animated back navigation.
                var result = await navigationService.GoBackAsync(new NavigationParameters
                {
                    { "asset", asset },
                    { "filled", true }
                }, false, true);

                // A failed back navigation leaves the user on this page, with an alert and a
                // verbose log of the exception.
                if (!result.Success)
                {
                    await userPrompts.AlertAsync(AppResources.WethosingSummaryPage_RefillAssetErrorAlertText, AppResources.Global_NavigationErrorTitle);
                    instrumentation.Verbose($"Error selecting filled asset: {result.Exception}");
                }
            });
        }

        /// <summary>
        /// Releases nothing.
        /// </summary>
        public override void Dispose()
        {
        }

    }
}
