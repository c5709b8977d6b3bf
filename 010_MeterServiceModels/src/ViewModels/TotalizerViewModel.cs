/*
 * Bindable row for one meter's totalizer: id, name, optional value, last product, and error,
 * manual-entry and can-change flags, each raising change notifications through Prism's
 * SetProperty. ManualTextChangedCommand marks the value as manually entered, and nothing here
 * resets that flag.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;

namespace MeterService.Models.ViewModels
{
    public class TotalizerViewModel : BindableBase
    {
        private int _meterId;
        private string _meterName;
        private decimal? _totalizerValue;
        private bool _manuallyEntered;
        private bool _error;
        private bool _canChange;
        private string _lastProduct;
        /// <summary>
        /// New rows start editable and not manual, while Totalizer starts null.
        /// </summary>
        public TotalizerViewModel()
        {
            ManuallyEntered = false;
            CanChange = true;
            // Meant to be bound to text changes; once fired, ManuallyEntered stays true until
            // other code sets it back.
            ManualTextChangedCommand = new DelegateCommand(() =>
            {
                ManuallyEntered = true;
            });
        }
        public DelegateCommand ManualTextChangedCommand { get; private set; }

        public int MeterId
        {
            get { return _meterId; }
            set { SetProperty(ref _meterId, value); }
        }
        public string MeterName
        {
            get { return _meterName; }
            set { SetProperty(ref _meterName, value); }
        }

        public bool Error
        {
            get { return _error; }
            set { SetProperty(ref _error, value); }
        }
        /// <summary>
        /// Nullable, so a row holds null until a value is assigned rather than showing 0.
        /// </summary>
        public decimal? Totalizer
        {
            get { return _totalizerValue; }
            set { SetProperty(ref _totalizerValue, value); }
        }

        public string LastProduct
        {
            get { return _lastProduct; }
            set { SetProperty(ref _lastProduct, value); }
        }

        public bool ManuallyEntered
        {
            get { return _manuallyEntered; }
            set { SetProperty(ref _manuallyEntered, value); }
        }
        public bool CanChange
        {
            get { return _canChange; }
            set { SetProperty(ref _canChange, value); }
        }
    }
}
