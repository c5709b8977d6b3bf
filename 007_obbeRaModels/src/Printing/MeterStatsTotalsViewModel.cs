/*
 * Holds pre-trip, post-trip and delta meter totals as bindable decimals. Each setter goes through
 * Prism's SetProperty, which raises PropertyChanged only when the value actually changes.
 * DeltaTotal is stored independently and is not computed from the other two totals.
 */
using Prism.Mvvm;

namespace obbeRa.Models.Printing
{
	public class MeterStatsTotalsViewModel : Prism.Mvvm.BindableBase
	{
		public MeterStatsTotalsViewModel()
		{
		}

		public MeterStatsTotalsViewModel(decimal preTripTotal, decimal postTripTotal, decimal deltaTotal)
		{
			PreTripTotal = preTripTotal;
			PostTripTotal = postTripTotal;
			DeltaTotal = deltaTotal;
		}

		private decimal _preTripTotal;
		public decimal PreTripTotal
		{
			get { return _preTripTotal; }
			set { SetProperty(ref _preTripTotal, value); }
		}

		private decimal _postTripTotal;
		public decimal PostTripTotal
		{
			get { return _postTripTotal; }
			set { SetProperty(ref _postTripTotal, value); }
		}

		private decimal _deltaTotal;
		public decimal DeltaTotal
		{
			get { return _deltaTotal; }
			set { SetProperty(ref _deltaTotal, value); }
		}
	}
}
