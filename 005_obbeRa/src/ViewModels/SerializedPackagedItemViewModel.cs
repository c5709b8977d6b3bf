/*
 * Wraps one filling record as an editable row in a list. The batch number and lot quantity are
 * copied out of the record when the view model is built, and each can be changed through a prompt
 * dialog. Edits stay in the view model's fields until GetCoreData writes them back into the same
 * record instance. The delete command publishes that written-back record with its reference id
 * through the event aggregator, so other listeners can act on it.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using obbeRa.Events;
using obbeRa.Models.DataModel;
using obbeRa.Resources;
using obbeRa.Services.Interfaces;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;

namespace obbeRa.ViewModels
{
    public partial class SerializedPackagedItemViewModel : BindableBase
    {
        private string _batchNumber;
        private string _productCode;
        private Guid _batchNumberRefId;
        /// <summary>
        /// The record is kept by reference and GetCoreData changes it in place, so whoever passed
        /// it in sees those changes.
        /// </summary>
        private AssetFillingRecord _core;
        private readonly IUserDialogs userDialogs;
        private readonly IUserPrompts userPrompts;
        private readonly IEventAggregator eventAggregator;
        private int _lotQuantity;

        public SerializedPackagedItemViewModel(IUserDialogs userDialogs,
                                              IUserPrompts userPrompts,
                                              IEventAggregator eventAggregator,
                                              AssetFillingRecord core,
                                              string productCode)
        {
            this.eventAggregator = eventAggregator;
            this.userPrompts = userPrompts;
            this.userDialogs = userDialogs;

            _core = core;
            BatchNumber = _core.AssetBarcode;
            ProductCode = productCode;
            RefId = core.AssetFillingRecordRefId;
            // Unlike the quantity prompt, this copy from the record is not checked for being
            // greater than zero.
            LotQuantity = Convert.ToInt32(_core.Quantity);

            DeleteBatchNumberCommand = new DelegateCommand(() =>
            {
                // GetCoreData runs at publish time, so pending edits to the batch number and
                // quantity are written into the record before subscribers receive it.
                this.eventAggregator.GetEvent<BatchNumberDeletedEvent>().Publish(new Tuple<AssetFillingRecord, Guid>(GetCoreData(), RefId));
            });
            EditBatchNumberCommand = new DelegateCommand(async () =>
            {
                await EditBatchNumberCommandHandler();
            });
            EditBatchQuantityCommand = new DelegateCommand(async () =>

            {
                await EditBatchQuantityCommandHandler();
            });
        }

        public int LotQuantity
        {
            get => _lotQuantity;
            set => SetProperty(ref _lotQuantity, value);
        }
        public string BatchNumber
        {
            get => _batchNumber;
            set => SetProperty(ref _batchNumber, value);
        }
        public string ProductCode
        {
            get => _productCode;
            set => SetProperty(ref _productCode, value);
        }
        /// <summary>
        /// Set once from the record's reference id; GetCoreData does not write it back, so changing
        /// it only changes the id sent with the delete event.
        /// </summary>
        public Guid RefId
        {
            get => _batchNumberRefId;
            set => SetProperty(ref _batchNumberRefId, value);
        }
        public ICommand DeleteBatchNumberCommand { get; private set; }
        public ICommand EditBatchNumberCommand { get; private set; }
        public ICommand EditBatchQuantityCommand { get; private set; }

        /// <summary>
        /// The prompt is pre-filled with the current batch number. Cancel changes nothing, and
        /// whitespace-only input shows an alert and keeps the old value. Accepted text is trimmed,
        /// so "  AB12 " becomes "AB12".
        /// </summary>
        private async Task EditBatchNumberCommandHandler()
        {
            var promptResult = await userDialogs.PromptAsync(new PromptConfig
            {
                Message = AppResources.SerializedPackagedDeliveryPage_EnterBatchNumberPromptText,
                OkText = AppResources.Global_Ok,
                CancelText = AppResources.Global_Cancel,
                Placeholder = AppResources.SerializedPackagedDeliveryPage_SerialNumberHintText,
                Text = BatchNumber,
                InputType = InputType.Default
            });
            if (promptResult.Ok)
            {
                if (!string.IsNullOrWhiteSpace(promptResult.Text))
                    BatchNumber = promptResult.Text.Trim();
                else
                    await this.userPrompts.AlertAsync(AppResources.SerializedPackagedDeliveryPage_EmptyBatchNumberAlertText, AppResources.SerializedPackagedDeliveryPage_EmptyBatchValueAlertTitle);

            }

        }
        /// <summary>
        /// Pre-filled with the current quantity and opened with a numeric keyboard; Cancel leaves
        /// the quantity unchanged.
        /// </summary>
        private async Task EditBatchQuantityCommandHandler()
        {
            var promptResult = await userDialogs.PromptAsync(new PromptConfig
            {
                Message = AppResources.SerializedPackagedDeliveryPage_EnterQuantityPromptText,
                OkText = AppResources.Global_Ok,
                CancelText = AppResources.Global_Cancel,
                Placeholder = AppResources.Global_Quantity,
                Text = LotQuantity.ToString(),
                InputType = InputType.Number
            });
            if (promptResult.Ok)
            {
                // Only text that parses as an int greater than 0 is accepted.
                // The alert shows for empty, non-numeric, out-of-range, zero or negative text,
                // and then the old quantity stays.
                if (Int32.TryParse(promptResult.Text, out int newLotQuantity) && newLotQuantity > 0)
                    LotQuantity = newLotQuantity;
                else
                    await this.userPrompts.AlertAsync(AppResources.SerializedPackagedDeliveryPage_ZeroQuantityAlertText, AppResources.SerializedPackagedDeliveryPage_EmptyBatchValueAlertTitle);

            }
        }
        /// <summary>
        /// Copies the current fields into the held record without further checks and returns that
        /// same instance, not a copy. The delete command calls it as well, so calling it has the
        /// side effect of updating the record.
        /// </summary>
        public AssetFillingRecord GetCoreData()
        {
            _core.AssetBarcode = _batchNumber;
            _core.Quantity = _lotQuantity;
            return _core;
        }
    }
}
