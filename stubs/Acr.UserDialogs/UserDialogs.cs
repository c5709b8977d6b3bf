// Stand-in for Acr.UserDialogs' IUserDialogs: dialogs are Xamarin.Forms' own requests on the top page, answered by the host; loading texts and toasts go to UserDialogs.Shown.
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Acr.UserDialogs
{
    public interface IProgressDialog : IDisposable
    {
        string Title { get; set; }
        int PercentComplete { get; set; }
        bool IsShowing { get; }
        void Show();
        void Hide();
    }

    public interface IUserDialogs
    {
        IDisposable Alert(string message, string title = null, string okText = null);
        Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null);
        Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null);
        Task<bool> ConfirmAsync(ConfirmConfig config, CancellationToken? cancelToken = null);
        Task<string> ActionSheetAsync(string title, string cancel, string destructive, CancellationToken? cancelToken = null, params string[] buttons);
        IDisposable ActionSheet(ActionSheetConfig config);
        Task<PromptResult> PromptAsync(string message, string title = null, string okText = null, string cancelText = null, string placeholder = "", InputType inputType = InputType.Default, CancellationToken? cancelToken = null);
        Task<PromptResult> PromptAsync(PromptConfig config, CancellationToken? cancelToken = null);
        IDisposable Prompt(PromptConfig config);
        Task<DatePromptResult> DatePromptAsync(string title = null, DateTime? selectedDate = null, CancellationToken? cancelToken = null);
        IProgressDialog Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true, MaskType? maskType = null);
        IProgressDialog Progress(string title = null, Action onCancel = null, string cancelText = null, bool show = true, MaskType? maskType = null);
        IProgressDialog Progress(ProgressDialogConfig config);
        void ShowLoading(string title = null, MaskType? maskType = null);
        void HideLoading();
        IDisposable Toast(string title, TimeSpan? dismissTimer = null);
        IDisposable Toast(ToastConfig cfg);
    }

    public class UserDialogs : IUserDialogs
    {
        public static IUserDialogs Instance { get; set; } = new UserDialogs();

        // Where the host takes each loading text and toast ("Loading: ...", "Toast: ...").
        public static Action<string> Shown { get; set; }

        // The loading indicator shown last; HideLoading hides it, as the one indicator of the screen.
        static IProgressDialog current;

        public IDisposable Alert(string message, string title = null, string okText = null)
        {
            var dismissal = new Dismissal();
            Answer(OnPage(page => page.DisplayAlert(title, message, null, okText ?? "Ok")), dismissal, null);
            return dismissal;
        }

        public Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null) =>
            Cancellable(OnPage(page => page.DisplayAlert(title, message, null, okText ?? "Ok")), cancelToken);

        public Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null) =>
            ConfirmAsync(new ConfirmConfig { Message = message, Title = title, OkText = okText ?? "Ok", CancelText = cancelText ?? "Cancel" }, cancelToken);

        public Task<bool> ConfirmAsync(ConfirmConfig config, CancellationToken? cancelToken = null) =>
            Cancellable(OnPage(page => page.DisplayAlert(config.Title, config.Message, config.OkText, config.CancelText)), cancelToken);

        public async Task<string> ActionSheetAsync(string title, string cancel, string destructive, CancellationToken? cancelToken = null, params string[] buttons) =>
            await Cancellable(OnPage(page => page.DisplayActionSheet(title, cancel, destructive, buttons)), cancelToken) ?? cancel;

        public IDisposable ActionSheet(ActionSheetConfig config)
        {
            var dismissal = new Dismissal();
            var title = string.Join("\n", new[] { config.Title, config.Message }.Where(text => !string.IsNullOrEmpty(text)));
            Answer(ActionSheetAsync(title, config.Cancel?.Text, null, null, config.Options.Select(option => option.Text).ToArray()), dismissal,
                choice => (config.Options.FirstOrDefault(option => option.Text == choice) ?? config.Cancel)?.Action?.Invoke());
            return dismissal;
        }

        public Task<PromptResult> PromptAsync(string message, string title = null, string okText = null, string cancelText = null, string placeholder = "", InputType inputType = InputType.Default, CancellationToken? cancelToken = null) =>
            PromptAsync(new PromptConfig { Message = message, Title = title, OkText = okText ?? "Ok", CancelText = cancelText ?? "Cancel", Placeholder = placeholder, InputType = inputType }, cancelToken);

        public async Task<PromptResult> PromptAsync(PromptConfig config, CancellationToken? cancelToken = null)
        {
            var keyboard = config.InputType == InputType.Number || config.InputType == InputType.DecimalNumber ? Keyboard.Numeric
                : config.InputType == InputType.Url ? Keyboard.Url : Keyboard.Default;
            var text = await Cancellable(OnPage(page => page.DisplayPromptAsync(config.Title, config.Message, config.OkText,
                config.IsCancellable ? config.CancelText : null, config.Placeholder, config.MaxLength ?? -1, keyboard, config.Text ?? "")), cancelToken);
            return new PromptResult(text != null, text ?? "");
        }

        public IDisposable Prompt(PromptConfig config)
        {
            var dismissal = new Dismissal();
            Answer(PromptAsync(config), dismissal, config.OnAction);
            return dismissal;
        }

        public async Task<DatePromptResult> DatePromptAsync(string title = null, DateTime? selectedDate = null, CancellationToken? cancelToken = null)
        {
            var date = selectedDate ?? DateTime.Today;
            // A typed date replaces Acr.UserDialogs' date picker. Text that does not parse, or a
            // cancel, gives Ok false and the starting date.
            var text = await Cancellable(OnPage(page => page.DisplayPromptAsync(title, null, initialValue: date.ToString("d"))), cancelToken);
            var ok = DateTime.TryParse(text, out var answer);
            return new DatePromptResult(ok, ok ? answer : date);
        }

        /// <summary>
        /// onCancel, cancelText and maskType are ignored here. In Acr.UserDialogs they give the
        /// dialog a cancel button and a mask.
        /// </summary>
        public IProgressDialog Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true, MaskType? maskType = null) =>
            Open(new ProgressDialogConfig { Title = title }, show);

        public IProgressDialog Progress(string title = null, Action onCancel = null, string cancelText = null, bool show = true, MaskType? maskType = null) =>
            Open(new ProgressDialogConfig { Title = title, IsDeterministic = true }, show);

        public IProgressDialog Progress(ProgressDialogConfig config) => Open(config, true);

        public void ShowLoading(string title = null, MaskType? maskType = null) => Loading(title);

        public void HideLoading() => current?.Hide();

        public IDisposable Toast(string title, TimeSpan? dismissTimer = null) => Toast(new ToastConfig(title).SetDuration(dismissTimer));

        /// <summary>
        /// Duration, colours, position and action are ignored, and the toast is only printed,
        /// unlike Acr.UserDialogs, which shows it for Duration with its action.
        /// </summary>
        public IDisposable Toast(ToastConfig cfg)
        {
            Shown?.Invoke("Toast: " + cfg.Message);
            return new Dismissal();
        }

        static IProgressDialog Open(ProgressDialogConfig config, bool show)
        {
            var dialog = new ProgressDialog(config.Title, config.IsDeterministic);
            if (show)
            {
                dialog.Show();
            }
            return dialog;
        }

        static Page TopPage()
        {
            var page = Application.Current.MainPage;
            page = page.Navigation.ModalStack.LastOrDefault() ?? page;
            while (page is IPageContainer<Page> container && container.CurrentPage != null)
            {
                page = container.CurrentPage;
            }
            return page;
        }

        static Task<T> OnPage<T>(Func<Page, Task<T>> request) => Device.InvokeOnMainThreadAsync(() => request(TopPage()));

        /// <summary>
        /// Cancelling ends only the returned task: the page's dialog stays open and its answer is
        /// dropped. Acr.UserDialogs closes the dialog.
        /// </summary>
        static Task<T> Cancellable<T>(Task<T> task, CancellationToken? cancelToken)
        {
            if (cancelToken == null)
            {
                return task;
            }
            var cancelled = new TaskCompletionSource<T>();
            cancelToken.Value.Register(() => cancelled.TrySetCanceled());
            return Task.WhenAny(task, cancelled.Task).Unwrap();
        }

        // Runs a callback-form dialog's action with the answer, unless the dialog was disposed first.
        static async void Answer<T>(Task<T> dialog, Dismissal dismissal, Action<T> action)
        {
            var answer = await dialog;
            if (!dismissal.IsDisposed)
            {
                action?.Invoke(answer);
            }
        }

        class Dismissal : IDisposable
        {
            public bool IsDisposed { get; private set; }

            public void Dispose() => IsDisposed = true;
        }

        class ProgressDialog : IProgressDialog
        {
            readonly bool isDeterministic;
            string title;
            int percentComplete;

            public ProgressDialog(string title, bool isDeterministic)
            {
                this.title = title;
                this.isDeterministic = isDeterministic;
            }

            public string Title { get => title; set { title = value; Report(); } }
            public int PercentComplete { get => percentComplete; set { percentComplete = value; Report(); } }
            public bool IsShowing { get; private set; }

            public void Show()
            {
                IsShowing = true;
                current = this;
                Report();
            }

            public void Hide() => IsShowing = false;

            public void Dispose() => Hide();

            void Report()
            {
                if (IsShowing)
                {
                    Shown?.Invoke("Loading: " + (isDeterministic ? $"{title} {percentComplete}%" : title));
                }
            }
        }
    }
}
