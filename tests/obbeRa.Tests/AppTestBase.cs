using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Resources;
using System.Threading;
using System.Threading.Tasks;
using obbeRa.Host;
using obbeRa.Services.Interfaces;
using Unity;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

namespace obbeRa.Tests
{
    /// <summary>
    /// The App started as the host starts it, through HostInitializer, with its data in a temp folder.
    /// Each dialog is logged ("title: message") and answered by the test class's handlers; each page
    /// shown is logged by its type name.
    /// </summary>
    public abstract class AppTestBase : IDisposable
    {
        protected static readonly ResourceManager texts = new ResourceManager("obbeRa.Resources.AppResources", typeof(App).Assembly);
        readonly string previousFolder = Environment.GetEnvironmentVariable("OBBERA_DATA");
        readonly List<string> dialogs = new List<string>();
        readonly List<string> shown = new List<string>();
        protected readonly MainThread mainThread = StartMainThread();
        protected readonly PageWatcher watcher = new PageWatcher();
        protected readonly App app;
        protected readonly IDeliveryDb db;
        protected Func<AlertArguments, bool> answerAlert = alert => true;
        protected Func<ActionSheetArguments, string> answerSheet = sheet => sheet.Cancel;
        protected Func<PromptArguments, string> answerPrompt = prompt => null;

        protected AppTestBase()
        {
            Environment.SetEnvironmentVariable("OBBERA_DATA", Path.Combine(Path.GetTempPath(), "obbeRa-app-" + Guid.NewGuid().ToString("N")));
            HostForms.Init(mainThread);
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, alert) =>
            {
                Log(dialogs, $"{alert.Title}: {alert.Message}");
                alert.SetResult(answerAlert(alert));
            });
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (page, sheet) =>
            {
                Log(dialogs, $"{sheet.Title}: {string.Join(", ", sheet.Buttons)}");
                sheet.SetResult(answerSheet(sheet));
            });
            MessagingCenter.Subscribe<Page, PromptArguments>(this, Page.PromptSignalName, (page, prompt) =>
            {
                Log(dialogs, $"{prompt.Title}: {prompt.Message}");
                prompt.SetResult(answerPrompt(prompt));
            });
            watcher.Shown += page => Log(shown, page.GetType().Name);
            app = mainThread.Run(() =>
            {
                var started = new App(new HostInitializer());
                watcher.Watch(started);
                started.SendStart();
                return Task.FromResult(started);
            });
            db = App.IocContainer.Resolve<IDeliveryDb>();
        }

        public virtual void Dispose()
        {
            // The database connection is static: this app's background sync stops before the next test's app opens its own.
            App.IocContainer.Resolve<ISyncManager>().Stop();
            MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName);
            MessagingCenter.Unsubscribe<Page, PromptArguments>(this, Page.PromptSignalName);
            Environment.SetEnvironmentVariable("OBBERA_DATA", previousFolder);
        }

        // The host's main thread, kept running past an exception: work an earlier test's app left queued on its
        // own main thread may still run, and throw, once this test's app has replaced it.
        static MainThread StartMainThread()
        {
            var mainThread = new MainThread();
            new Thread(() =>
            {
                while (true)
                {
                    try
                    {
                        mainThread.Run(CancellationToken.None);
                    }
                    catch (Exception ex)
                    {
                        Console.Error.WriteLine($"main thread: {ex.GetBaseException().Message}");
                    }
                }
            }) { IsBackground = true, Name = "main" }.Start();
            return mainThread;
        }

        static void Log(List<string> log, string text)
        {
            lock (log) log.Add(text);
        }

        protected List<string> Dialogs()
        {
            lock (dialogs) return dialogs.ToList();
        }

        protected List<string> Shown()
        {
            lock (shown) return shown.ToList();
        }

        protected void ClearLogs()
        {
            lock (dialogs) dialogs.Clear();
            lock (shown) shown.Clear();
        }

        // The element and every element under it, as the page lays them out.
        protected static IEnumerable<Element> Descendants(Element element) =>
            new[] { element }.Concat(((IElementController)element).LogicalChildren.SelectMany(Descendants));

        protected static void WaitFor(Func<bool> condition, string what = "the app")
        {
            var deadline = DateTime.UtcNow.AddSeconds(60);
            while (!condition())
            {
                Assert.True(DateTime.UtcNow < deadline, "Timed out waiting for " + what);
                Thread.Sleep(50);
            }
        }
    }
}
