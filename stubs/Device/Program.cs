// Console launcher playing the phone for App1: loads the stored preferences (key=value lines), starts the app
// and prints the top activity's screen after each command.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.App;
using Android.Preferences;
using Android.Views;
using Android.Widget;

Phone.Start(File.ReadAllLines(args[0]));
Phone.Show();
while (Console.ReadLine() is string line && line != "quit")
{
    try { Phone.Do(line); }
    catch (Exception e) { Console.WriteLine("? " + e.Message); }
    Phone.Show();
}

public static class Phone
{
    static readonly Looper looper = new();

    public static Activity Top => Application.Activities[^1];

    public static void Start(IEnumerable<string> preferences)
    {
        PreferenceManager.Stored.Clear();
        foreach (var pair in preferences.Select(p => p.Split('=', 2)).Where(p => p.Length == 2))
            PreferenceManager.Stored[pair[0]] = pair[1];
        Application.Activities.Clear();
        looper.Run(() => Application.Context.StartActivity(typeof(App1.MainActivity).Assembly.GetTypes()
            .First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true)));
    }

    public static void Do(string command)
    {
        var words = command.Split(' ', 3);
        var views = Visible(Top.ContentView, 0).Select(v => v.view).ToList();
        var named = views.Where(v => IdName(v.Id) == words.ElementAtOrDefault(1)).ToList();
        var list = views.OfType<ExpandableListView>().FirstOrDefault();
        looper.Run(() =>
        {
            if (words[0] == "type") ((TextView)named[0]).Text = words.ElementAtOrDefault(2) ?? "";
            else if (words[0] == "tap") named[words.Length > 2 ? int.Parse(words[2]) : 0].PerformClick();
            else if (words[0] == "up") Top.OnOptionsItemSelected(new Home());
            else if (words[0] != "expand") throw new ArgumentException("unknown command");
            else if (!list.CollapseGroup(int.Parse(words[1]))) list.ExpandGroup(int.Parse(words[1]));
        });
    }

    public static void Show()
    {
        Console.WriteLine("== " + Top.GetType().Name);
        foreach (var (view, depth) in Visible(Top.ContentView, 0))
            Console.WriteLine(new string(' ', 2 * depth) + view.GetType().Name + " " + IdName(view.Id) + " " + ((view as TextView)?.Text
                ?? (view is ImageView image ? image.ImageBitmap == null ? "(no picture)" : "(picture)" : "")));
    }

    static string IdName(int id) => typeof(App1.Resource.Id).GetFields().FirstOrDefault(f => (int)f.GetValue(null) == id)?.Name;

    static IEnumerable<(View view, int depth)> Visible(View view, int depth) =>
        view.Visibility == ViewStates.Gone ? [] : view is not ViewGroup group ? [(view, depth)] :
        Enumerable.Range(0, group.ChildCount).SelectMany(i => Visible(group.GetChildAt(i), depth + 1)).Prepend((view, depth));

    class Home : IMenuItem { public int ItemId => Android.Resource.Id.Home; }

    // The phone's main thread: a command ends once the app's async void work (a post, a toast) has ended.
    class Looper : SynchronizationContext
    {
        int pending;
        public override void OperationStarted() => Interlocked.Increment(ref pending);
        public override void OperationCompleted() => Interlocked.Decrement(ref pending);

        public void Run(Action action)
        {
            // Post is not overridden, so continuations captured here run on thread-pool threads,
            // unlike Android's main looper, which runs them in turn on the UI thread.
            SetSynchronizationContext(this);
            action();
            SetSynchronizationContext(null);
            SpinWait.SpinUntil(() => pending == 0, 30000);
        }
    }
}
