using Prism.Mvvm;
using System;
using System.Linq;
using obbeRa.Models.DataModel;
using obbeRa.Services.Interfaces;
using System.ComponentModel;

namespace obbeRa.ViewModels.Loads {
	/// <summary>
	/// A loaded item viewmodel.  Does not have any logic relating it to the main LoadingPageViewModel;
	/// LoadedItemViewModels are essentially just properties for a particular [material] in a load.
	/// </summary>
	public class LoadedItemViewModel : BindableBase {
		/// <summary>
		/// Used only when LoadDetail is assigned, to resolve the location and supplier names from
		/// their ref ids.
		/// </summary>
		private readonly IDeliveryDb database;
		public readonly bool requireBol;
		public readonly bool requireCompartment;
		public readonly bool isTransport;

		private Guid? _locationRefId;
		private string _inventoryLocation;
		private Guid? _supplierRefId;
		private string _supplier;
		private string _compartment;
		private string _serverCompartment;
		private string _bol;
		private double? _loadedQty;
		private double? _grossQty;
		private double _orderedQty;

		private LoadDetail _loadDetail;

		private bool _isBlendingIngredient;

		private bool _isDirty;
		private bool _isValid;

		/// <summary>
		/// LoadDetail is assigned before the require flags are set, so the IsValid notifications
		/// raised while copying its fields see those flags still false.
		/// </summary>
		public LoadedItemViewModel (IDeliveryDb database, LoadDetail loadDetail, bool requireBol, bool requireCompartment, bool isTransport) {
			this.database = database;
			LoadDetail = loadDetail;
			this.requireBol = requireBol;
			this.requireCompartment = requireCompartment;
			this.isTransport = isTransport;
			// Reset after LoadDetail is assigned, because copying its fields through the property
			// setters raises change notifications that set the dirty flag.
			_isDirty = false;
		}

		protected override void OnPropertyChanged (PropertyChangedEventArgs args) {
			// any change but setting IsDirty itself
			if (!args.PropertyName.Equals ("IsDirty")) {
				_isDirty = true;
			}
			base.OnPropertyChanged (args);
		}

		/// <summary>
		/// The LoadDetail containing the information for this loaded cell.
		/// </summary>
		public LoadDetail LoadDetail {
			get => _loadDetail;
			// SetProperty returns without running this callback when the same LoadDetail instance
			// is assigned again, so the fields are only re-read for a different object.
			set => SetProperty (ref _loadDetail, value, () => {
				// when the loadDetail is set -- because they are shared between _loadedItemViewModels and VirtualTanksPlan,
				// whenever a new LoadedItemViewModel is made it notifies all the bindings subscribed to the LoadDetail
				// of a potential value change; this updates all the view fields on CellularPlanPage as a result
				if (_loadDetail.InventoryLocationRefId != null) {
					// SingleOrDefault throws if more than one location shares the id; an id with
					// no match leaves Location null, which makes IsValid false.
					var loc = database.GetTable<InventoryLocation> ().SingleOrDefault (l => l.InventoryLocationRefId == _loadDetail.InventoryLocationRefId);
					Location = loc?.Name;
					// Written to the backing field rather than through LocationRefId, so the
					// detail's id is not written back, and set to null when no location matched.
					_locationRefId = loc?.InventoryLocationRefId;
				}
				if (_loadDetail.SupplierRefId != null) {
					var fv = database.GetTable<FuelVendor> ().SingleOrDefault (v => v.VendorRefId == _loadDetail.SupplierRefId);
					Supplier = fv?.VendorName;
					_supplierRefId = fv?.VendorRefId;
				}
				// Setting Compartment writes the resolved value back into both Compartment and
				// MobileCompartment on the detail.
				Compartment = _loadDetail.ResolvedMobileCompartment;
				ServerCompartment = _loadDetail.ResolvedServerCompartment;
				BOLNumber = _loadDetail.BolNumber;
				NetQuantity = _loadDetail.NetQtyLoaded;
				GrossQuantity = _loadDetail.GrossQtyLoaded;
				OrderedQuantity = _loadDetail.QtyToLoad;
				IsBlendingIngredient = _loadDetail.IsBlendIngredient;
			});
		}

