using System;
using System.IO;
using System.Linq;
using Android.Widget;
using App1;
using Xunit;

// One class: the tests share one phone.
public class PhoneTests
{
    static string Run(string preference, params string[] commands)
    {
        var output = new StringWriter();
        Console.SetOut(output);
        Phone.Start(File.ReadAllLines("prefs.txt").Append(preference));
        output.GetStringBuilder().Clear();
        foreach (var command in commands) Phone.Do(command);
        return output.ToString();
    }

    [Fact]
    public void ProfileWithAnEmptyFieldIsNotSaved()
    {
        var output = Run("", "tap btnProfile", "type txtEmailAddress", "tap btnSaveprofile");
        Assert.Equal("4 Rizal Street", Phone.Top.FindViewById<EditText>(Resource.Id.txtAddress).Text);
        Assert.Equal("[toast] Provide your all basic information!", output.Trim());
    }

    [Fact]
    public void UpOnTheProfileScreenShowsTheMainScreen()
    {
        Run("", "tap btnProfile", "up");
        Assert.IsType<MainActivity>(Phone.Top);
    }
}
