/*
 * Keeps process-wide settings in one static table shared by every caller.
 */
using System.Collections;

namespace Rendario.TrainingApps.Common {
    public class Config {
        private static readonly Hashtable data = new Hashtable();

        public static void AddValue(string key, object value) {
            // The first value stored for a key stays; later adds with that key are ignored.
            if (!data.ContainsKey(key))
                data[key] = value;
        }

        public static object GetValue(string key) {
            try {
                return data[key];
            } catch {
                return null;
            }
        }

        public static string GetString(string key) {
            // A non-string value makes this cast throw.
            return (string)GetValue(key);
        }
    }
}