		/// <summary>
		/// The Guid of the location for this cell.
		/// </summary>
		public Guid? LocationRefId {
			get => _locationRefId;
			set => SetProperty (ref _locationRefId, value, () => _loadDetail.InventoryLocationRefId = _locationRefId);
		}

		/// <summary>
		/// The location of this load
		/// </summary>
		public string Location {
			get => _inventoryLocation;
			set => SetProperty (ref _inventoryLocation, value);
		}

		/// <summary>
		/// The Guid of the supplier for this cell.
		/// </summary>
		public Guid? SupplierRefId {
			get => _supplierRefId;
			set => SetProperty (ref _supplierRefId, value, () => _loadDetail.SupplierRefId = _supplierRefId);
		}
		/// <summary>
		/// The supplier of this load.
		/// </summary>
		public string Supplier {
			get => _supplier;
			set => SetProperty (ref _supplier, value);
		}

		/// <summary>
		/// The nominal quantity of this load.
		/// </summary>
		public double? NetQuantity {
			get => _loadedQty;
			set => SetProperty (ref _loadedQty, value, () => {
				_loadDetail.NetQtyLoaded = _loadedQty;
				RaisePropertyChanged ("IsValid");
			});
		}

		/// <summary>
		/// The gross quantity of this load.
		/// </summary>
		public double? GrossQuantity {
			get => _grossQty;
			set => SetProperty (ref _grossQty, value, () => {
				_loadDetail.GrossQtyLoaded = _grossQty;
				RaisePropertyChanged ("IsValid");
			});
		}

		/// <summary>
		/// The total quantity to load is set on the order basis.
		/// Quantity to load on the parent item is <see cref="LoadDetail.QtyToLoad"></see>
		/// </summary>
		public double OrderedQuantity {
			get => _orderedQty;
			set => SetProperty (ref _orderedQty, value);
		}

		/// <summary>
		/// The identification number for the bill of lading associated with this load.
		/// </summary>
		public string BOLNumber {
			get => _bol;
			set => SetProperty (ref _bol, value, () => {
				_loadDetail.BolNumber = _bol;
				RaisePropertyChanged ("IsValid");
			});
		}

		/// <summary>
		/// The compartment that was assigned to this load on the mobile device.
		/// </summary>
		public string Compartment {
			get => _compartment;
			set => SetProperty (ref _compartment, value, () => {
				// Both detail fields receive the same value, and ResolvedCompartment is raised
				// because it is derived from this property.
				_loadDetail.Compartment = _loadDetail.MobileCompartment = _compartment;
				RaisePropertyChanged ("ResolvedCompartment");
				RaisePropertyChanged ("IsValid");
			});
		}

		/// <summary>
		/// The compartment that was assigned to this load on the server.
		/// </summary>
		public string ServerCompartment {
			get => _serverCompartment;
			set => SetProperty (ref _serverCompartment, value);
		}

		/// <summary>
		/// Compartment, if present, (which can be the client or server compartment). Returns the client compartment if it is not null.
		/// </summary>
		public string ResolvedCompartment => Compartment ?? ServerCompartment;

		/// <summary>
		/// True if this load is a blend ingredient, false otherwise.
		/// </summary>
		public bool IsBlendingIngredient {
			get => _isBlendingIngredient;
			set => SetProperty (ref _isBlendingIngredient, value);
		}

		/// <summary>
		/// The Guid for the item associated with this load.
		/// </summary>
		public Guid ItemRefId => _loadDetail.ItemRefId;

		/// <summary>
		/// True if any of the fields have changed since last load.
		/// </summary>
		public bool IsDirty {
			get => _isDirty;
			set => SetProperty (ref _isDirty, value);
		}

		/// <summary>
		/// True if the information provided by the user is valid, false otherwise.
		/// </summary>
		public bool IsValid => (((requireBol && !string.IsNullOrEmpty (_bol))
			|| !requireBol)
			&& ((requireCompartment && !string.IsNullOrEmpty (_compartment))
			|| !requireCompartment)
			&& ((isTransport && NetQuantity != null)
			|| !isTransport)) && GrossQuantity != null && _inventoryLocation != null;
	}
}
