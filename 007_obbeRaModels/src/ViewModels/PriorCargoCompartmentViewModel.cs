/*
 * Represents one compartment in the prior-cargo view: its name, its capacity, its last delivered
 * product and the products it now holds. Its two commands do no work themselves. Each one
 * publishes this view model through the Prism event aggregator, so that a subscriber can add a
 * product or empty the compartment. Each command's CanExecute follows its flag property.
 * ObservesProperty re-raises CanExecuteChanged whenever that flag changes.
 */
using System;
using System.Windows.Input;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Xamarin.CommunityToolkit.ObjectModel;
using obbeRa.Components.Extensions;
using obbeRa.Events;

namespace obbeRa.Models.ViewModels
{
	public class PriorCargoCompartmentViewModel : BindableBase
	{
		private readonly IEventAggregator eventAggregator;

		public PriorCargoCompartmentViewModel(IEventAggregator eventAggregator)
		{
			// Products starts empty, but its setter can replace the whole collection.
			Products = new ObservableRangeCollection<PriorCargoCompartmentItemViewModel>();

			AddProductCommand = new DelegateCommand(() =>
			{ eventAggregator.GetEvent<PriorCargoAddItemToCompartmentEvent>().Publish(this); }, () => CanAddProducts)
				.ObservesProperty(() => CanAddProducts);

			EmptyCompartmentCommand = new DelegateCommand(() =>
			{ eventAggregator.GetEvent<PriorCargoEmptyCompartmentEvent>().Publish(this); }, () => CanEmptyCompartment)
				.ObservesProperty(() => CanEmptyCompartment);

			// The field is assigned after the commands are built; the lambdas capture the
			// constructor parameter rather than the field, so the commands work either way.
			this.eventAggregator = eventAggregator;
		}

		private ObservableRangeCollection<PriorCargoCompartmentItemViewModel> _products;

		public ObservableRangeCollection<PriorCargoCompartmentItemViewModel> Products
		{
			get { return _products; }
			set { SetProperty(ref _products, value); }
		}

		public ICommand AddProductCommand { get; private set; }

		public ICommand EmptyCompartmentCommand { get; private set; }

		private string _compartmentName;

		public string CompartmentName
		{
			get { return _compartmentName; }
			set { SetProperty(ref _compartmentName, value); }
		}

		/// <summary>
		/// A null CompartmentName displays as "NA"; otherwise the name passes through the
		/// SafeSubstring extension with a length of 2.
		/// </summary>
		public string CompartmentNameDisplay => (CompartmentName?.SafeSubstring(2)) ?? "NA";

		private double _capacity;

		public double Capacity
		{
			get { return _capacity; }
			set { SetProperty(ref _capacity, value); }
		}

		/// <summary>
		/// A capacity equal to int.MaxValue shows the Global_Variable resource text instead of a
		/// number; any other capacity is shown with no decimals, e.g. 2999.6 as "3000".
		/// </summary>
		public string CapacityDisplay => Capacity == (double)int.MaxValue ? Resources.AppResources.Global_Variable : Capacity.ToString("F0");

		private string _lastProductId;

		public string LastProductId
		{
			get { return _lastProductId; }
			set { SetProperty(ref _lastProductId, value); }
		}

		private string _lastProductDescription;

		public string LastProductDescription
		{
			get { return _lastProductDescription; }
			set { SetProperty(ref _lastProductDescription, value); }
		}

		private DateTimeOffset _lastProductDeliveredDate;

		public DateTimeOffset LastProductDeliveredDate
		{
			get { return _lastProductDeliveredDate; }
			set { SetProperty(ref _lastProductDeliveredDate, value); }
		}

		private bool _canAddProducts;

		/// <summary>
		/// Gates AddProductCommand; setting it to false disables the command through the observed
		/// property.
		/// </summary>
		public bool CanAddProducts
		{
			get { return _canAddProducts; }
			set { SetProperty(ref _canAddProducts, value); }
		}

		private bool _canEmptyCompartment;

		/// <summary>
		/// Gates EmptyCompartmentCommand in the same way that CanAddProducts gates the add command.
		/// </summary>
		public bool CanEmptyCompartment
		{
			get { return _canEmptyCompartment; }
			set { SetProperty(ref _canEmptyCompartment, value); }
		}

		private bool _showLastProduct;

		public bool ShowLastProduct
		{
			get { return _showLastProduct; }
			set { SetProperty(ref _showLastProduct, value); }
		}
	}
}
