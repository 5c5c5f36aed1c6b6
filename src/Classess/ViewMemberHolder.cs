/*
 * Groups one member row's photo and text views; being a Java.Lang.Object, it can serve as a view's
 * Tag.
 */
using Android.Widget;

namespace App1.Classess
{
    public class ViewMemberHolder : Java.Lang.Object
    {
        public ImageView Photo { get; set; }
        public TextView MemberID { get; set; }
        public TextView MemberName { get; set; }
        public TextView ContactNo { get; set; }
    }
}
