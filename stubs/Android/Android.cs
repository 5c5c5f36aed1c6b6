// Stand-in for Mono.Android and Xamarin.Essentials on plain .NET: the members App1 calls. The console is
// the phone's screen; layouts are inflated from the app's layout XML.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Java.Lang
{
    public class Object
    {
        object value;
        public static implicit operator Object(int value) => new() { value = value };
        public static explicit operator int(Object o) => (int)o.value;
    }
}

namespace Android
{
    public static class Resource { public static class Id { public const int Home = 16908332; } }
}

namespace Android.OS
{
    public class Bundle { }
}

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        /// <summary>
        /// Creates the activity and runs OnCreate at once with a null bundle, whereas Android sends
        /// an intent and creates the activity later.
        /// </summary>
        public void StartActivity(Type type)
        {
            var activity = (Activity)Activator.CreateInstance(type);
            Application.Activities.Add(activity);
            activity.OnCreate(null);
        }
    }

    public interface ISharedPreferences { string GetString(string key, string defValue); }
}

namespace Android.Preferences
{
    public class PreferenceManager : ISharedPreferences
    {
        public static readonly Dictionary<string, string> Stored = new();
        /// <summary>
        /// Ignores the context and reads one static dictionary shared by all callers; on Android
        /// these are the app's persisted default preferences.
        /// </summary>
        public static ISharedPreferences GetDefaultSharedPreferences(Context context) => new PreferenceManager();
        public string GetString(string key, string defValue) => Stored.GetValueOrDefault(key, defValue);
    }
}

namespace Android.App
{
    public class ActivityAttribute : Attribute
    {
        public string Label, Theme;
        public bool MainLauncher;
    }

    public static class Application
    {
        public static Context Context { get; } = new Context();
        // The activity stack, the top one last.
        public static readonly List<Activity> Activities = new();
    }

    public class ActionBar
    {
        public string Title;
        public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) { }
        public void SetHomeButtonEnabled(bool enabled) { }
    }

    public class Activity : Context
    {
        public View ContentView;
        public ActionBar ActionBar { get; private set; }
        public LayoutInflater LayoutInflater => LayoutInflater.From(this);
        protected internal virtual void OnCreate(Bundle savedInstanceState) { }
        public void SetContentView(int layoutResID) => ContentView = LayoutInflater.Inflate(layoutResID, null);
        public T FindViewById<T>(int id) where T : View => ContentView.FindViewById<T>(id);
        /// <summary>
        /// Ignores the toolbar and makes an empty ActionBar, whereas Android makes the toolbar
        /// itself the activity's action bar.
        /// </summary>
        public void SetActionBar(Toolbar toolbar) => ActionBar = new ActionBar();
        public void Finish() => Application.Activities.Remove(this);
        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;
    }
}

namespace Android.Views
{
    public enum ViewStates { Visible, Gone }

    public interface IMenuItem { int ItemId { get; } }

    public class View : Java.Lang.Object
    {
        public int Id;
        public ViewStates Visibility;
        public Java.Lang.Object Tag;
        public Context Context;
        public event EventHandler Click;
        public void PerformClick() => Click?.Invoke(this, EventArgs.Empty);
        public T FindViewById<T>(int id) where T : View => (T)Tree().FirstOrDefault(v => v.Id == id);
        internal virtual IEnumerable<View> Tree() => [this];
    }

    public class ViewGroup : View
    {
        readonly List<View> children = new();
        public int ChildCount => children.Count;
        public View GetChildAt(int index) => children[index];
        public void AddView(View child) => children.Add(child);
        public void RemoveAllViews() => children.Clear();
        internal override IEnumerable<View> Tree() => children.SelectMany(c => c.Tree()).Prepend(this);
    }

    public class LayoutInflater(Context context)
    {
        static readonly XNamespace android = "http://schemas.android.com/apk/res/android";

        public static LayoutInflater From(Context context) => new(context);

        /// <summary>
        /// Never attaches to root, whereas Android adds the inflated view to a non-null root.
        /// </summary>
        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, false);

        public View Inflate(int resource, ViewGroup root, bool attachToRoot) => Build(XElement.Load(AppContext.BaseDirectory
            + "Resources/layout/" + AppResource("Layout").GetFields().First(f => (int)f.GetValue(null) == resource).Name + ".xml"));

        static Type AppResource(string kind) => AppDomain.CurrentDomain.GetAssemblies()
            .Select(a => a.GetType(a.GetName().Name + ".Resource+" + kind)).First(t => t != null);

