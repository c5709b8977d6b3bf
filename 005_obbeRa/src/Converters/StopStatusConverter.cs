/*
 * Specializes the dictionary converter to turn a StopViewModel.StopStatus into its localized label
 * from AppResources, and a label back into its status. Delivered shows the completed text, and any
 * status not in the map gives null.
 */
using obbeRa.Converters;
using obbeRa.Models.DataModel;
using obbeRa.Resources;
using obbeRa.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace obbeRa.Converters
{
    public class StopStatusConverter : DictionaryToValueConverter<StopViewModel.StopStatus,string>
    {
        public StopStatusConverter()
        {
            ValuesMapping =
          new System.Collections.Generic.Dictionary<StopViewModel.StopStatus, string>()
          {
                    {StopViewModel.StopStatus.Delivered, AppResources.StopStatus_Completed},
                    {StopViewModel.StopStatus.NotStarted, AppResources.StopStatus_NotStarted},
                    {StopViewModel.StopStatus.Started, AppResources.StopStatus_Started},
          };
        }
    }
}
