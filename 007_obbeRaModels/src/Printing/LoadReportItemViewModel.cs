/*
 * Groups load details under a terminal name; the class is itself the observable collection of
 * LoadDetail rows, so rows are added to it directly.
 */
using System.Collections.ObjectModel;
using obbeRa.Models.DataModel;
using obbeRa.Models.Resources;
using Xamarin.CommunityToolkit.ObjectModel;

namespace obbeRa.Models.Printing
{
	public class LoadReportItemViewModel : ObservableCollection<LoadDetail>
	{
		public LoadReportItemViewModel(string termName)
		{
			TerminalName = termName;
		}
		public string TerminalName {get; set;}
	}
}
