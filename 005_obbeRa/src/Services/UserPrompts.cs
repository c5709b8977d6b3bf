using System;
using System.Threading.Tasks;
using obbeRa.Services.Interfaces;
using Xamarin.Essentials;
using Prism.Mvvm;
using Acr.UserDialogs;
using System.Threading;
using System.Drawing;
using Humanizer;

namespace obbeRa.Services
{
	/// <summary>
	/// Holds the entered text and whether the user pressed OK; Text is only meaningful when Ok is
	/// true.
	/// </summary>
	public class UserPromptResult : IPromptResult
	{
		public string Text { get; set; }

		public bool Ok { get; set; }
	}

    /// <summary>
    /// centralized prompt class
    /// </summary>
    public class UserPrompts : IUserPrompts
    {
        private IUserDialogs _userDialogs;
        private INotificationSoundPlayer _sounds;
        public UserPrompts(IUserDialogs userDialogs, INotificationSoundPlayer sounds)
        {
            _userDialogs = userDialogs;
            _sounds = sounds;
			// Both feedback flags start on; callers turn them off per instance, and every prompt
			// method on this instance respects them.
			Vibrate = true;
			Sound = true;
        }

		/// <summary>
		/// Should the alert play sound if applicable?
		/// </summary>
		public Boolean Sound { get; set; }

		/// <summary>
		/// Should the alert vibrate for periods of time?
		/// </summary>
		public Boolean Vibrate { get; set; }

		/// <summary>
		/// Display an alert to the user
		/// </summary>
		/// <param name="message">Message</param>
		/// <param name="title">Optional - Title</param>
		/// <param name="okText">Optional - OK Text</param>
		/// <returns>IDisposable to cancel the dialog</returns>
		public IDisposable Alert(string message, string title = null, string okText = null)
        {
            // Vibration and sound fire before the dialog is requested, so the driver is alerted
            // even if the dialog call throws.
            if( this.Vibrate )
            {
                Vibration.Vibrate();
            }
            if( this.Sound )
            {
                _sounds.PlayNotificationSound();
            }
            return _userDialogs.Alert(message, title, okText);
        }

        /// <summary>
        /// Display an alert to the user asynchronously
        /// </summary>
        /// <param name="message">Message.</param>
        /// <param name="title">Optional - Title.</param>
        /// <param name="okText">Optional - OK Text.</param>
        /// <param name="cancelToken">Optional - Cancellation Token</param>
        /// <returns>Async task that completes when the alert is dismissed</returns>
        public Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null)
	    {
            if( this.Vibrate )
            {
                Vibration.Vibrate();
            }
            if( this.Sound )
            {
                _sounds.PlayNotificationSound();
            }
			// The returned task completes when the alert is dismissed or the token cancels it;
			// vibration and sound have already run either way.
			return _userDialogs.AlertAsync(message, title, okText, cancelToken);
        }


        /// <summary>
        /// Display a simple yes/no confirmation
        /// </summary>
        /// <returns>Async task containing the value of the user selection</returns>
        /// <param name="message">Message.</param>
        /// <param name="title">Optional - Title.</param>
        /// <param name="okText">Optional - OK Text.</param>
        /// <param name="cancelText">Optional - Cancel Text.</param>
        /// <param name="cancelToken">Optional - Cancellation Token</param>
        /// <returns>True if user option is yes/ok, false if no/cancel</returns>
        public Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null)
        {
            if( this.Vibrate )
            {
                Vibration.Vibrate();
            }
            if( this.Sound )
            {
                _sounds.PlayNotificationSound();
            }
            // Resolves true for the OK choice and false for cancel.
            return _userDialogs.ConfirmAsync(message, title, okText, cancelText, cancelToken);
        }

        /// <summary>
        /// DIsplay an input prompt... ok/cancel predicates can be used to intercept user replies
        /// </summary>
        /// <param name="message">Message.</param>
        /// <param name="title">Optional - Title</param>
        /// <param name="okText">Optional - OK Text.</param>
        /// <param name="cancelText">Optional - Cancel Text.</param>
        /// <param name="placeholder">Optional - Placeholder.</param>
        /// <param name="inputType">Optional - Input Type.</param>
        /// <param name="cancelToken">Optional - Cancellation Token</param>
        /// <returns>Async task containing the result .Text is filled if Ok... otherwise null/empty</returns>
        public async Task<IPromptResult> PromptAsync(string message, string title = null, string okText = null, string cancelText = null, string placeholder = "", int inputType = (int)InputType.Default, CancellationToken? cancelToken = null)
        {
            // Any value above the last InputType member (Url) or below zero becomes Default, so a
            // bad int from a caller still shows a plain text field instead of reaching the cast
            // below as an undefined enum.
            if (inputType > (int)InputType.Url || inputType < 0)
            {
                inputType = (int)InputType.Default;
            }
            if( this.Vibrate )
            {
                Vibration.Vibrate();
            }
            if( this.Sound )
            {
                _sounds.PlayNotificationSound();
            }
            // The library result is copied into a UserPromptResult so callers depend only on
            // IPromptResult, not on the Acr.UserDialogs result type.
            var p = await _userDialogs.PromptAsync(message, title, okText, cancelText, placeholder, (InputType)inputType, cancelToken);
            return new UserPromptResult()
            {
                Text = p.Text,
                Ok = p.Ok
            };
        }

        /// <summary>
        /// A toast is a short non-dismissable event that flashes on the mobile devices screen
        /// </summary>
        /// <param name="message">Message</param>
        /// <param name="timeout">Optional - Timeout</param>
        /// <param name="backgroundColor">Optional - Background Color.</param>
        /// <param name="textColor">Optional - Text Color.</param>
        public void Toast(string message, TimeSpan? timeout = null, Color? backgroundColor = null, Color? textColor = null)
        {
            if( this.Vibrate )
            {
                // Toasts vibrate for a fixed half second; the other prompts use the platform's
                // default vibration length.
                Vibration.Vibrate(TimeSpan.FromMilliseconds(500));
            }
            if( this.Sound )
            {
                _sounds.PlayNotificationSound();
            }
            var config = new ToastConfig(message)
            {
                Duration = timeout ?? TimeSpan.FromSeconds(3),
                BackgroundColor = backgroundColor,
                MessageTextColor = textColor
            };
            _userDialogs.Toast(config);
        }

        /// <summary>
        /// Asks for a barcode once the caller has set up the scanner options
        /// </summary>
        /// <returns>The code read, or null when cancelled</returns>
        public async Task<string> BarcodePrompt(string title, Func<ZXing.Mobile.MobileBarcodeScanningOptions, Task> configureOptions = null)
        {
            var options = BarcodeScanning.Components.BarcodeOptions.Create();
            if (configureOptions != null)
            {
                await configureOptions(options);
            }
            var p = await _userDialogs.PromptAsync(title, title);
            return p.Ok ? p.Text : null;
        }
    }
}
