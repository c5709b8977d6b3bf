/*
 * Helpers that turn Java collections into .NET ones and link a .NET CancellationToken to a Twilio
 * cancellation token; both converters return null for null input, not an empty collection.
 */
using System.Collections.Generic;
using System.Threading;
using Android.Runtime;
using Java.Util;
using Twilio.Conversations;

namespace Twilio.Conversations {
    internal static class Utils {
        public static List<T> ConvertJavaList<T> (IList list) where T: class, IJavaObject
        {
            List<T> converted = null;

            if (list != null) {
                converted = new List<T>(list.Size ());
                // The loop bound is the capacity set from Size(); for a 3-item list, the capacity
                // is 3 and indices 0 to 2 are read, each cast with JavaCast<T>.
                for (var i = 0; i < converted.Capacity; i++) {
                    converted.Add(list.Get(i).JavaCast<T>());
                }
            }

            return converted;
        }

        public static Dictionary<string, string> ConvertJavaStringMap(IMap map)
        {
            if (map == null) {
                return null;
            }

            var converted = new Dictionary<string, string>();

            foreach (IMapEntry entry in map.EntrySet()) {
                // Keys become strings through ToString and null values stay null; Dictionary.Add
                // throws if two keys give the same string.
                converted.Add(entry.Key.ToString(), entry.Value?.ToString());
            }

            return converted;
        }

        public static CancellationTokenRegistration CancelWith(this ICancellationToken twilioCancellationToken,
          CancellationToken cancellationToken)
        {
            // Disposing the returned registration detaches the link; if cancellationToken is
            // already cancelled, Register runs Cancel at once.
            return cancellationToken.Register(twilioCancellationToken.Cancel);
        }
    }
}
