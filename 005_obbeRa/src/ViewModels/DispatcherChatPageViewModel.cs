/*
 * Backs the dispatcher chat page: it loads a channel's message history filtered to the current
 * trip, appends messages that arrive through the event aggregator, and sends either typed text or
 * a link to a map image of the truck's last known location. Sending typed text is blocked while
 * the text is empty or the reported speed is at or above a fixed threshold, and location events
 * keep that speed current. InitializeAsync sets the channel, so it must run before either command
 * is used. Dispose removes both event subscriptions.
 */
#region Using Statements

using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using FFImageLoading.Forms;
using obbeRa.Models.Events;
using obbeRa.Models.ViewModels;
using obbeRa.Resources;
using obbeRa.Services.Interfaces;
using MvvmHelpers;
using Plugin.Geolocator.Abstractions;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Task = System.Threading.Tasks.Task;
using Xamarin.Essentials;

#endregion

namespace obbeRa.ViewModels
{
    public class DispatcherChatPageViewModel : ViewModelBase
    {
        #region Private Members
        /// <summary>
        /// Channel used for every send, history load and read mark. It stays null until
        /// InitializeAsync takes it from the navigation parameters or falls back to the settings
        /// default.
        /// </summary>
        private string _channelId;
        /// <summary>
        /// Kept so Dispose can unsubscribe the location handler.
        /// </summary>
        private readonly SubscriptionToken locationUpdateToken;
        /// <summary>
        /// Kept so Dispose can unsubscribe the incoming-message handler.
        /// </summary>
        private readonly SubscriptionToken messageSubscriptionToken;
        private readonly INavigationService navigationService;
        private readonly IEventAggregator eventAggregator;
        private readonly IUserDialogs userDialogs;
        private readonly IPODHelpers podHelpers;
        private readonly IDeliveryDb database;
        private readonly IAppSettings appSettings;
        private readonly IInstrumentation instrumentation;
        private readonly ITwilioChatHelper chatHelper;
        private readonly IGpsManager gpsManager;
        private string _outgoingMessage;
        private double _currentSpeed;
        private ObservableRangeCollection<ChatMessage> _messageList;
        #endregion
        
        public DispatcherChatPageViewModel(INavigationService navigationService,
                                          IEventAggregator eventAggregator,
                                          IUserPrompts userPrompts,
                                          IUserDialogs userDialogs,
                                          IPODHelpers podHelpers,
                                          IDeliveryDb database,
                                          IAppSettings appSettings,
                                          IInstrumentation instrumentation,
                                          ITwilioChatHelper chatHelper,
                                          IGpsManager gpsManager)
        {
            this.gpsManager = gpsManager;
            this.chatHelper = chatHelper;
            this.instrumentation = instrumentation;
            this.appSettings = appSettings;
            this.database = database;
            this.podHelpers = podHelpers;
            this.userDialogs = userDialogs;
            this.userPrompts = userPrompts;
            this.eventAggregator = eventAggregator;
            this.navigationService = navigationService;
            MessageList = new ObservableRangeCollection<ChatMessage>();

            // The add is marshalled to the main thread because MessageList is bound to the view.
            // Incoming messages are appended as they arrive, with no trip or channel check, and
            // the channel is marked read while the page is open.
            messageSubscriptionToken =
                this.eventAggregator.GetEvent<ChatMessageReceivedEvent>().Subscribe(obj => MainThread.BeginInvokeOnMainThread(() => {
                                                                                        MessageList.Add(obj);
                    chatHelper.MarkMessagesRead(_channelId);
                }));

            // CurrentSpeed feeds CanSendMessage. SendCommand observes it, so the send button's
            // enabled state is re-checked on every location update.
            locationUpdateToken = this.eventAggregator.GetEvent<LocationUpdateEvent>().Subscribe(obj => {
                CurrentSpeed = obj.Speed;
            });

            // The can-execute check reruns whenever OutgoingMessage or CurrentSpeed changes.
            // Clearing the text after a send disables the command until new text is typed.
            SendCommand = new DelegateCommand(() =>
            {
                chatHelper.SendMessage(_channelId,OutgoingMessage,appSettings.TruckName,appSettings.TripCode);
                OutgoingMessage = String.Empty;
            },() => { return CanSendMessage; }).ObservesProperty(() => OutgoingMessage).ObservesProperty(() => CurrentSpeed);

            // Has no can-execute check, so sharing the location is not limited by speed or text.
            LocationCommand = new DelegateCommand(() =>
                                        {
                                            var loc = gpsManager.GetLastKnownLocation();
                                            // Coordinates use the invariant culture so the decimal
                                            // separator is always '.', giving "45.5" rather than
                                            // "45,5" under comma locales. The same point is used
                                            // for both the map centre and the marker.
                                            var url = $"https://image.maps.api.here.com/mia/1.6/mapview?app_id=YOUR_HERE_APP_ID&app_code=YOUR_HERE_APP_CODE&f=0&c={loc.Latitude.ToString(CultureInfo.InvariantCulture)},{loc.Longitude.ToString(CultureInfo.InvariantCulture)}&z=17&w=400&h=400&poi={loc.Latitude.ToString(CultureInfo.InvariantCulture)},{loc.Longitude.ToString(CultureInfo.InvariantCulture)}";
                                            chatHelper.SendMessage(_channelId, $"attach:{url}", appSettings.TruckName, appSettings.TripCode);
                                        });
        }

