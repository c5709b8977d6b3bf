/*
 * Wraps one Log record so a list can show its header line, message text and header color. The
 * header is built fresh on each read, and the color depends only on the log level.
 */
using Newtonsoft.Json;

using Prism.Commands;
using Prism.Navigation;

using Xamarin.Forms;

using obbeRa.Models.DataModel;
using obbeRa.Services.Interfaces;

using static obbeRa.AppConstants;
using static obbeRa.Resources.AppResources;

namespace obbeRa.ViewModels
{
    /// <summary>
    /// A group class to list <see cref="Log"/> instances.
    /// </summary>
    public class LogItemViewModel
    {
        private Log _log;

        public LogItemViewModel(Log log)
        {
            _log = log;
        }

        public string LogHeader
        {
            // Puts the level in square brackets, then ChangeStamp in the "G" format: the short
            // date plus the long time, using the current culture.
            get { return string.Format("[{0}] {1:G}", _log.Level, _log.ChangeStamp); }
        }

        public string LogMsg
        {
            get { return _log.Msg; }
        }

        /// <summary>
        /// Newtonsoft.Json skips this UI-only color when the object is serialized.
        /// </summary>
        [JsonIgnore]
        public Xamarin.Forms.Color HeaderColor
        {
            get
            {
                // The ERROR and FATAL levels each get their own color, and every other level falls
                // back to Navy.
                if (_log.Level == Log.LogLevel.ERROR)
                {
                    return Xamarin.Forms.Color.Green;
                }
                else if (_log.Level == Log.LogLevel.FATAL)
                {
                    return Xamarin.Forms.Color.Red;
                }

                return Xamarin.Forms.Color.Navy;
            }
        }
    }
}
