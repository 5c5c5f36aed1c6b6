/*
 * Reads string settings such as the API base address from the app's default shared preferences; a
 * missing key gives null.
 */
using Android.Content;
using Android.Preferences;

namespace App1.Classess
{
    public class AppPreference
    {
        private readonly ISharedPreferences preferences;

        public AppPreference(Context context)
        {
            preferences = PreferenceManager.GetDefaultSharedPreferences(context);
        }

        public string getAccessKey(string key)
        {
            return preferences.GetString(key, null);
        }
    }
}