        #region Overrides

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);
            // TryGetValue writes _channelId directly through the out parameter. If the parameter
            // is absent, the settings default is used.
            if (!parameters.TryGetValue("channelId", out _channelId))
            {
                _channelId = appSettings.DispatcherChannelId;
            }
            // Seeds the speed so CanSendMessage is correct before the first location event
            // arrives.
            CurrentSpeed = gpsManager.GetLastKnownLocation().Speed;
            // Keeps messages for the current trip plus messages with no trip code. ReplaceRange
            // swaps the whole list in a single change notification.
            MessageList.ReplaceRange(chatHelper.GetChannelMessages(_channelId).Where(m => m.TripCode == appSettings.TripCode || String.IsNullOrEmpty(m.TripCode)));
            OutgoingMessage = String.Empty;
            // Tells other subscribers that unread messages were seen, and clears the stored
            // waiting flag.
            eventAggregator.GetEvent<MessagesReadEvent>().Publish();
            appSettings.MessagesWaiting = false;
        }

        #endregion

        #region Commands

        public ICommand SendCommand { get; private set; }
        public ICommand LocationCommand { get; private set; }

        #endregion

        #region Public Properties

        public string OutgoingMessage
        {
            get => _outgoingMessage;
            // The callback runs only when the value actually changes. CanSendMessage is computed,
            // so its change must be raised by hand.
            set => SetProperty(ref _outgoingMessage, value, () =>
            {
                RaisePropertyChanged(nameof(CanSendMessage));
            });
        }

        public double CurrentSpeed
        {
            get => _currentSpeed;
            set => SetProperty(ref _currentSpeed, value);
        }

        /// <summary>
        /// For example, the text "Hi" at speed 3.0 gives false, and the same text at speed 1.0
        /// gives true. Empty text gives false at any speed.
        /// </summary>
        public bool CanSendMessage => !String.IsNullOrEmpty(OutgoingMessage) && CurrentSpeed < 2.2352;

        #endregion
        
        #region View Bound Properties

        public ObservableRangeCollection<ChatMessage> MessageList
        {
            get => _messageList;
            set => SetProperty(ref _messageList, value);
        }

        #endregion
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            base.OnNavigatedFrom(parameters);
        }


        /// <summary>
        /// Unsubscribes so the aggregator stops calling this instance's handlers once the page is
        /// gone.
        /// </summary>
        public override void Dispose()
        {
            eventAggregator.GetEvent<ChatMessageReceivedEvent>().Unsubscribe(messageSubscriptionToken);
            eventAggregator.GetEvent<LocationUpdateEvent>().Unsubscribe(locationUpdateToken);
        }
    }
}
