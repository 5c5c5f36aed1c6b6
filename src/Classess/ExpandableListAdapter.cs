/*
 * Fills an expandable list in which each group row shows one member from the supplied list (photo,
 * name, contact number) and each group has exactly one child row holding call and SMS buttons.
 * Group views and the button handlers share the members list, linked by the group position stored
 * in each button's Tag. A tap first reads the caller id, location and API base address from app
 * preferences. It then posts a log entry to the web API without waiting for it, and opens the
 * dialer or SMS composer for that member's number.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using App1.Model;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace App1.Classess
{
    public class ExpandableListAdapter : BaseExpandableListAdapter
    {
        private readonly Activity _context;
        /// <summary>
        /// Group count, row binding and both click handlers index this list directly by group
        /// position, so it must not be null.
        /// </summary>
        private List<vw_response_control_members> members;
        public override int GroupCount
        {
            get { return members.Count; }
        }

        public override bool HasStableIds
        {
            // Group ids are the positions themselves (see GetGroupId), which stay stable only
            // while the list order is unchanged.
            get { return true; }
        }

        /// <summary>
        /// One client instance is reused by every LogCaller post from this adapter.
        /// </summary>
        HttpClient client = new HttpClient();

        public ExpandableListAdapter(Activity context, List<vw_response_control_members> list)
        {
            _context = context;
            members = list;
        }

        public override View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent)
        {
            View view = convertView;
            // Inflation and view lookups happen only for a new view; a recycled view already
            // carries its ViewMemberHolder in Tag.
            if (view == null)
            {

                view = LayoutInflater.From(parent.Context)
                    .Inflate(Resource.Layout.members_list_grid, parent, false);

                var imageView = view.FindViewById<ImageView>(Resource.Id.imgv);
                var member_id = view.FindViewById<TextView>(Resource.Id.tvmemberid);
                var full_name = view.FindViewById<TextView>(Resource.Id.tvmembername);
                var cell_number = view.FindViewById<TextView>(Resource.Id.tvheadercontact);

                // The id field stays hidden but is still filled in on every bind.
                member_id.Visibility =  Android.Views.ViewStates.Gone;

                view.Tag = new ViewMemberHolder
                {
                    Photo = imageView,
                    MemberID = member_id,
                    MemberName = full_name,
                    ContactNo = cell_number,
                };
            }

            var holder = (ViewMemberHolder)view.Tag;
            // The photo is downloaded anew on every bind, including when a recycled view is
            // reused, and this call blocks until the download finishes.
            holder.Photo.SetImageBitmap(GetImageBitmapFromUrl(members[groupPosition].ImageUrl));
            holder.MemberID.Text = members[groupPosition].response_group_id.ToString();
            holder.MemberName.Text = members[groupPosition].response_member_name;
            holder.ContactNo.Text = members[groupPosition].response_member_contact_no;

            return view;
        }

        public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent)
        {
            View view = convertView;
            if (view == null)
            {
                view = _context.LayoutInflater.Inflate(Resource.Layout.member_list_details, null);
            }

            var img_call = view.FindViewById<ImageView>(Resource.Id.btncallrm);
            var img_sms = view.FindViewById<ImageView>(Resource.Id.btnsmsrm);

            // Each button holds its row's group position, so a tap acts on the member of its own row.
            img_call.Tag = img_sms.Tag = groupPosition;

            // Removing before adding keeps exactly one handler per button; without it a recycled
            // child view would gain another handler on each bind, and one tap would log and dial
            // several times.
            img_call.Click -= ImgCall_Click;
            img_sms.Click -= ImgSms_Click;
            img_call.Click += ImgCall_Click;
            img_sms.Click += ImgSms_Click;
            return view;
        }

        void ImgCall_Click(object sender, EventArgs e)
        {
            // Tag holds the boxed group position set in GetChildView, so the tapped row maps back
            // to its member.
            var member = members[(int)((View)sender).Tag];
            Context mContext = global::Android.App.Application.Context;
            AppPreference ap = new AppPreference(mContext);
            // Convert.ToInt32 gives 0 for a missing (null) value and throws FormatException for
            // non-numeric text.
            int caller_id = Convert.ToInt32(ap.getAccessKey("caller_id"));
            string geolocation = ap.getAccessKey("latlng");

            // The last argument is 1 for a call and 0 for an SMS. LogCaller is async void, so the
            // dialer opens without waiting for the post.
            LogCaller(caller_id, member.response_member_contact_no, member.response_member_id, geolocation,1);

            this.PlacePhoneCall(member.response_member_contact_no);
        }

        async void ImgSms_Click(object sender, EventArgs e)
        {
            var member = members[(int)((View)sender).Tag];
            Context mContext = global::Android.App.Application.Context;
            AppPreference ap = new AppPreference(mContext);
            int caller_id = Convert.ToInt32(ap.getAccessKey("caller_id"));
            string geolocation = ap.getAccessKey("latlng");

            LogCaller(caller_id, member.response_member_contact_no, member.response_member_id, geolocation,0);

            var contacts = new string[] { member.response_member_contact_no };

            // The composer opens prefilled with this prompt text, which the user edits before
            // sending.
            await SendSms("Type your incidence report here...", contacts);
        }

        public void PlacePhoneCall(string number)
        {
            try
            {
                // An empty or null number or a device without dialing raises an exception, and
                // every such exception is discarded silently.
                PhoneDialer.Open(number);
            }
            catch (System.ArgumentNullException)
            {
            }
            catch (FeatureNotSupportedException)
            {
            }
            catch (Exception)
            {
            }
        }

        public async Task SendSms(string messageText, string[] recipients)
        {
            try
            {
                var message = new SmsMessage(messageText, recipients);
                // This only opens the system composer; any failure is discarded silently.
                await Sms.ComposeAsync(message);
            }
            catch (FeatureNotSupportedException)
            {
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Callers cannot await this method, so every exception is caught here and shown as a toast
        /// instead of reaching them.
        /// </summary>
        public async void LogCaller(int caller_id, string caller_number,int response_member_id,string geolocation, int is_call)
        {
            try
            {
                List<t_emergency_call_logs> logs = new List<t_emergency_call_logs>();
                t_emergency_call_logs log = new t_emergency_call_logs();
                log.emergency_log_id = 1;
                log.caller_id = caller_id;
                log.caller_number = caller_number;
                log.log_datetime = DateTime.Now;
                log.response_member_id = response_member_id;
                log.geolocation = geolocation;
                log.is_call = is_call;
                logs.Add(log);

                Context mContext = global::Android.App.Application.Context;
                AppPreference ap = new AppPreference(mContext);
                var webapi_url = ap.getAccessKey("api");

                // The endpoint name is appended as-is, so the stored base must end with a slash: a
                // base ending in "api/" becomes "api/PostEmergencyCallLogs/".
                Uri uri = new Uri(webapi_url + "PostEmergencyCallLogs/");
                // The API receives a JSON array holding the single log entry.
                var json = JsonConvert.SerializeObject(logs);
                var content = new StringContent(json, Encoding.UTF8, "application/json");
                var result = await client.PostAsync(uri, content);
                // A non-success status shows nothing.
                if (result.IsSuccessStatusCode)
                {
                    Toast.MakeText(mContext, "Notify posted...", ToastLength.Long).Show();
                }

            }
            catch (Exception ex)
            {
                // Any exception, such as a missing or malformed base address or a network failure,
                // surfaces only as its message.
                Toast.MakeText(Application.Context, ex.Message, ToastLength.Long).Show();
            }
        }

        public override Java.Lang.Object GetChild(int groupPosition, int childPosition)
        {
            return childPosition;
        }

        public override long GetChildId(int groupPosition, int childPosition)
        {
            return childPosition;
        }

        public override int GetChildrenCount(int groupPosition)
        {
            // Every group has a single child: the row with the call and SMS buttons.
            return 1;
        }

        public override Java.Lang.Object GetGroup(int groupPosition)
        {
            return groupPosition;
        }

        public override long GetGroupId(int groupPosition)
        {
            return groupPosition;
        }

        public override bool IsChildSelectable(int groupPosition, int childPosition)
        {
            return true;
        }

        private Bitmap GetImageBitmapFromUrl(string url)
        {
            Bitmap imageBitmap = null;

            using (var webClient = new System.Net.WebClient())
            {
                // This call blocks the calling thread, and network errors propagate to
                // GetGroupView.
                var imageBytes = webClient.DownloadData(url);
                if (imageBytes != null && imageBytes.Length > 0)
                {
                    // The result stays null when no bytes arrive or they cannot be decoded,
                    // leaving the image view empty.
                    imageBitmap = BitmapFactory.DecodeByteArray(imageBytes, 0, imageBytes.Length);
                }
            }

            return imageBitmap;
        }

    }


}
