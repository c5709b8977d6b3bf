/*
 * Lists the stick readings stored for one detail record and opens a single reading for viewing,
 * adding or editing. The required "detailRefId" parameter scopes every query and every new
 * reading, and "canEdit" sets CanAddStickReadings, which enables or disables the add and delete
 * commands. Whenever readings are saved or deleted, the list reloads from the database and a
 * StickReadingsChangedEvent is published so other listeners can refresh.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using obbeRa.Models;
using obbeRa.Resources;
using obbeRa.Services.Interfaces;
using obbeRa.Models.DataModel;
using Prism.Commands;
using System.Threading.Tasks;

using Acr.UserDialogs;
using Prism.Navigation;

using System.Collections.ObjectModel;
using Prism.Events;
using obbeRa.Events;

namespace obbeRa.ViewModels
{
    public class StickReadingListPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Set once in InitializeAsync; it filters the database query and seeds each new
        /// StickReading.
        /// </summary>
        private Guid _detailRefId;
        private bool _isPickup;

        private readonly INavigationService navigationService;
        private readonly IEventAggregator eventAggregator;
        private readonly IUserDialogs userDialogs;
        private readonly IDeliveryDb database;
        private readonly IPODHelpers podHelpers;
        private readonly IInstrumentation instrumentation;

        public StickReadingListPageViewModel(INavigationService navigationService, IEventAggregator eventAggregator, IUserDialogs userDialogs, IUserPrompts userPrompts, IDeliveryDb database, IPODHelpers podHelpers, IInstrumentation instrumentation)
        {
            this.instrumentation = instrumentation;
            this.podHelpers = podHelpers;
            this.database = database;
            this.userPrompts = userPrompts;
            this.userDialogs = userDialogs;
            this.eventAggregator = eventAggregator;
            this.navigationService = navigationService;

            // Adding uses the same path as selecting: a fresh, unsaved reading for this detail
            // record is passed to the reading page. ObservesProperty re-evaluates CanExecute
            // whenever CanAddStickReadings changes.
            AddStickReadingCommand = new DelegateCommand(async () =>
            {
                var stickReading = new StickReading(_detailRefId);

                await HandleStickReadingSelectedCommand(stickReading);
            }, () => CanAddStickReadings).ObservesProperty(() => CanAddStickReadings);

            // This command has no CanExecute, so readings can still be opened when editing is off;
            // the reading page receives canEdit and enforces it there.
            SelectStickReadingCommand = new DelegateCommand<StickReading>(async (StickReading obj) =>
            {
                await HandleStickReadingSelectedCommand(obj);
            });

            // Deletion is gated by the same flag as adding, and the command parameter is ignored
            // in that check.
            DeleteStickReadingCommand = new DelegateCommand<StickReading>(async (StickReading obj) =>
            {
                await HandleDeleteStickReadingCommand(obj);
            }, (StickReading obj) => CanAddStickReadings).ObservesProperty(() => CanAddStickReadings);


        }

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);

            // Without the id no reading can be scoped, so initialization fails with an exception
            // instead of showing an empty list.
            if (!parameters.TryGetValue("detailRefId", out _detailRefId))
                throw new Models.Exceptions.NavigationParameterException("detailRefId", string.Format(AppResources.Global_GenericParameterMissingFormat, "detailRefId"));

            // When "canEdit" is missing, the list is read-only.
            if(!parameters.TryGetValue("canEdit", out bool canEdit))
            {
                CanAddStickReadings = false;
            }
            else
            {
                CanAddStickReadings = canEdit;
            }

            if (!parameters.TryGetValue("isPickup", out _isPickup))
                _isPickup = false;

            PopulateStickReadings();
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // Reloading happens only when coming back with "isSaved" true, so a cancelled edit
            // leaves the list as it was.
            if (parameters.GetNavigationMode() == NavigationMode.Back && parameters.ContainsKey("isSaved") && parameters.GetValue<bool>("isSaved"))
            {
                eventAggregator.GetEvent<StickReadingsChangedEvent>().Publish();
                PopulateStickReadings();
            }

        }

        void PopulateStickReadings()
        {
            // The whole collection is replaced, not updated in place, so the StickReadings setter
            // raises a change and bound views rebind to the new list.
            var readings = database.GetTable<StickReading>(s => s.DetailRefId == _detailRefId);

            StickReadings = new ObservableCollection<StickReading>(readings);
        }

        public ICommand DeleteStickReadingCommand { get; private set; }
        public ICommand AddStickReadingCommand { get; private set; }

        public ICommand SelectStickReadingCommand { get; private set; }

        bool _canAddStickReadings;
        public bool CanAddStickReadings
        {
            get { return _canAddStickReadings; }
            set { SetProperty(ref _canAddStickReadings, value); }
        }


        ObservableCollection<StickReading> _stickReadings;
        public ObservableCollection<StickReading> StickReadings
        {
            get { return _stickReadings; }
            set { SetProperty(ref _stickReadings, value); }
        }

        async Task HandleStickReadingSelectedCommand(StickReading obj)
        {
            // A null selection, such as a cleared list selection, is ignored.
            if(obj != null)
            {
                var stickReading = obj;

                NavigationParameters stickReadingNavigationParameters = new NavigationParameters()
                {
                    {"stickReading", stickReading },
                    {"canEdit", CanAddStickReadings },
                    {"isPickup", _isPickup }
                };


                var result = await navigationService.NavigateAsync("StickReadingPage", stickReadingNavigationParameters, useModalNavigation: false);

                // On failure the user sees the exception message, and the full exception goes to
                // the verbose log.
                if (!result.Success)
                {
                    await userPrompts.AlertAsync(string.Format(AppResources.Global_GenericNavigationErrorFormat, "stick reading page", result.Exception.Message), AppResources.Global_NavigationErrorTitle);
                    instrumentation.Verbose($"error opening stick reading page: {result.Exception}");
                }
            }
        }
        async Task HandleDeleteStickReadingCommand(StickReading obj)
        {
            if (await userPrompts.ConfirmAsync(AppResources.StickReadingsListPage_DeleteConfirmText, AppResources.Global_Confirm, AppResources.Global_Yes, AppResources.Global_No))
            {
                // An ID of 0 marks a reading that was never stored, so it is only removed from the
                // in-memory list, without touching the database or publishing the event. Stored
                // readings are deleted and the list is reloaded from the database.
                if(obj.ID == 0)
                {
                    StickReadings.Remove(obj);
                }
                else
                {
                    database.DeleteStickReading(obj);

                    eventAggregator.GetEvent<StickReadingsChangedEvent>().Publish();

                    PopulateStickReadings();
                }
            }
        }

        #region dispose
        public override void Dispose()
        {
        }
        #endregion
    }
}
