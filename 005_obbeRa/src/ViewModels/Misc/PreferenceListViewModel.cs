/*
 * Wraps a Preference for display, exposing its key and value with surrounding whitespace removed.
 */
using obbeRa.Models.DataModel;

namespace obbeRa.ViewModels.Misc
{
	public class PreferenceListViewModel
	{
		private readonly Preference preference;

		public PreferenceListViewModel(Preference preference)
		{
			this.preference = preference;
		}

		public string Key => preference.Key.Trim();

		public string Value => preference.Value.Trim();
	}
}
