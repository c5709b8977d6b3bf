/*
 * Backs a terms-of-service page. It builds the page's URL from the stored server address and
 * company code, and keeps the terms version passed in by navigation. The user can continue only
 * after accepting the terms and only when content is present. On arrival, a missing company code
 * or server URL sends the user to SettingsPage. Confirming saves the version to settings. A
 * logged-in user then has GPS and sync started in the background and goes to the main page, while
 * anyone else goes to the login page. If navigation fails, an alert names the target page.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using obbeRa.Resources;
using obbeRa.Services.Interfaces;
using Prism.Commands;
using Prism.Navigation;

namespace obbeRa.ViewModels
{
    public class TermsOfServicePageViewModel : ViewModelBase
    {
        /// <summary>
        /// Set only from the termsOfServiceVersion navigation parameter, so it stays null when that
        /// parameter is absent, and OkCommandHandler then stores that null.
        /// </summary>
        private string _termsOfServiceVersion;
        private readonly IAppSettings settings;
        private readonly ISyncManager syncManager;
        private readonly IGpsManager gpsManager;
        private readonly ISolneRenAPI api;
        private readonly INavigationService navigationService;
        /// <summary>
        /// Replaced in InitializeAsync by an address built from the server URL and company code.
        /// </summary>
        private string _termsOfServiceUrl = "https://www.vendor.example";
        public string TermsOfServiceUrl
        {
            get { return _termsOfServiceUrl; }
            set { SetProperty(ref _termsOfServiceUrl, value); }
        }

        private bool _accepted;
        public bool Accepted
        {
            get { return _accepted; }
            set { SetProperty(ref _accepted, value); }
        }

        private bool _hasContent;
        public bool HasContent
        {
            get { return _hasContent; }
            set { SetProperty(ref _hasContent, value); }
        }

        public ICommand OkCommand { get; private set; }

        async Task OkCommandHandler()
        {
            // The version is saved before navigating, so it is kept even if the navigation below
            // fails.
            settings.TermsOfServiceVersion = _termsOfServiceVersion;

            var nextPage = "";

            if (settings.IsLoggedIn)
            {
                nextPage = "Main";
                // Not awaited, so navigation to the main page goes ahead while GPS and sync start
                // on a worker thread.
                Task.Run(() =>
                {
                    gpsManager.Start();
                    syncManager.Start();
                });

                // The leading slash makes this an absolute navigation that replaces the current
                // stack, and the main page receives goodLogin set to true.
                var navResult = await navigationService.NavigateAsync(
                    "/NavigationPage/MainPage",
                    new NavigationParameters
                    {
                        { "goodLogin", true }
                    }
                );

                if (!navResult.Success)
                    await userPrompts.AlertAsync(string.Format(AppResources.Global_GenericPageLoadError, nextPage), AppResources.Global_NavigationErrorTitle);
            }
            else
            {
                nextPage = "Login";
                var navResult = await navigationService.NavigateAsync("/NavigationPage/LoginPage");
                if (!navResult.Success)
                    await userPrompts.AlertAsync(string.Format(AppResources.Global_GenericPageLoadError, nextPage), AppResources.Global_NavigationErrorTitle);
            }
        }

        public TermsOfServicePageViewModel(IAppSettings settings, ISyncManager syncManager, IUserPrompts userPrompts, IGpsManager gpsManager, ISolneRenAPI api, INavigationService navigationService)
        {
            this.userPrompts = userPrompts;
            this.navigationService = navigationService;
            this.api = api;
            this.gpsManager = gpsManager;
            this.syncManager = syncManager;
            this.settings = settings;

            // ObservesProperty re-checks the can-execute condition whenever Accepted or HasContent
            // changes, so the command turns on only when both are true.
            OkCommand = new DelegateCommand(async () => await OkCommandHandler(), () => Accepted && HasContent)
                .ObservesProperty(() => Accepted)
                .ObservesProperty(() => HasContent);
        }

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);

            IsBusy = true;
            // With a CompanyCode of ABC the address ends in /termsofservice.aspx?companyCode=ABC,
            // and the code is inserted without URL encoding.
            TermsOfServiceUrl = $"{api.BuildBaseUrlString(settings.ServerURL)}/termsofservice.aspx?companyCode={settings.CompanyCode}";
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            if (parameters.ContainsKey("termsOfServiceVersion"))
            {
                _termsOfServiceVersion = parameters["termsOfServiceVersion"].ToString();
            }

            // This check runs on every arrival at the page, so it keeps redirecting to
            // SettingsPage until both settings are filled in.
            if (string.IsNullOrEmpty(settings.CompanyCode) || string.IsNullOrEmpty(settings.ServerURL))
            {
                navigationService.NavigateAsync("SettingsPage", useModalNavigation: false);
            }
        }

        public override void Dispose()
        {
        }
    }
}
