using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Prism.Commands;
using Prism.Navigation;

using Acr.UserDialogs;

using obbeRa.Models.DataModel;
using obbeRa.Resources;
using obbeRa.Services.Interfaces;

using static obbeRa.AppConstants;

namespace obbeRa.ViewModels
{
    /// <summary>
    /// The View-Model for the Event Log Page view.
    /// </summary>
    public class EventLogPageViewModel: ViewModelBase
    {
        Guid objectRefId;
        INavigationService navigationService;
        IDeliveryDb database;
        IPODHelpers podHelpers;
        IUserDialogs userDialogs;

        #region BACKING FIELDS

        private List<Lookup> _eventCodes;
        private Lookup _eventCode;
        private string _description;
        private DateTime _startDate;
        private TimeSpan _startTime;
        private DateTime _endDate;
        private TimeSpan _endTime;

        #endregion

        public EventLogPageViewModel(INavigationService navigationService,
                                     IDeliveryDb database,
                                     IUserPrompts userPrompts,
                                     IPODHelpers podHelpers,
                                     IUserDialogs userDialogs)
        {
            this.userDialogs = userDialogs;
            this.podHelpers = podHelpers;
            this.userPrompts = userPrompts;
            this.database = database;
            this.navigationService = navigationService;

            // Wraps the async handler so the command can bind to the view; an exception in the
            // handler is not returned to the caller.
            SaveCommand = new DelegateCommand(async () => await SaveCommandHandler());
        }

        /// <summary>
        /// Override to perform certain actions when navigated to.
        /// </summary>
        /// <param name="parameters">Nav parameters.</param>
        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);

            // Read before the defaults below, so the target reference is set before any save can
            // run.
            objectRefId = parameters.GetValue<Guid>("objectRefId");

            // get event codes from database
            EventCodes = database.GetLookups("EventLogType");
            // When no lookup is flagged as default, this stays null and the save handler asks the
            // user to pick a code.
            EventCode = EventCodes.FirstOrDefault(e => e.Default);

            // default dates and times from now
            StartDate = DateTime.Now.Date;
            StartTime = DateTime.Now.TimeOfDay;
            EndDate = DateTime.Now.Date;
            EndTime = DateTime.Now.TimeOfDay;
        }

        #region DELEGATE COMMAND PROPERTIES

        public DelegateCommand SaveCommand { get; private set; }

        #endregion

        #region BOUND PROPERTIES

        /// <summary>
        /// Gets or sets the list of event codes for the picker.
        /// </summary>
        public List<Lookup> EventCodes
        {
            get { return _eventCodes; }
            set { SetProperty(ref _eventCodes, value); }
        }

        /// <summary>
        /// Gets or sets the selected item for the event code.
        /// </summary>
        public Lookup EventCode { 
            get { return _eventCode; }
            set { SetProperty(ref _eventCode, value); }
        }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        public string Description
        {
            get { return _description; }
            set { SetProperty(ref _description, value); }
        }

        /// <summary>
        /// Gets or sets the start date.
        /// </summary>
        public DateTime StartDate {
            get { return _startDate; }
            set { SetProperty(ref _startDate, value); }
        }

        /// <summary>
        /// Gets or sets the start time of day.
        /// </summary>
        public TimeSpan StartTime
        {
            get { return _startTime; }
            set { SetProperty(ref _startTime, value); }
        }

        /// <summary>
        /// Gets the start date with the start time set on the start date.
        /// </summary>
        public DateTime EventStartDate
        {
            // Rebuilds the moment from the date part of StartDate and the whole seconds of
            // StartTime, so milliseconds are dropped; for example 2 March with 14:05:30.750 gives
            // 14:05:30 on 2 March. The end time is built the same way, so both sides compare at
            // one-second precision.
            get { return new DateTime(StartDate.Year, StartDate.Month, StartDate.Day, StartTime.Hours, StartTime.Minutes, StartTime.Seconds); }
        }

        /// <summary>
        /// Gets or sets the end date.
        /// </summary>
        public DateTime EndDate {
            get { return _endDate; }
            set { SetProperty(ref _endDate, value); }
        }

        /// <summary>
        /// Gets or sets the end time of day.
        /// </summary>
        public TimeSpan EndTime
        {
            get { return _endTime; }
            set { SetProperty(ref _endTime, value); }
        }

        /// <summary>
        /// Gets the end date with the end time set on the end date.
        /// </summary>
        public DateTime EventEndDate
        {
            // Built the same way as EventStartDate, so an end equal to the start to the second
            // counts as valid in the save check.
            get { return new DateTime(EndDate.Year, EndDate.Month, EndDate.Day, EndTime.Hours, EndTime.Minutes, EndTime.Seconds); }
        }

        #endregion

        #region COMMAND HANDLERS

        /// <summary>
        /// The checks run in order and only the first failing one alerts. The event is only logged,
        /// and the page only closed, when a code is selected and the end is not before the start.
        /// </summary>
        private async Task SaveCommandHandler()
        {
            // make sure a event code item is selected
            if (EventCode == null)
            {
                await userPrompts.AlertAsync(AppResources.EventLogPage_EventCodeRequiredAlertText, AppResources.Global_Invalid);
            }
            else if (EventEndDate < EventStartDate)
            {
                await userPrompts.AlertAsync(AppResources.EventLogPage_EventTimeInvalidAlertText, AppResources.Global_Invalid);
            }
            else
            {
                // log the event type
                podHelpers.CreateEventMessage(_eventCode.DataValue, _description, EventStartDate, EventEndDate, objectRefId);

                // show toast and go back
                userPrompts.Toast(AppResources.EventLogPage_EventLoggedToastMessage);
                // The page closes only after the message is created, so a throw from
                // CreateEventMessage leaves the user on the page with its inputs.
                await navigationService.GoBackAsync();
            }
        }

        #endregion

        public override void Dispose()
        {
        }
    }
}
