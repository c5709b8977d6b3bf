/*
 * Backs a page that lists stored log entries newest first, pages them in blocks of 100, and
 * deletes or shares them. The filter state (level, text, start date, start time, duration) is kept
 * in fields bound to the page, and it is read only when a load or share runs. Each load goes
 * through LoadLogMessages, which calls GetLogViewModels for the current page and appends the
 * result to Logs on the main thread. Search and apply-filter reset the page to 1 and clear the
 * list first, while LoadMore keeps the list and moves to the next page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using obbeRa.Models.DataModel;
using obbeRa.Resources;
using obbeRa.Services.Interfaces;
using MoreLinq;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;

namespace obbeRa.ViewModels
{
    public class ViewLogsPageViewModel : ViewModelBase
    {
        private readonly INavigationService navigationService;
        private readonly IDeliveryDb database;
        readonly IInstrumentation instruments;
        readonly IDeviceService deviceService;
        private readonly IUserDialogs userDialogs;
        private readonly IFileHelpers fileHelpers;
        private readonly IAppSettings appSettings;
        /// <summary>
        /// One-based number of the block of 100 that the next load fetches.
        /// </summary>
        private int _page = 1;

        private ObservableRangeCollection<LogItemViewModel> _logs;
        private Log.LogLevel _logLevel;

        private string _filter;
        private DateTime _minStartDate;
        private DateTime _startDate;
        private TimeSpan _startTime;
        private TimeSpan _duration;

        private bool _showFilterPopup;

        public ViewLogsPageViewModel(
            INavigationService navigationService, IDeliveryDb database, IInstrumentation instruments,
            IUserPrompts userPrompts, IDeviceService deviceService, IUserDialogs userDialogs,
            IFileHelpers fileHelpers, IAppSettings appSettings)
        {
            // Each level's first name feeds the level picker once, at its value, as the picker's
            // index is the level's value.
            AllLevels = typeof(Log.LogLevel).GetFields(BindingFlags.Public | BindingFlags.Static).GroupBy(f => f.GetRawConstantValue()).Select(g => g.First().Name).ToArray();
            // Captured once, when the view model is built, and not refreshed afterwards.
            MaxStartDate = DateTime.Now;
            this.userPrompts = userPrompts;
            this.deviceService = deviceService;
            this.userDialogs = userDialogs;
            this.fileHelpers = fileHelpers;
            this.appSettings = appSettings;
            this.instruments = instruments;
            this.database = database;
            this.navigationService = navigationService;

            _page = 1;
            _logLevel = Log.LogLevel.Unknown;
            
            Logs = new ObservableRangeCollection<LogItemViewModel>();
            // Appends the next block of 100 to the entries already shown, without clearing them.
            LoadMore = new DelegateCommand(async () =>
            {
                _page++;
                await LoadLogMessages();
            });
            DeleteCommand = new DelegateCommand( async () =>
            {
                // The logs are deleted only when the user answers yes.
                if (await this.userPrompts.ConfirmAsync(
                        AppResources.ViewLogsPage_DeleteLogsConfirmMessage,
                        AppResources.ViewLogsPage_DeleteLogsConfirmTitle,
                        AppResources.Global_Yes,
                        AppResources.Global_No)) ClearLogs();
            });
            ShareCommand = new DelegateCommand(async () => await HandleShareLogsCommand().ConfigureAwait(false));
            ViewEntireMessageCommand = new DelegateCommand<string>(async msg =>
            {
                await this.userPrompts.AlertAsync(msg, AppResources.ViewLogsPage_ViewMessageAlertTitle, AppResources.Global_Ok);
            });
            // Resetting to page 1 and clearing before loading keeps the list from holding results
            // of an earlier filter.
            SearchButtonPressedCommand = new DelegateCommand(() =>
            {
                _page = 1;
                Logs.Clear();
                LoadLogMessages();
            });
            SetFilterCommand = new DelegateCommand(async () =>
            {
                ShowFilterPopup = true;
            });
            // Closes the popup and reloads from page 1, so changed filter values take effect only
            // here or on search.
            ApplyFilterCommand = new DelegateCommand(async () =>
            {
                ShowFilterPopup = false;
                _page = 1;
                Logs.Clear();
                LoadLogMessages();
            });
            ShowFilterPopup = false;
        }

        private async Task HandleShareLogsCommand()
        {
            // The answer comes back as the chosen button's text, so each branch below compares it
            // against the same resource strings.
            var shareChoice = await userDialogs.ActionSheetAsync(
                AppResources.ViewLogsPage_ShareCommandConfirmText,
                AppResources.Global_Cancel,
                null,
                null,
                AppResources.ViewLogsPage_ShareEntireLog, AppResources.ViewLogsPage_ShareFilteredLog);

            if (shareChoice == AppResources.Global_Cancel) return;
            
            // The loading dialog stays up until this block ends, after the upload finishes.
            using (userDialogs.Loading($"{AppResources.Global_Working}..."))
            {
                // Starts empty, so a choice that matches neither option still packages an empty
                // list.
                List<Log> logs = new List<Log>();
                if (shareChoice == AppResources.ViewLogsPage_ShareEntireLog)
                {
                    // For the entire log, the window runs from the start of the year 2000 in local
                    // time up to now, at level All.
                    logs = database.GetLogs(
                            new DateTimeOffset(new DateTime(2000, 1, 1, 0, 0, 0, DateTimeKind.Local)),
                            DateTimeOffset.Now,
                            Log.LogLevel.All,
                            "")
                        .ToList();
                }
                else if (shareChoice == AppResources.ViewLogsPage_ShareFilteredLog)
                {
                    // Uses the same window as the page, e.g. start 14:30 with a duration of 4
                    // hours queries 14:30 to 18:30.
                    var startDateTime = new DateTimeOffset(_startDate.Date + _startTime);
                    var endDateTime = startDateTime + _duration;
                    logs = database.GetLogs(
                            startDateTime,
                            endDateTime,
                            LogLevel,
                            Filter)
                        .ToList();
                }

                var logVms = logs.ConvertAll(l => new LogItemViewModel(l));

                // Falls back to the device asset id when there is no trip, or when the trip has no
                // reference id.
                var tripRefId = database.GetTrip()?.TripRefId ?? appSettings.DeviceAssetRefId;
                var shareFileName = $"LogData_{DateTime.Now:yyyyMMddHHmmss}.zip";

                // Packages the app version together with the entries, so a shared file records
                // which build wrote them.
                var usableObj = new
                {
                    AppVersion = VersionTracking.CurrentVersion,
                    Logs = logVms
                };
                var isSuccessful = await fileHelpers.PackageAndUploadFile(
                    usableObj,
                    tripRefId,
                    shareFileName,
                    "Application Log").ConfigureAwait(false);


                // Only a failed upload is reported to the user; success shows nothing.
                if (!isSuccessful)
                {
                    await userPrompts.AlertAsync(
                        AppResources.ViewLogsPage_ShareLogsErrorAlertText,
                        AppResources.Global_Error,
                        AppResources.Global_Ok);
                }
            }

        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            var trip = database.GetTrip();

            // Each visit resets the filter to the four hours before now, at level Unknown.
            LogLevel = Log.LogLevel.Unknown;
            var now = DateTime.Now.AddHours(-4);
            StartDate = now.Date;
            StartTime = now.TimeOfDay;
            // Equals about four hours, plus the short time between the two reads of the clock.
            Duration = DateTime.Now - now; 

            LoadLogMessages();
        }

        protected IEnumerable<LogItemViewModel> GetLogViewModels(int page)
        {
            // Builds the start from the date part plus the time of day, with the local offset, and
            // adds the duration to get the end.
            var startDateTime = new DateTimeOffset(_startDate.Date + _startTime);
            var endDateTime = startDateTime + _duration;

            // The entries are sorted newest first before paging, so page 1 is the most recent 100
            // and page 3 skips 200.
            var logs = database.GetLogs(
                    startDateTime,
                    endDateTime,
                    _logLevel,
                    _filter)
                .OrderByDescending(l => l.ChangeStamp)
                .Skip(100 * (page - 1))
                .Take(100)
                .ToList();
            return logs.ConvertAll(l => new LogItemViewModel(l));
        }

        /// <summary>
        /// Removes every stored entry, then replaces the bound collection with a new, empty one.
        /// </summary>
        public void ClearLogs()
        {
            database.DeleteAllLogs();
            Logs = new ObservableRangeCollection<LogItemViewModel>();
        }

        private void FillLogCollection(IEnumerable<LogItemViewModel> logs)
        {
            Logs.AddRange(logs);
        }

        /// <summary>
        /// The query and AddRange run together on the main thread, because Logs is bound to the
        /// page's list.
        /// </summary>
        private async Task LoadLogMessages()
        {
            using (userDialogs.Loading($"{AppResources.Global_Loading}..."))
            {
                await deviceService.InvokeOnMainThreadAsync(() =>
                {
                    FillLogCollection(GetLogViewModels(_page));
                });
            }
        }

        public override void Dispose() { }

        public ICommand LoadMore { get; private set; }
        public ICommand DeleteCommand { get; private set; }
        public ICommand ShareCommand { get; private set; }
        public ICommand ViewEntireMessageCommand { get; private set; }
        public ICommand SearchButtonPressedCommand { get; private set; }
        public ICommand SetFilterCommand { get; private set; }
        public ICommand ApplyFilterCommand { get; private set; }

        public ObservableRangeCollection<LogItemViewModel> Logs
        {
            get => _logs;
            set => SetProperty(ref _logs, value);
        }

        /// <summary>
        /// The level names, in value order, for the level picker.
        /// </summary>
        public string[] AllLevels { get; }

        public Log.LogLevel LogLevel
        {
            get => _logLevel;
            set
            {
                SetProperty(ref _logLevel, value);
            }
        }

        public string Filter
        {
            get => _filter;
            set
            {
                SetProperty(ref _filter, value);
            }
        }

        public DateTime MinStartDate
        {
            get => _minStartDate;
            set
            {
                SetProperty(ref _minStartDate, value);
            }
        }
        /// <summary>
        /// Upper limit for the start date picker.
        /// </summary>
        public DateTime MaxStartDate { get; }

        /// <summary>
        /// Only the date part is used when building the query window; the time comes from
        /// StartTime.
        /// </summary>
        public DateTime StartDate
        {
            get => _startDate;
            set
            {
                SetProperty(ref _startDate, value);
            }
        }

        public TimeSpan StartTime
        {
            get => _startTime;
            set
            {
                SetProperty(ref _startTime, value);
            }
        }

        /// <summary>
        /// Added to the start to give the end of the query window.
        /// </summary>
        public TimeSpan Duration
        {
            get => _duration;
            set
            {
                SetProperty(ref _duration, value);
            }
        }

        public bool ShowFilterPopup
        {
            get => _showFilterPopup;
            set
            {
                SetProperty(ref _showFilterPopup, value);
            }
        }
    }
}
