/*
 * Declares the user dialog surface: alerts, confirmations, text prompts, toasts and barcode
 * scanning, plus Vibrate and Sound flags. IPromptResult carries the entered text and whether OK
 * was chosen.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace obbeRa.Services.Interfaces
{
    public interface IUserPrompts
    {
        bool Vibrate { get; set; }
        bool Sound { get; set; }
        /// <summary>
        /// The synchronous Alert hands back an IDisposable handle, unlike AlertAsync, which is
        /// awaited.
        /// </summary>
        IDisposable Alert(string message, string title = null, string okText = null);
        Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null);
        Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null);
        /// <summary>
        /// inputType is a plain int whose meaning is set by the implementation.
        /// </summary>
        Task<IPromptResult> PromptAsync(string message, string title = null, string okText = null, string cancelText = null, string placeholder = "", int inputType = 0, CancellationToken? cancelToken = null);
        /// <summary>
        /// The toast colors use System.Drawing, not Xamarin.Forms.
        /// </summary>
        void Toast(string message, TimeSpan? timeout = null, System.Drawing.Color? backgroundColor = default, System.Drawing.Color? textColor = default);
        /// <summary>
        /// Reads a barcode with scanner options the caller sets up; null when cancelled.
        /// </summary>
        Task<string> BarcodePrompt(string title, Func<ZXing.Mobile.MobileBarcodeScanningOptions, Task> configureOptions = null);
    }

    public interface IPromptResult
    {
        string Text { get; }
        bool Ok { get; }
    }
}
