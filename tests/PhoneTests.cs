/*
 * Runs the app end to end against an in-process stub web API started once for the class. Each test
 * restarts the phone with prefs.txt, the API address and one extra preference line, replays
 * console commands, then checks the captured console output, the top activity's views, or the
 * API's in-memory data.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.Views;
using Android.Widget;
using App1;
using Xunit;

public class PhoneTests
{
    /// <summary>
    /// The static initializer starts the server once, before the first test uses the address.
    /// </summary>
    static readonly string api = StartApi();
    static StringWriter output;

    static string StartApi()
    {
        // Port 0 lets the system pick a free port; after StartAsync, Urls reports the bound
        // address.
        var app = Api.Build(["--urls=http://127.0.0.1:0"]);
        app.StartAsync().Wait();
        return app.Urls.First() + "/api/";
    }

    static string Run(string preference, params string[] commands)
    {
        Console.SetOut(output = new StringWriter());
        // Phone.Start assigns keys in order, so the test's own line, such as caller_id=99 or
        // another api, overrides earlier ones; an empty line has no '=' and is skipped.
        Phone.Start(File.ReadAllLines("prefs.txt").Append("api=" + api).Append(preference));
        foreach (var command in commands) Phone.Do(command);
        return output.ToString();
    }

    [Fact]
    public void ProfileWithAnEmptyFieldIsNotSaved()
    {
        // "type" with no text sets the email field to an empty string.
        var output = Run("", "tap btnProfile", "type txtEmailAddress", "tap btnSaveprofile");
        Assert.Equal("4 Rizal Street", Phone.Top.FindViewById<EditText>(Resource.Id.txtAddress).Text);
        // The stub API writes to the same redirected console, so output holding only the toast
        // shows that no update reached it.
        Assert.Equal("[toast] Provide your all basic information!", output.Trim());
    }

    [Fact]
    public void UpOnTheProfileScreenShowsTheMainScreen()
    {
        Run("", "tap btnProfile", "up");
        Assert.IsType<MainActivity>(Phone.Top);
    }

    [Fact]
    public void MainScreenListsTheServersMembers()
    {
        Run("");
        var list = Phone.Top.FindViewById<ExpandableListView>(Resource.Id.lvmembers);
        var row = list.GetChildAt(1);
        Assert.Equal(3, list.ChildCount);
        Assert.Equal("Ana Cruz", row.FindViewById<TextView>(Resource.Id.tvmembername).Text);
        Assert.Equal("09181110002", row.FindViewById<TextView>(Resource.Id.tvheadercontact).Text);
        Assert.Equal(ViewStates.Gone, row.FindViewById<View>(Resource.Id.tvmemberid).Visibility);
        Assert.NotNull(row.FindViewById<ImageView>(Resource.Id.imgv).ImageBitmap);
    }

    [Theory]
    [InlineData("btncallrm 0", 1, 1, "[dialer] 09181110001")]
    [InlineData("btnsmsrm 1", 2, 0, "[sms] 09181110002: Type your incidence report here...")]
    public void CallAndTextActOnTheirRowsMemberAndLogIt(string button, int member, int isCall, string shown)
    {
        // Both groups are expanded so their child rows with the buttons exist; the number after
        // the button name picks among same-named visible views in screen order, so 1 means the
        // second member's row.
        var output = Run("", "expand 0", "expand 1", "tap " + button);
        Assert.Contains(shown + "\n", output);
        Assert.Contains("[toast] Notify posted...", output);
        var log = Api.Data["logs"].AsArray().Last();
        Assert.Equal($"1 {member} {isCall} 14.5995,120.9842", $"{log["caller_id"]} {log["response_member_id"]} {log["is_call"]} {log["geolocation"]}");
    }

    [Fact]
    public void MainScreenShowsTheErrorWhenTheServerIsDown()
    {
        // Port 1 is expected to refuse the connection, so loading fails, a toast is printed and
        // the main screen stays on top.
        Assert.StartsWith("[toast] ", Run("api=http://127.0.0.1:1/api/"));
        Assert.IsType<MainActivity>(Phone.Top);
    }

    [Fact]
    public void SavingTheProfileUpdatesTheUser()
    {
        var output = Run("", "tap btnProfile", "type txtAddress 12 New Street", "tap btnSaveprofile");
        Assert.Contains("[toast] User account, successfully modified!", output);
        Assert.Equal("12 New Street", (string)Api.Data["users"][0]["permanentaddress"]);
    }

    [Fact]
    public void SavingLeavesTheScreenFreeWhileTheServerIsSlow()
    {
        // The listener queues connections but never accepts or answers them, so a request against
        // it stalls until Stop drops them.
        var server = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        server.Start();
        Run("", "tap btnProfile");
        Android.Preferences.PreferenceManager.Stored["api"] = $"http://{server.LocalEndpoint}/api/";
        // The click runs on a pool thread and must return within a second, so the save may not
        // wait there for the reply.
        Assert.True(Task.Run(Phone.Top.FindViewById<Button>(Resource.Id.btnSaveprofile).PerformClick).Wait(1000));
        server.Stop();
        // Once the listener stops, the stalled request fails and some output must appear within
        // five seconds.
        Assert.True(SpinWait.SpinUntil(() => output.ToString() != "", 5000));
    }

    [Fact]
    public void SavingAsAnUnknownCallerFails()
    {
        Assert.Contains("[toast] Error, loss connection!", Run("caller_id=99", "tap btnProfile", "tap btnSaveprofile"));
    }
}
