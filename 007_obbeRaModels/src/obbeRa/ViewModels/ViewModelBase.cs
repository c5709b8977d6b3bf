#nullable enable
using System;
using System.Threading.Tasks;
using obbeRa.Extensions;
using obbeRa.Models.Interfaces;
using Prism.Navigation;
using Prism.Mvvm;

namespace obbeRa.ViewModels
{
    /// <summary>
    /// Common base class for view models.
    /// </summary>
    public abstract class ViewModelBase : BindableBase, INavigationAware, INavigatedAware, IInitializeAsync, IDisposable
    {
        protected bool _isBusy;

        protected string? _title;

        protected obbeRa.Services.Interfaces.IUserPrompts userPrompts;

        /// <summary>
        /// Called to dispose of the view model.
        /// </summary>
        public abstract void Dispose();

        /// <summary>
        /// Initializes the view model.
        /// </summary>
        protected ViewModelBase()
        {
        }

        /// <summary>
        /// Gets or sets the flag that indicates if the view model is busy.
        /// </summary>
        /// <value><c>true</c> if is busy; otherwise, <c>false</c>.</value>
        public bool IsBusy
        {
            get => _isBusy;
            // SetProperty invokes RaisePropertyChanges only when the value actually changes, so
            // setting IsBusy to its current value triggers nothing.
            set => SetProperty(ref _isBusy, value, RaisePropertyChanges);
        }

        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        public string? Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        public virtual void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        public virtual void OnNavigatedTo(INavigationParameters parameters)
        {
        }

        /// <summary>
        /// The base does no work and completes at once; overrides supply any async setup.
        /// </summary>
        public virtual Task InitializeAsync(INavigationParameters parameters) => Task.CompletedTask;

        public virtual Task Close() => Task.CompletedTask;

        /// <summary>
        /// Hook run after each IsBusy change so derived models can raise notifications for
        /// dependent properties. The base does nothing.
        /// </summary>
        public virtual void RaisePropertyChanges()
        {

        }

        /// <summary>
        /// The base returns a new, empty dictionary on every call, so overrides can add entries
        /// freely.
        /// </summary>
        protected virtual System.Collections.Generic.Dictionary<string, string> BuildErrorContext()
        {
            var ctx = new System.Collections.Generic.Dictionary<string, string> { };

            return ctx;
        }
    }
}
