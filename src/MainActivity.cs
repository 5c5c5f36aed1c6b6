/*
 * Builds the launcher screen: a profile button that opens ProfileActivity, and a member list
 * loaded from the web API whose base address is the "api" preference. Any failure while loading is
 * shown as a long toast and leaves the list without an adapter.
 */
using Android.App;
using Android.OS;
using Android.Widget;
using App1.Classess;
using App1.Model;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;

namespace App1
{
    [Activity(Label = "BeCERA", Theme = "@style/AppTheme", MainLauncher = true)]
    public class MainActivity : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            SetContentView(Resource.Layout.activity_main);

            FindViewById<Button>(Resource.Id.btnProfile).Click += (sender, e) => StartActivity(typeof(ProfileActivity));

            try
            {
                var settings = new AppPreference(Android.App.Application.Context);
                // .Result blocks OnCreate until the reply arrives. A missing "api" preference
                // leaves only the relative address "GetResponseControlMembers/", which a client
                // with no base address cannot request, so the failure also lands in the catch.
                var json = new HttpClient().GetStringAsync(settings.getAccessKey("api") + "GetResponseControlMembers/").Result;
                var members = JsonConvert.DeserializeObject<List<vw_response_control_members>>(json);
                FindViewById<ExpandableListView>(Resource.Id.lvmembers).SetAdapter(new ExpandableListAdapter(this, members));
            }
            catch (Exception ex)
            {
                Toast.MakeText(this, ex.Message, ToastLength.Long).Show();
            }
        }
    }
}
