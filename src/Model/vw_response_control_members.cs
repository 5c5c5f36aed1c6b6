/*
 * One response member as the members endpoint returns it; the stub server rewrites ImageUrl into a
 * full photo address.
 */
namespace App1.Model
{
    public class vw_response_control_members
    {
        public int response_member_id { get; set; }
        public int response_group_id { get; set; }
        public string response_member_name { get; set; }
        public string response_member_contact_no { get; set; }
        public string ImageUrl { get; set; }
    }
}
