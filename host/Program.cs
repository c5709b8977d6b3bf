// The host's part of the Android head (MainActivity) for a run on this machine with no screen: it starts the
// app as Forms starts it, prints each page, dialog, toast and loading text, and reads dialog answers from
// standard input.
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace obbeRa.Host
{
    public static class Program
    {
        // MessagingCenter holds its subscribers weakly: the dialogs' subscriber lives as long as the run.
        private static readonly object subscriber = new object();

        public static int Main(string[] args)
        {
            // Forms is set up with the host's main thread before any page exists, so App is built
            // only after Init.
            var mainThread = new MainThread();
            HostForms.Init(mainThread);
            UserDialogs.Shown = text => Console.WriteLine(text);
            Xamarin.Essentials.Launcher.Requested = target => Console.WriteLine($"open: {target}");
            AnswerDialogsFromConsole();

            var watcher = new PageWatcher();
            watcher.Shown += page => Console.WriteLine($"page: {page.GetType().Name} \"{page.Title}\"");
            // App is built and started on the main thread, where its pages and their bindings
            // live.
            mainThread.Invoke(() =>
            {
                var app = new App(new HostInitializer());
                watcher.Watch(app);
                app.SendStart();
            });

            var stop = new CancellationTokenSource();
            Console.CancelKeyPress += (sender, e) =>
            {
                // Without this, Ctrl+C would kill the process. Setting Cancel lets Run return, so
                // Main ends with 0.
                e.Cancel = true;
                stop.Cancel();
            };
            mainThread.Run(stop.Token);
            return 0;
        }

        private static void AnswerDialogsFromConsole()
        {
            MessagingCenter.Subscribe<Page, AlertArguments>(subscriber, Page.AlertSignalName, async (page, alert) =>
            {
                Console.WriteLine($"alert: {alert.Title}: {alert.Message} [{string.Join("/", new[] { alert.Accept, alert.Cancel }.Where(b => !string.IsNullOrEmpty(b)))}]");
                var answer = await ReadAnswer();
                // An alert with no Cancel button always answers true. Otherwise the answer is true
                // for the Accept text in any case, or for "y". For OK/Cancel, "ok" gives true and
                // an empty line gives false.
                alert.SetResult(string.IsNullOrEmpty(alert.Cancel) || string.Equals(answer, alert.Accept, StringComparison.OrdinalIgnoreCase) || answer == "y");
            });
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(subscriber, Page.ActionSheetSignalName, async (page, sheet) =>
            {
                // Numbered from 1 in this order: the sheet's buttons, then Destruction, then
                // Cancel. Null buttons are left out.
                var buttons = sheet.Buttons.Concat(new[] { sheet.Destruction, sheet.Cancel }).Where(b => b != null).ToList();
                Console.WriteLine($"choose: {sheet.Title}: {string.Join(" | ", buttons.Select((b, i) => $"{i + 1}. {b}"))}");
                var answer = await ReadAnswer();
                // An in-range number picks by position, then the exact text is tried, else Cancel,
                // which may be null. With A, B, Cancel, "2" gives B, while "0" or "x" gives
                // Cancel.
                sheet.SetResult(int.TryParse(answer, out var index) && index > 0 && index <= buttons.Count ? buttons[index - 1] : buttons.FirstOrDefault(b => b == answer) ?? sheet.Cancel);
            });
            MessagingCenter.Subscribe<Page, PromptArguments>(subscriber, Page.PromptSignalName, async (page, prompt) =>
            {
                Console.WriteLine($"prompt: {prompt.Title}: {prompt.Message} [{prompt.InitialValue}]");
                // At the end of standard input ReadLine gives null, and that null becomes the
                // prompt's answer.
                prompt.SetResult(await ReadAnswer());
            });
        }

        /// <summary>
        /// Task.Run keeps the blocking read off the main thread, so the app keeps running while it
        /// waits.
        /// </summary>
        private static Task<string> ReadAnswer() => Task.Run(() => Console.ReadLine());
    }
}
