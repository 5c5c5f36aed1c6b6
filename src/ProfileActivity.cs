/*
 * Shows a profile form prefilled from values kept in AppPreference and, on save, posts the edited
 * fields as a form-encoded request to the stored "api" value plus "SaveProfile/". OnCreate binds
 * the views, fills them from stored keys and then attaches the click handler. The handler requires
 * every field to be filled, builds the body and reads the reply as semicolon-separated fields,
 * treating a first field containing "OK" as success. The Up button closes this screen and starts
 * MainActivity.
 */
using Android.App;
using Android.OS;
using Android.Widget;
using Xamarin.Essentials;
using System.Net.Http;
using System.Net.Http.Headers;
using System;
using App1.Classess;
using Android.Content;

namespace App1
{
    [Activity(Label = "BeCERA", Theme = "@style/AppTheme")]
   
    public class ProfileActivity : Activity
    {
        Button saveprofile;
        /// <summary>
        /// These are bound in OnCreate and read by the click handler, so they must be assigned
        /// before a click can fire.
        /// </summary>
        EditText lastname, firstname, permanentAddress, email, password, contactno;
      

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Xamarin.Essentials needs this activity and its state before its APIs are used.
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            SetContentView(Resource.Layout.templateprofile);
            Android.Widget.Toolbar toolbar = FindViewById<Android.Widget.Toolbar>(Resource.Id.toolbar);

            SetActionBar(toolbar);
            ActionBar.Title = "Profile";
            ActionBar.SetDisplayHomeAsUpEnabled(true);

            ActionBar.SetHomeButtonEnabled(true);
            Android.Content.Context context = Android.App.Application.Context;

            var settings = new AppPreference(context);
            saveprofile = FindViewById<Button>(Resource.Id.btnSaveprofile);

            lastname = FindViewById<EditText>(Resource.Id.txtLastname);
            firstname = FindViewById<EditText>(Resource.Id.txtFirstname);
            permanentAddress = FindViewById<EditText>(Resource.Id.txtAddress);
            email = FindViewById<EditText>(Resource.Id.txtEmailAddress);
            password = FindViewById<EditText>(Resource.Id.txtPassword);
            contactno = FindViewById<EditText>(Resource.Id.txtContactno);

            int userid = Convert.ToInt32(settings.getAccessKey("caller_id"));



            // The handler sends what the boxes hold, not the stored values, so any edits the user
            // makes here are what get saved.
            lastname.Text = settings.getAccessKey("lname");
            firstname.Text = settings.getAccessKey("fname");
            permanentAddress.Text = settings.getAccessKey("permanentaddress");
            email.Text = settings.getAccessKey("email");
            password.Text = settings.getAccessKey("pwd");
            contactno.Text = settings.getAccessKey("caller_number");
            saveprofile.Click += Saveprofile_Click;





        }

        /// <summary>
        /// Declared async void, so its own try block is the only place its exceptions are handled;
        /// every outcome is reported as a toast.
        /// </summary>
        private async void Saveprofile_Click(object sender, EventArgs e)
        {
            try
            {
                // All six boxes must hold non-whitespace text; for example, a contact number of "
                // " counts as empty and nothing is sent.
                if (String.IsNullOrWhiteSpace(lastname.Text) || String.IsNullOrWhiteSpace(firstname.Text) || String.IsNullOrWhiteSpace(permanentAddress.Text) || String.IsNullOrWhiteSpace(email.Text) || String.IsNullOrWhiteSpace(password.Text) || String.IsNullOrWhiteSpace(contactno.Text))
                {
                    Toast.MakeText(this, "Provide your all basic information!", ToastLength.Short).Show();
                }
                else
                {
                    Android.Content.Context context = Android.App.Application.Context;

                    var settings = new AppPreference(context);
                    // Convert.ToInt32 gives 0 for a null stored id and throws FormatException for
                    // non-numeric text, which the catch below reports.
                    int userid = Convert.ToInt32(settings.getAccessKey("caller_id"));

                    string api = settings.getAccessKey("api");
                    // Each text value is percent-escaped so that characters such as & or = cannot
                    // split the form; "A&B St" becomes "A%26B%20St".
                    var body = "users_id=" + userid + "&lastname=" + Uri.EscapeDataString(lastname.Text ?? "") + "&firstname=" + Uri.EscapeDataString(firstname.Text ?? "") + "&permanentaddress=" + Uri.EscapeDataString(permanentAddress.Text ?? "") + "&email=" + Uri.EscapeDataString(email.Text ?? "") + "&pwd=" + Uri.EscapeDataString(password.Text ?? "") + "&contactno=" + Uri.EscapeDataString(contactno.Text ?? "");
                    // The suffix is appended directly, so the stored base must already end with
                    // "/".
                    var url = api + "SaveProfile/";
                    using HttpClient client = new HttpClient();
                    client.BaseAddress = new System.Uri(url);
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    HttpResponseMessage message = await client.PostAsync(url, new StringContent(body, null, "application/x-www-form-urlencoded"));
                    // A non-success status falls through silently, with no toast.
                    if (message.IsSuccessStatusCode)
                    {

                        var result = await message.Content.ReadAsStringAsync();
                        // Two-apostrophe sequences are removed first. Split always returns at
                        // least one element, so fields[0] exists even for an empty reply; "OK;1"
                        // gives "OK".
                        var reply = result.Replace(@"''", "");
                        var fields = reply.Split(new char[] { ';' });



                        if (fields[0].Contains("OK"))
                        {
                            Toast.MakeText(this, "User account, successfully modified!", ToastLength.Short).Show();

                        }
                        else
                        {
                            Toast.MakeText(this, "Error, loss connection!", ToastLength.Short).Show();
                        }


                    }
                }
            }
            catch (Exception ex)
            {
                Toast.MakeText(this, ex.Message, ToastLength.Short).Show();

            }

        }

        public override bool OnOptionsItemSelected(Android.Views.IMenuItem item)
        {
            // The base call below still runs after Finish and StartActivity.
            if (item.ItemId == Android.Resource.Id.Home)
            {

                Finish();
                StartActivity(typeof(MainActivity));
            }
            return base.OnOptionsItemSelected(item);
        }

    }
}
