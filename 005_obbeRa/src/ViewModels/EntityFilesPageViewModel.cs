/*
 * Lists the files attached to one parent record and opens the one the user picks. InitializeAsync
 * reads the parent's ref id, type and number from the navigation parameters and sets the page
 * title. OnNavigatedTo relies on that ref id: it fetches the file list from a web API, passing the
 * user's credentials in encrypted form, and fills FileList. It goes back a page when the list is
 * empty or any step fails. Picking an item opens an image in the browser by URL; any other file is
 * downloaded into the app cache and handed to the platform viewer.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using obbeRa.Models;
using obbeRa.Models.Exceptions;
using obbeRa.Resources;
using obbeRa.Services.Interfaces;
using MimeTypes;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Xamarin.Essentials;

namespace obbeRa.ViewModels {
	public class EntityFilesPageViewModel : ViewModelBase {
		private Guid _entityRefId;
		private string _entityType, _entityId;
		private ObservableCollection<EntityFile> _fileList;
		private readonly INavigationService navigationService;
		private readonly IAppSettings settings;
		private readonly IInstrumentation instrumentation;
		private readonly IEncryptDecrypt encryptor;
		private readonly ISolneRenAPI solneRenApi;
		private readonly IUserDialogs userDialogs;

		/// <summary>
		/// The fields start at the same defaults that InitializeAsync falls back to, so the title
		/// is sensible even when the parameters are missing.
		/// </summary>
		public EntityFilesPageViewModel(INavigationService navigationService, IAppSettings settings,
			IInstrumentation instrumentation, IEncryptDecrypt encryptor, ISolneRenAPI solneRenApi,
			IUserPrompts userPrompts, IUserDialogs userDialogs) {
			// Initialize properties
			_entityType = "Customer";
			_entityId = "N/A";
			_fileList = new ObservableCollection<EntityFile>();

			this.navigationService = navigationService;
			this.settings = settings;
			this.instrumentation = instrumentation;
			this.encryptor = encryptor;
			this.solneRenApi = solneRenApi;
			this.userPrompts = userPrompts;
			this.userDialogs = userDialogs;

			ListItemSelectedCommand = new DelegateCommand<object>(async (obj) => {
				if (obj is EntityFile file) {
					var wholeFileName = file.FileName + "." + file.FileType;

					// The MIME type is looked up from the extension alone, so "jpg" maps to
					// "image/jpeg" and opens by URL with nothing downloaded.
					if (MimeTypeMap.GetMimeType(file.FileType).StartsWith("image", StringComparison.InvariantCultureIgnoreCase)) {
						await Browser.OpenAsync(file.FileUrl);
					}
					else {
						using (var ld = userDialogs.Loading(AppResources.EntityFilesPage_DownloadingFileLoadingText + "...")) {
							try {
								var client = new HttpClient();

								var fileBytes = await client.GetByteArrayAsync(file.FileUrl);

								// The trailing separator is forced so the prefix test below can't
								// match a sibling folder: "/cache" becomes "/cache/", and
								// "/cache2/x.pdf" then fails the test.
								var cacheDirectory = Path.GetFullPath(FileSystem.CacheDirectory).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
								string fileName = Path.GetFullPath(Path.Combine(cacheDirectory, wholeFileName));

								// The combined path is checked after GetFullPath resolves it. A
								// name such as "../x.pdf" resolves outside the cache and throws
								// here; the catch below turns that into the load-error alert.
								if (!fileName.StartsWith(cacheDirectory, StringComparison.Ordinal)) {
									throw new InvalidOperationException("File name " + wholeFileName + " does not resolve inside the cache directory.");
								}

								await File.WriteAllBytesAsync(fileName, fileBytes);

								// The loading dialog is hidden before the external viewer opens so
								// it doesn't stay on screen behind it.
								ld.Hide();

								await Launcher.OpenAsync(new OpenFileRequest {
									File = new ReadOnlyFile(fileName)
								});
							}
							catch (Exception ex) {
								// The dialog is hidden first so the alert isn't stacked under the
								// loading overlay.
								ld.Hide();
								await this.userPrompts.AlertAsync(string.Format(AppResources.EntityFilesPage_DocumentLoadErrorAlertTextFormat, wholeFileName), AppResources.Global_Error);
								this.instrumentation.Error("Could not open document " + wholeFileName + ".", ex, "MOBILE");
							}
						}
					}
				}
			});

			CloseFileDetailsCommand = new DelegateCommand(() => {
				// Clearing the flag hides the details popup that the view binds to
				// ShowFileDetailsPopup.
				this.ShowFileDetailsPopup = false;
			});
		}

		public event EventHandler<DataEventArgs<Guid>> NavigatingTo;

		#region Overrides

		public override async Task InitializeAsync(INavigationParameters parameters) {
			await base.InitializeAsync(parameters);

			// A missing parent ref id is fatal because the file query needs it; the type and
			// number have defaults.
			if (!parameters.TryGetValue<Guid>("parentRefId", out var refId)) {
				throw new NavigationParameterException("parentRefId", "Parameter 'parentRefId' missing");
			}
			this._entityRefId = refId;

			// The out argument overwrites the field even when the key is absent, so the default is
			// put back on failure.
			if (!parameters.TryGetValue<string>("parentType", out this._entityType)) {
				this._entityType = "Customer";
			}

			if (!parameters.TryGetValue<string>("parentNumber", out this._entityId)) {
				this._entityId = "N/A";
			}

			this.Title = string.Format(AppResources.EntityFilesPage_Title, this._entityType, this._entityId);
		}

		public override async void OnNavigatedTo(INavigationParameters parameters) {
			base.OnNavigatedTo(parameters);

			// The credentials are serialized as JSON with keys u, p and c, encrypted, then
			// URL-encoded so the result can travel as the auth query value.
			var userPass = new { u = this.settings.UserName, p = this.settings.Password, c = this.settings.CompanyCode };
			var encodedAuth = WebUtility.UrlEncode(this.encryptor.Encrypt(JsonConvert.SerializeObject(userPass), "ENCRYPTION_KEY_PLACEHOLDER"));

			// Show modal wait dialog...
			using (var ld = this.userDialogs.Loading(AppResources.EntityFilesPage_LoadingImagesMessage + "...")) {
				try {
					var raptorApiString = this.solneRenApi.BuildRaptorApiString();

					// Fetch images for current entity...
					var requestUri = string.Format("{0}/WebApi/files/getimagesforparent?refId={1}&auth={2}", raptorApiString, this._entityRefId, encodedAuth);

					var httpClient = new HttpClient();
					var response = await httpClient.GetAsync(requestUri);

					// A non-success status throws here and lands in the outer catch, which reports
					// the site as not responding.
					response.EnsureSuccessStatusCode();

					// Map response to strongly typed model...
					var json = await response.Content.ReadAsStringAsync();

					// The inner try separates bad response content from network failure:
					// unparsable JSON, or a null list that the collection constructor rejects,
					// gives the image-fetch error instead.
					try {
						var fileList = JsonConvert.DeserializeObject<List<EntityFile>>(json);

						FileList = new ObservableCollection<EntityFile>(fileList);

						// A valid but empty list is not treated as an error: the user is told
						// there are no files and sent back.
						if (FileList.Count == 0) {
							// Show no images alert...
							await this.userPrompts.AlertAsync(string.Format(AppResources.EntityFilesPage_NoImagesAlertText, this._entityType, this._entityId));
							await this.navigationService.GoBackAsync();
						}
					}
					catch (Exception ex) {
						// Show images service error alert...
						await this.userPrompts.AlertAsync(string.Format(AppResources.EntityFilesPage_ImageFetchErrorAlertText, this._entityType, this._entityId));
						this.instrumentation.Error("There was an error getting images for " + this._entityType + " " + this._entityId + ": " + ex.Message, null, "MOBILE", this._entityRefId, this._entityType);

						await this.navigationService.GoBackAsync();
					}
				}
				catch (Exception ex) {
					// Show website down error alert...
					this.instrumentation.Error("Error getting customer images", ex, "MOBILE", this._entityRefId, this._entityType);
					await this.userPrompts.AlertAsync(AppResources.EntityFilesPage_WebsiteNotRespondingAlertText);
					await this.navigationService.GoBackAsync();
				}
			}
		}

		#endregion

		#region Properties

		/// <summary>
		/// The whole collection is replaced on each load, so the setter's change notification is
		/// what refreshes the bound list.
		/// </summary>
		public ObservableCollection<EntityFile> FileList {
			get => _fileList;
			set => SetProperty(ref _fileList, value);
		}

		private EntityFile _selectedFile;
		public EntityFile SelectedFile {
			get => _selectedFile;
			set => SetProperty(ref _selectedFile, value);
		}

		private bool _showFileDetailsPopup;
		public bool ShowFileDetailsPopup {
			get => _showFileDetailsPopup;
			set => SetProperty(ref _showFileDetailsPopup, value);
		}
		#endregion

		#region Commands

		public ICommand ListItemSelectedCommand { get; private set; }

		public ICommand CloseFileDetailsCommand { get; private set; }
		#endregion

		#region IDisposible implementation

		public override void Dispose() {
		}

		#endregion
	}
}
