/*
 * Bindable chat message whose author and date labels are rendered in the culture chosen in app
 * settings, falling back to the device's current culture. GetCultureInfo reads the injected
 * settings every time a label is built, so a changed AppCulture is picked up on the next read. The
 * setters for author, author name, priority, sent date and attachment URL raise change notices for
 * the derived label properties that depend on them.
 */
using Prism.Mvvm;
using System;
using obbeRa.Services.Interfaces;
using System.Globalization;
using obbeRa.Models.Resources;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Essentials;
using Humanizer;

namespace obbeRa.Models.ViewModels
{
    public class ChatMessage : BindableBase
    {
        public ChatMessage(IAppSettings settings)
        {
            this.settings = settings;
        }

        string _messageBody;
        public string MessageBody
        {
            get => _messageBody;
            set => SetProperty(ref _messageBody, value);
        }

        string _messageId;
        public string MessageId
        {
            get => _messageId;
            set => SetProperty(ref _messageId, value);
        }

        string _author;
        public string Author
        {
            get => _author;
            set => SetProperty(ref _author, value, () => RaisePropertyChanged(nameof(AuthorDisplay)));
        }

        string _authorName;
        public string AuthorName
        {
            get => _authorName;
            set => SetProperty(ref _authorName, value, () => RaisePropertyChanged(nameof(AuthorDisplay)));
        }

        /// <summary>
        /// Sets the resource culture before building the label. The LocalizedString delegate reads
        /// the priority and author name when it is evaluated, then picks the high-priority format
        /// or the normal author format.
        /// </summary>
        public LocalizedString AuthorDisplay
        {
            get
            {
                AppResources.Culture = GetCultureInfo();
                return new LocalizedString(() =>
                {
                    if (_messagePriority == ChatMessagePriority.High)
                    {
                        return string.Format(AppResources.ChatMessage_HighPriority, AuthorName);
                    }
                    else
                    {
                        return string.Format(AppResources.ChatMessage_Author, AuthorName);
                    }
                });
            }
        }

        string _channelId;
        public string ChannelId
        {
            get => _channelId;
            set => SetProperty(ref _channelId, value);
        }

        DateTimeOffset _dateSent;
        public DateTimeOffset DateSent
        {
            get => _dateSent;
            set => SetProperty(ref _dateSent, value, () => RaisePropertyChanged(nameof(DateSentDisplay)));
        }

        public string DateSentDisplay
        {
            get
            {
                // Humanizer turns the sent time into relative text in the chosen culture. The text
                // is computed on each read and gets a new change notice only when DateSent
                // changes.
                return DateSent.Humanize(culture: GetCultureInfo());
            }
        }

        ChatMessagePriority _messagePriority;
        public ChatMessagePriority MessagePriority
        {
            get => _messagePriority;
            set => SetProperty(ref _messagePriority, value, () => RaisePropertyChanged(nameof(AuthorDisplay)));
        }

        string _attachmentUrl;
        public string AttachmentUrl
        {
            get => _attachmentUrl;
            set => SetProperty(ref _attachmentUrl, value, () => RaisePropertyChanged(nameof(HasAttachement)));
        }

        /// <summary>
        /// True for any non-empty URL; the URL's content is not checked.
        /// </summary>
        public bool HasAttachement
        {
            get => !string.IsNullOrEmpty(_attachmentUrl);
        }

        bool _isIncoming;
        public bool IsIncoming
        {
            get => _isIncoming;
            set => SetProperty(ref _isIncoming, value);
        }

        string _tripCode;
        public string TripCode
        {
            get => _tripCode;
            set => SetProperty(ref _tripCode, value);
        }

        Location _position;
        public Location MessageLocation
        {
            get => _position;
            set => SetProperty(ref _position, value);
        }

        /// <summary>
        /// Returns the culture named by AppCulture when that name is non-empty, otherwise
        /// CultureInfo.CurrentCulture. An unknown culture name makes CultureInfo.GetCultureInfo
        /// throw CultureNotFoundException.
        /// </summary>
        private CultureInfo GetCultureInfo()
        {
            CultureInfo culture = CultureInfo.CurrentCulture;

            if (!string.IsNullOrEmpty(settings.AppCulture))
            {
                culture = CultureInfo.GetCultureInfo(settings.AppCulture);
            }

            return culture;
        }

        /// <summary>
        /// Supplied by the constructor and read on every label build, so a null settings object
        /// makes GetCultureInfo throw.
        /// </summary>
        readonly IAppSettings settings;
    }

}
