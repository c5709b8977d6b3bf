/*
 * Shows a trip's per-stop instructions in a modal page and reports back whether the driver
 * accepted them. InitializeAsync takes the instruction list from the navigation parameters, or
 * from the delivery database when none was passed, and turns each entry into an unselected row for
 * the view. Accepting stays disabled until the view runs AllItemsViewedCommand, which sets
 * CanClose. Both close paths pop the modal page with an "accepted" flag, so the page that opened
 * it can tell an accept from a dismissal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using obbeRa.Extensions;
using obbeRa.Models.DataModel;
using obbeRa.Models.DTO;
using obbeRa.Services.Interfaces;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;
using obbeRa.Models.ViewModels;
using Prism.Common;
using Prism.AppModel;
using Acr.UserDialogs;

namespace obbeRa.ViewModels
{
    /// <summary>
    /// Display-ready copy of one stop's number, name and instruction text, wrapped in
    /// SelectableData for the list.
    /// </summary>
    public class TripInstructionViewModel
    {
        private string _stopNumber;
        public string StopNumber { get => _stopNumber; set => _stopNumber = value; }
        private string _stopName;
        public string StopName { get => _stopName; set => _stopName = value; }
        private string _stopInstructions;
        public string StopInstructions { get => _stopInstructions; set => _stopInstructions = value; }
    }

    public class TripInstructionsPageViewModel : ViewModelBase
    {
        private readonly INavigationService navigationService;
        private readonly IPODHelpers podHelpers;
        private readonly IDeliveryDb database;
        private readonly IInstrumentation instrumentation;

        public TripInstructionsPageViewModel(INavigationService navigationService, IPODHelpers podHelpers, IDeliveryDb database, IUserPrompts userPrompts, IInstrumentation instrumentation)
        {
            this.database = database;
            this.userPrompts = userPrompts;
            this.instrumentation = instrumentation;
            this.podHelpers = podHelpers;
            this.navigationService = navigationService;
            // Dismissal sends accepted=false. Only a failed pop is reported, with a user alert and
            // a verbose log of the exception.
            this.CloseCommand = new DelegateCommand(async () => {
                var result = await navigationService.GoBackAsync(
                    new NavigationParameters { { "accepted", false } }, useModalNavigation: true, animated: true);

                if (!result.Success)
                {
                    await userPrompts.AlertAsync("Could not go back from instructions page");
                    instrumentation.Verbose($"Could not close instructions page: {result.Exception}");

                }
            });

            // The can-execute check reads CanClose, and ObservesProperty re-checks it whenever
            // CanClose raises a change, so the button enables itself once all items are viewed.
            this.AcceptCommand = new DelegateCommand(async () => {
                var result = await navigationService.GoBackAsync(
                    new NavigationParameters { { "accepted", true } }, useModalNavigation: true, animated: true);
                
            }, () => { return CanClose; }).ObservesProperty(() => CanClose);

            // This is the only code here that sets CanClose to true, and nothing resets it, so
            // acceptance stays unlocked for the life of this view model.
            this.AllItemsViewedCommand = new DelegateCommand(() => {
                CanClose = true;
            });
        }

        /// <summary>
        /// Starts false, so AcceptCommand is disabled until the view reports every item viewed.
        /// </summary>
        private bool _canClose;
        public bool CanClose
        {
            get { return _canClose; }
            set { SetProperty(ref _canClose, value); }
        }

        private string _tripCode;
        public string TripCode
        {
            get { return _tripCode; }
            set { SetProperty(ref _tripCode, value); }
        }

        public DelegateCommand CloseCommand { get; private set; }
        public DelegateCommand AcceptCommand { get; private set; }
        public ICommand AllItemsViewedCommand { get; private set; }

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);

            // Parameters from the caller take priority. The database is read only when no
            // "instructions" list was passed.
            if (!parameters.TryGetValue<List<StopInstructionDTO>>("instructions", out List<StopInstructionDTO> instructionList))
            {
                instructionList = database.GetTripInstructions();
            }

            // TripCode is optional and keeps its previous value when the parameter is absent.
            if (parameters.TryGetValue<string>("tripCode", out string tripCode))
            {
                TripCode = tripCode;
            }

            // A new collection replaces any earlier one, and SetProperty notifies the view of the
            // swap.
            Instructions = new ObservableRangeCollection<SelectableData<TripInstructionViewModel>>();
            Instructions.AddRange(instructionList.ConvertAll(i => new SelectableData<TripInstructionViewModel>
            {
                IsSelected = false,
                Data = new TripInstructionViewModel {
                    StopNumber = i.StopNumber,
                    StopName = i.StopName,
                    StopInstructions = i.StopInstructions.Replace("<br>", Environment.NewLine,StringComparison.OrdinalIgnoreCase),
                }
            }));

            // Re-announces CanClose after the rows are built, so bindings and AcceptCommand pick
            // up the current value.
            RaisePropertyChanged(nameof(CanClose));

        }

        private ObservableRangeCollection<SelectableData<TripInstructionViewModel>> _instructions;
        public ObservableRangeCollection<SelectableData<TripInstructionViewModel>> Instructions
        {
            get { return _instructions; }
            set { SetProperty(ref _instructions, value); }
        }

        public override void Dispose()
        {
        }
    }
}
