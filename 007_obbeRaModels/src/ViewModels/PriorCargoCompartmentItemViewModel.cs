/*
 * A bindable row for one product in a prior-cargo compartment. It holds the item ID, the reference
 * ID, the compartment, the description, the unit and the quantity.
 */
using System;
using Prism.Mvvm;

namespace obbeRa.Models.ViewModels
{
	public class PriorCargoCompartmentItemViewModel : BindableBase
	{
		public PriorCargoCompartmentItemViewModel()
		{
		}

		private double _quantity;

		public double Quantity
		{
			get { return _quantity; }
			set
			{
				// The callback raises PropertyChanged for ShowItem, which is computed from
				// Quantity and has no setter of its own. It runs only when the value actually
				// changes.
				SetProperty(ref _quantity, value, () => RaisePropertyChanged(nameof(ShowItem)));
			}
		}

		private string _itemId;

		public string ItemId
		{
			get { return _itemId; }
			set { SetProperty(ref _itemId, value); }
		}

		private Guid _itemRefId;

		public Guid ItemRefId
		{
			get { return _itemRefId; }
			set { SetProperty(ref _itemRefId, value); }
		}

		private string _compartment;

		public string Compartment
		{
			get { return _compartment; }
			set { SetProperty(ref _compartment, value); }
		}

		private string _description;

		public string Description
		{
			get { return _description; }
			set { SetProperty(ref _description, value); }
		}

		private string _uom;

		public string Uom
		{
			get { return _uom; }
			set { SetProperty(ref _uom, value); }
		}

		/// <summary>
		/// Only positive quantities show the row; zero or a negative quantity hides it.
		/// </summary>
		public bool ShowItem => Quantity > 0;
	}
}