        /// <summary>
        /// Reads only android:id and android:text, so attributes Android applies, such as
        /// visibility or sizes, are ignored here.
        /// </summary>
        View Build(XElement element)
        {
            var view = (View)Activator.CreateInstance(typeof(View).Assembly.GetType("Android.Widget." + element.Name.LocalName));
            view.Context = context;
            var id = (string)element.Attribute(android + "id");
            if (id != null) view.Id = (int)AppResource("Id").GetField(id.Split('/')[1]).GetValue(null);
            if (view is TextView text) text.Text = (string)element.Attribute(android + "text") ?? "";
            foreach (var child in element.Elements()) ((ViewGroup)view).AddView(Build(child));
            return view;
        }
    }
}

namespace Android.Graphics
{
    public class Bitmap : Java.Lang.Object { }

    public static class BitmapFactory
    {
        /// <summary>
        /// Gives an empty Bitmap when the bytes after the first spell PNG and null otherwise;
        /// Android decodes real pixels from PNG, JPEG and other formats.
        /// </summary>
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length) =>
            length > 4 && data.AsSpan(offset + 1, 3).SequenceEqual("PNG"u8) ? new Bitmap() : null;
    }
}

namespace Android.Widget
{
    public class TextView : View { public string Text { get; set; } }
    public class EditText : TextView { }
    public class Button : TextView { }
    public class LinearLayout : ViewGroup { }
    public class Toolbar : ViewGroup { }

    public class ImageView : View
    {
        public Bitmap ImageBitmap;
        public void SetImageBitmap(Bitmap bm) => ImageBitmap = bm;
    }

    public enum ToastLength { Short, Long }

    public class Toast(string text)
    {
        public static Toast MakeText(Context context, string text, ToastLength duration) => new(text);
        public void Show() => Console.WriteLine("[toast] " + text);
    }

    public abstract class BaseExpandableListAdapter : Java.Lang.Object
    {
        public abstract int GroupCount { get; }
        public abstract bool HasStableIds { get; }
        public abstract View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent);
        public abstract View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent);
        public abstract Java.Lang.Object GetChild(int groupPosition, int childPosition);
        public abstract long GetChildId(int groupPosition, int childPosition);
        public abstract int GetChildrenCount(int groupPosition);
        public abstract Java.Lang.Object GetGroup(int groupPosition);
        public abstract long GetGroupId(int groupPosition);
        public abstract bool IsChildSelectable(int groupPosition, int childPosition);
    }

    // Its children are its rows: each group's row, then the child rows of an expanded group.
    public class ExpandableListView : ViewGroup
    {
        readonly HashSet<int> expanded = new();
        BaseExpandableListAdapter adapter;

        public void SetAdapter(BaseExpandableListAdapter adapter)
        {
            this.adapter = adapter;
            Layout(true);
        }

        public bool IsGroupExpanded(int groupPosition) => expanded.Contains(groupPosition);
        public bool ExpandGroup(int groupPosition) => Layout(expanded.Add(groupPosition));
        public bool CollapseGroup(int groupPosition) => Layout(expanded.Remove(groupPosition));

        /// <summary>
        /// Rebuilds every row with a null convertView on each change, whereas Android builds only
        /// visible rows and reuses recycled ones.
        /// </summary>
        bool Layout(bool changed)
        {
            RemoveAllViews();
            for (int group = 0; group < adapter.GroupCount; group++)
            {
                AddView(adapter.GetGroupView(group, IsGroupExpanded(group), null, this));
                int count = IsGroupExpanded(group) ? adapter.GetChildrenCount(group) : 0;
                for (int child = 0; child < count; child++)
                    AddView(adapter.GetChildView(group, child, child == count - 1, null, this));
            }
            return changed;
        }
    }
}

namespace Xamarin.Essentials
{
    public static class Platform { public static void Init(Activity activity, Bundle bundle) { } }

    public class FeatureNotSupportedException : Exception { }

    public static class PhoneDialer
    {
        public static void Open(string number) => Console.WriteLine("[dialer] " + number);
    }

    public class SmsMessage(string body, string[] recipients)
    {
        public string Body = body;
        public string[] Recipients = recipients;
    }

    public static class Sms
    {
        public static System.Threading.Tasks.Task ComposeAsync(SmsMessage message)
        {
            Console.WriteLine("[sms] " + string.Join(", ", message.Recipients) + ": " + message.Body);
            return System.Threading.Tasks.Task.CompletedTask;
        }
    }
}
