/*
 * Shows an order's summary as HTML. On OK, it sends the order to PaymentPage when
 * Order.IsRequiredCod is set, and to CompleteOrderPage otherwise. The order arrives as the "order"
 * navigation parameter in InitializeAsync. InitializeAsync must run before OnNavigatedTo, which
 * builds the HTML from that order under a loading dialog. Navigation failures are shown to the
 * user and logged against the order reference.
 */
using Acr.UserDialogs;
using obbeRa.Models.DataModel;
using obbeRa.Models.Exceptions;
using obbeRa.Resources;
using obbeRa.Services.Interfaces;
using Prism.Commands;
using Prism.Navigation;
using System;
using System.Windows.Input;
using System.Threading.Tasks;

namespace obbeRa.ViewModels
{
	public class OrderSummaryPageViewModel : ViewModelBase
	{
		private Order _order;
		private readonly INavigationService navigationService;
		private readonly IPrintingHelpers printingHelpers;
		private readonly IInstrumentation instrumentation;
		private readonly IUserDialogs userDialogs;
		private readonly IDeliveryDb database;
		
		private string _summaryHtml;

		public OrderSummaryPageViewModel(INavigationService navigationService,
			IPrintingHelpers printingHelpers, IUserPrompts userPrompts, IInstrumentation instrumentation,
			IUserDialogs userDialogs, IDeliveryDb database)
		{
			this.userPrompts = userPrompts;
			this.instrumentation = instrumentation;
			this.userDialogs = userDialogs;
			this.database = database;
			this.printingHelpers = printingHelpers;
			this.navigationService = navigationService;
			
			// OK runs HandleOkCommand asynchronously. Order must already be set by
			// InitializeAsync, because the IsRequiredCod check reads it directly.
			OkCommand = new DelegateCommand(async () => await HandleOkCommand());
		}

		private async Task HandleOkCommand()
		{
			// This label appears in the error alert. It is switched to the payment page wording
			// when the PaymentPage branch is taken.
			var navigationName = "complete order page";
			INavigationResult result;
			if (Order.IsRequiredCod)
			{
				result = await navigationService.NavigateAsync($"PaymentPage", new NavigationParameters { {"order", Order } }, false, true);
				navigationName = "payment page";
			}
			else
			{
				result = await navigationService.NavigateAsync($"CompleteOrderPage", new NavigationParameters { { "order", Order } }, false, true);
			}

			// A failed result carries an exception. Its message goes into the user alert, and its
			// full text and object are logged with the order reference.
			if (!result.Success)
			{
				await userPrompts.AlertAsync(string.Format(AppResources.Global_GenericNavigationErrorFormat, navigationName, result.Exception.Message), AppResources.Global_NavigationErrorTitle);
				instrumentation.Error(string.Format("Error navigating to complete order page: {0}", result.Exception), result.Exception, "MOBILE", Order.OrderRefId, "Order");
			}
		}
		
		public override async Task InitializeAsync(INavigationParameters parameters)
		{
			await base.InitializeAsync(parameters);
			// A missing "order" parameter throws here, so the later members rely on Order being
			// set.
			if (!parameters.TryGetValue("order", out Order order))
			{
				throw new NavigationParameterException("order",
					string.Format(AppResources.Global_GenericParameterMissingFormat, "order"));

			}

			this.Order = order;
			Title = string.Format(AppResources.OrderSummaryPage_TitleFormat, Order.OrderNo);
		}

		public override void OnNavigatedTo(INavigationParameters parameters)
		{
			base.OnNavigatedTo(parameters);
			
			// The using declaration keeps the loading dialog open until the method returns, which
			// covers the synchronous HTML generation below.
			using var progress = userDialogs.Loading(AppResources.OrderSummaryPage_BuildingSummaryLoadingText + "...");
			SummaryHtml = printingHelpers.GenerateOrderSummaryHtml(Order);
		}

		public ICommand OkCommand { get; private set; }

		public string SummaryHtml
		{
			get { return _summaryHtml; }
			set
			{
				SetProperty(ref _summaryHtml, value);
			}
		}

		public Order Order
		{
			get { return _order; }
			set
			{
				SetProperty(ref _order, value);
			}
		}
		
		public override void Dispose()
		{
			//do nothing
		}
	}
}
