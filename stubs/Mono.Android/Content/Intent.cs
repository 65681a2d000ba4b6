// Stand-in for Mono.Android's Android.Content.Intent and ActivityFlags.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Android.Content
{
    [Flags]
    public enum ActivityFlags
    {
        ClearTop = 0x04000000,
        NewTask = 0x10000000
    }

    public class Intent
    {
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string CategoryDefault = "android.intent.category.DEFAULT";
        public const string CategoryLauncher = "android.intent.category.LAUNCHER";
        public const string ExtraStream = "android.intent.extra.STREAM";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";
        public const string ExtraIntent = "android.intent.extra.INTENT";
        public const string ExtraTitle = "android.intent.extra.TITLE";

        private readonly List<string> _categories = new List<string>();
        private readonly Dictionary<string, object> _extras = new Dictionary<string, object>();

        public Intent()
        {
        }

        public Intent(string action) => Action = action;

        public Intent(string action, Android.Net.Uri uri) : this(action) => Data = uri;

        /// <summary>
        /// The packageContext argument is ignored, and Component holds the Type itself rather than
        /// a ComponentName as in Android.
        /// </summary>
        public Intent(Context packageContext, Type type) => Component = type;

        public string Action { get; set; }
        public Android.Net.Uri Data { get; set; }
        public string Type { get; private set; }
        public string Scheme => Data?.Scheme;
        public ActivityFlags Flags { get; private set; }

        // The activity class the intent names, if it names one.
        public Type Component { get; }

        /// <summary>
        /// In Android, setting the type clears Data and setting Data clears the type; this stub
        /// keeps both.
        /// </summary>
        public Intent SetType(string type)
        {
            Type = type;
            return this;
        }

        public Intent SetDataAndType(Android.Net.Uri data, string type)
        {
            Data = data;
            return SetType(type);
        }

        public Intent AddCategory(string category)
        {
            _categories.Add(category);
            return this;
        }

        public Intent SetFlags(ActivityFlags flags)
        {
            Flags = flags;
            return this;
        }

        public Intent PutExtra(string name, string value) => PutExtraObject(name, value);

        public Intent PutExtra(string name, Android.Net.Uri value) => PutExtraObject(name, value);

        public Intent PutExtra(string name, Intent value) => PutExtraObject(name, value);

        private Intent PutExtraObject(string name, object value)
        {
            _extras[name] = value;
            return this;
        }

        public static Intent CreateChooser(Intent target, string title) =>
            new Intent(ActionChooser).PutExtra(ExtraIntent, target).PutExtra(ExtraTitle, title);

        /// <summary>
        /// Flags print as enum names and extras as name=value pairs here, where Android writes flg
        /// as hex and extras only as "(has extras)".
        /// </summary>
        public override string ToString()
        {
            var parts = new List<string>();
            if (Action != null) parts.Add("act=" + Action);
            if (_categories.Count > 0) parts.Add("cat=[" + string.Join(",", _categories) + "]");
            if (Data != null) parts.Add("dat=" + Data);
            if (Type != null) parts.Add("typ=" + Type);
            if (Flags != 0) parts.Add("flg=" + Flags);
            if (Component != null) parts.Add("cmp=" + Component.FullName);
            if (_extras.Count > 0) parts.Add("extras={" + string.Join(", ", _extras.Select(e => $"{e.Key}={e.Value}")) + "}");
            return "Intent { " + string.Join(" ", parts) + " }";
        }
    }
}
