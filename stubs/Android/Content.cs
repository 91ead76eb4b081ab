// Stand-in of the Android host (not Android itself): contexts, intents, preferences and system services.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Android
{
    /// <summary>The framework's own resource ids and layouts.</summary>
    public sealed class Resource
    {
        public sealed class Id
        {
            public const int Home = 16908332;
            public const int List = 16908298;
            public const int Text1 = 16908308;
        }

        public sealed class Layout
        {
            public const int SimpleSpinnerDropDownItem = 17367049;
            public const int SimpleDropDownItem1Line = 17367050;
            public const int SimpleListItemMultipleChoice = 17367056;
        }
    }
}

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
        internal readonly Dictionary<string, string> Values = new Dictionary<string, string>();

        public string GetString(string key)
        {
            string value;
            return Values.TryGetValue(key, out value) ? value : null;
        }
    }
}

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        /// <summary>The device that this context runs on.</summary>
        internal readonly Device Host = Device.Current;

        public const string LayoutInflaterService = "layout_inflater";
        public const string ConnectivityService = "connectivity";
        public const string TelephonyService = "phone";

        public virtual object GetSystemService(string name)
        {
            switch (name)
            {
                case LayoutInflaterService: return new Views.LayoutInflater(this);
                case ConnectivityService: return new Net.ConnectivityManager { Host = Host };
                case TelephonyService: return new Telephony.TelephonyManager();
                default: return null;
            }
        }
    }

    public class Intent : Java.Lang.Object
    {
        public Type Component { get; private set; }
        public OS.Bundle Extras { get; private set; }

        public Intent()
        {
        }

        public Intent(Context packageContext, Type type)
        {
            Component = type;
        }

        public Intent PutExtra(string name, string value)
        {
            if (Extras == null)
                Extras = new OS.Bundle();
            Extras.Values[name] = value;
            return this;
        }
    }

    public class DialogClickEventArgs : EventArgs
    {
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutString(string key, string value);
        bool Commit();
    }

    public interface ISharedPreferences
    {
        string GetString(string key, string defValue);
        ISharedPreferencesEditor Edit();
    }

    /// <summary>Preferences kept as key=value lines in a file in the app's home folder.</summary>
    class SharedPreferences : ISharedPreferences, ISharedPreferencesEditor
    {
        static readonly object FileLock = new object();
        static string FilePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "shared_prefs.txt");
        readonly Dictionary<string, string> edits = new Dictionary<string, string>();

        static Dictionary<string, string> Load()
        {
            if (!File.Exists(FilePath))
                return new Dictionary<string, string>();
            return File.ReadAllLines(FilePath).Where(l => l.Contains("="))
                .ToDictionary(l => l.Substring(0, l.IndexOf('=')), l => l.Substring(l.IndexOf('=') + 1));
        }

        public string GetString(string key, string defValue)
        {
            lock (FileLock)
            {
                string value;
                return Load().TryGetValue(key, out value) ? value : defValue;
            }
        }

        public ISharedPreferencesEditor Edit() => new SharedPreferences();

        public ISharedPreferencesEditor PutString(string key, string value)
        {
            // Line breaks in the value become spaces in this stub, because each entry is stored as
            // one key=value line, unlike Android, which keeps the value as given.
            edits[key] = (value ?? "").Replace("\n", " ");
            return this;
        }

        public bool Commit()
        {
            lock (FileLock)
            {
                var all = Load();
                foreach (var e in edits)
                    all[e.Key] = e.Value;
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                File.WriteAllLines(FilePath, all.Select(e => e.Key + "=" + e.Value));
                return true;
            }
        }
    }
}

namespace Android.Preferences
{
    public static class PreferenceManager
    {
        /// <summary>
        /// This stub ignores the context and returns preferences backed by one file in the home
        /// folder.
        /// </summary>
        public static Content.ISharedPreferences GetDefaultSharedPreferences(Content.Context context) => new Content.SharedPreferences();
    }
}

namespace Android.Net
{
    public class NetworkInfo : Java.Lang.Object
    {
        /// <summary>
        /// This stub reports connected whenever a network info object exists, unlike Android, where
        /// an active network can still be disconnected.
        /// </summary>
        public bool IsConnected => true;
    }

    public class ConnectivityManager : Java.Lang.Object
    {
        internal Device Host;

        /// <summary>Null when the device is offline, as on Android when no network is active.</summary>
        public NetworkInfo ActiveNetworkInfo => Host.Online ? new NetworkInfo() : null;
    }
}

namespace Android.Telephony
{
    public class TelephonyManager : Java.Lang.Object
    {
        /// <summary>
        /// This stub returns a fixed string with the slot index appended, unlike Android, which
        /// reports the phone's own identifier.
        /// </summary>
        public string GetDeviceId(int slotIndex) => "35000000000000" + slotIndex;
    }
}

namespace Android.Graphics
{
    public struct Color
    {
        /// <summary>
        /// This stub ignores the string and returns a default Color, unlike Android, which parses
        /// it and throws on text it cannot parse.
        /// </summary>
        public static Color ParseColor(string colorString) => new Color();
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
    }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable(Color color)
        {
        }
    }
}

namespace Android.Text
{
    public class TextChangedEventArgs : EventArgs
    {
    }
}
