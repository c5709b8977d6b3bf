/*
 * Moves a quantity of one item out of the inventory location tied to the trip's active asset,
 * either to a chosen terminal location or as another inventory work type. InitializeAsync reads
 * the navigation parameters, caches every inventory location, loads the terminals sorted by name,
 * and picks the source location. Picking a terminal runs UpdateInventoryLocations, which filters
 * that cache into DestinationLocations. The offload command checks the inputs, then resolves an
 * IInventoryManager registered under the work type name and has it build the transaction.
 * InitializeAsync must run before either command, since both read the cached locations and the
 * source location.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Prism.Commands;
using Prism.Navigation;

using Unity;

using Newtonsoft.Json;
using Prism;
using Prism.AppModel;
using Acr.UserDialogs;
using obbeRa.Services.Interfaces;

using obbeRa.Extensions;
using static obbeRa.Models.DataModel.Log;
using obbeRa.Resources;
using obbeRa.Interfaces;
using obbeRa.Models.DataModel;
using static obbeRa.Models.DataModel.Inventory;
using obbeRa.Models;
using obbeRa.Models.Exceptions;

namespace obbeRa.ViewModels
{
	/// <summary>
	/// Manual offload page view model.
	/// </summary>
	public class ManualOffloadPageViewModel : BaseInventoryManagementViewModel
	{
		private Terminal _destinationTerminal;
		private ObservableCollection<Terminal> _terminals;
		private string _referenceNumber;
		private float _quantityOnHand;
		/// <summary>
		/// Every inventory location, loaded once in InitializeAsync, so terminal changes filter it
		/// in memory without querying the database again; it is null until initialization.
		/// </summary>
		private List<InventoryLocation> _allInventoryLocations;
		private readonly IPrintingHelpers printHelper;
		private readonly IDeliveryDb database;
		private readonly INavigationService navigationService;

		public DelegateCommand ManualOffloadCommand { get; private set; }
		public DelegateCommand SelectTerminalCommand { get; private set; }

		/// <summary>
		/// The destination terminal.
		/// </summary>
		public Terminal DestinationTerminal 
		{ 
			get => _destinationTerminal; 
			set => SetProperty(ref _destinationTerminal, value);
		}
		/// <summary>
		/// The terminals.
		/// </summary>
		public ObservableCollection<Terminal> Terminals
		{
			get => _terminals;
			set => SetProperty(ref _terminals, value);
		}
		/// <summary>
		/// The reference number.
		/// </summary>
		public string ReferenceNumber
		{
			get => _referenceNumber;
			set => SetProperty(ref _referenceNumber, value);
		}
		/// <summary>
		/// The quantity on hand.
		/// </summary>
		public float QuantityOnHand
		{
			get => _quantityOnHand;
			set => SetProperty(ref _quantityOnHand, value);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="T:obbeRa.ViewModels.ManualOffloadPageViewModel"/> class.
		/// </summary>
		/// <param name="navigationService">Navigation service.</param>
		/// <param name="podHelpers">Pod helpers.</param>
		/// <param name="userDialogs">User dialogs.</param>
		/// <param name="userPrompts">User prompts.</param>
		/// <param name="database">Database.</param>
		/// <param name="printingHelpers">Printing helpers.</param>
		public ManualOffloadPageViewModel(INavigationService navigationService,
										  IPODHelpers podHelpers,
										  IUserDialogs userDialogs,
										  IUserPrompts userPrompts,
										  IDeliveryDb database,
										  IPrintingHelpers printingHelpers)
			:base(podHelpers, userDialogs)
		{
			printHelper = printingHelpers;
			this.database = database;
			this.userPrompts = userPrompts;
			this.navigationService = navigationService;

			// The command starts HandleManualOffload and does not wait for it, so the command
			// returns before the alerts or the transaction finish.
			ManualOffloadCommand = new DelegateCommand(async () => await HandleManualOffload());
			// Passes whatever DestinationTerminal holds when the command runs, so the bound
			// terminal selection must already be set.
			SelectTerminalCommand = new DelegateCommand(() => UpdateInventoryLocations(DestinationTerminal));
		}

		/// <summary>
		/// Handles the manual offload.
		/// </summary>
		/// <returns>The manual offload.</returns>
		async Task HandleManualOffload()
		{
			// The terminal and destination checks apply only when the work type equals the offload
			// operation name; other work types go on with a null destination, which reaches
			// BuildTransaction as a null ref id.
			if (InventoryWorkType == INV_OP_OFFLOAD.OperationName 
			    && 
			    (DestinationTerminal == null || DestinationInvLocation == null))
			{
				await userPrompts.AlertAsync(AppResources.ManualOffloadPage_MissingTerminalInfoAlertText,
					                         AppResources.ManualOffloadPage_MissingTerminalInfoAlertTitle,
					                         AppResources.Global_Ok);
				return;
			}

			// Only a missing quantity is rejected here; an entered zero passes and goes on to
			// BuildTransaction.
			if(!ChangedQty.HasValue)
			{
				await userPrompts.AlertAsync(string.Format(AppResources.ManualOffloadPage_EnterOffloadQuantityAlertTextFormat, ProductCode),
					                         AppResources.ManualOffloadPage_EnterOffloadQuantityAlertTitle);
				return;
			}

			// The manager is looked up by named registration using the work type string, and this
			// call is outside the try, so a lookup failure is not logged or shown by this method.
			var managerObj = App.IocContainer.Resolve<IInventoryManager>(InventoryWorkType);
			try
			{
				// If no source location matched the trip's asset, SourceInvLocation is null and
				// the exception raised here is caught below; the quantity comes from the nullable
				// backing field converted to double.
				managerObj.BuildTransaction(	
					ItemRefId,
					SourceInvLocation.InventoryLocationRefId,
					DestinationInvLocation?.InventoryLocationRefId,
					Convert.ToDouble(_changedQty.Value),
					_referenceNumber, null, null, null);
			}
			catch(Exception e)
			{
				// The full exception text is logged before the user sees a generic error, and
				// nothing is rethrown, so the page stays open for another try.
				database.SaveLog(e.ToString(), LogLevel.ERROR);
				await userPrompts.AlertAsync(AppResources.ManualOffloadPage_OffloadErrorAlertText,
											 AppResources.Global_Error,
					                         AppResources.Global_Ok);
			}
		}

		public override async Task InitializeAsync(INavigationParameters parameters)
		{
			// Base initialization runs first, so the values set below are applied after it.
			await base.InitializeAsync(parameters);

			// Six parameters are required and are read in this order; the first missing one throws
			// NavigationParameterException, leaving the later properties unset.
			if (parameters.ContainsKey("itemDesc"))
				ItemDesc = parameters.GetValue<string>("itemDesc");
			else
				throw new NavigationParameterException("itemDesc", "itemDesc parameter missing");

			if (parameters.ContainsKey("productCode"))
				ProductCode = parameters.GetValue<string>("productCode");
			else
				throw new NavigationParameterException("productCode", "productCode parameter missing");
			
			if (parameters.ContainsKey("itemRefId"))
                ItemRefId = parameters.GetValue<Guid>("itemRefId");
		    else
				throw new NavigationParameterException("itemRefId", "itemRefId parameter missing");

			if (parameters.ContainsKey("inventoryWorkType"))
                InventoryWorkType = parameters.GetValue<string>("inventoryWorkType");
			else
				throw new NavigationParameterException("inventoryWorkType", "inventoryWorkType parameter missing");

			if (parameters.ContainsKey("referenceNumber"))
				ReferenceNumber = parameters.GetValue<string>("referenceNumber");
			else
				throw new NavigationParameterException("referenceNumber", "referenceNumber parameter missing");
			
			if (parameters.ContainsKey("qtyOnHand"))
				QuantityOnHand = parameters.GetValue<float>("qtyOnHand");
			else
				throw new NavigationParameterException("qtyOnHand", "qtyOnHand parameter missing");

			// pageTitle alone is optional and falls back to the resource title.
			if (parameters.ContainsKey("pageTitle"))
				PageTitle = parameters.GetValue<string>("pageTitle");
			else
				PageTitle = AppResources.ManualOffloadPage_Title;

			_allInventoryLocations = database.GetAllInventoryLocations();
			Terminals = new ObservableCollection<Terminal>(database.GetTerminals().OrderBy(t => t.Name));

			Trip = database.GetTrip();
			// A trip is required; without one, initialization throws after the locations and
			// terminals are already loaded.
			if (Trip != null)
			{
				AssociatedObjectRefId = Trip.ActiveTripAssetRefId;
                // The source is the first location whose associated object is the trip's active
                // asset, or null when none matches.
                SourceInvLocation = _allInventoryLocations.FirstOrDefault((i => i.AssociatedObjectRefId == AssociatedObjectRefId));
			}
			else
				throw new NullReferenceException("No trips found.");
}

		/// <summary>
		/// Updates the inventory locations.
		/// </summary>
		/// <param name="terminal">Terminal.</param>
		public void UpdateInventoryLocations(Terminal terminal)
		{
			// A null terminal yields an empty collection rather than null, so the destination list
			// shows as empty instead of keeping old entries.
			if (terminal != null)
			{
				// Locations owned by the terminal are sorted by name, so a terminal owning
				// locations named "B" and "A" lists "A" then "B".
				List<InventoryLocation> locations = _allInventoryLocations.Where(i => i.AssociatedObjectRefId == terminal.TerminalRefId).OrderBy(i => i.Name).ToList();
				DestinationLocations = new ObservableCollection<InventoryLocation>(locations);
			}
			else
				DestinationLocations = new ObservableCollection<InventoryLocation>();
		}

		public override void Dispose()
		{

		}
	}
}
