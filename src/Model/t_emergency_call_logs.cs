/*
 * Shape of one emergency call log record; in the tests, is_call is 1 for a call and 0 for a text
 * message.
 */
using System;

namespace App1.Model
{
    public class t_emergency_call_logs
    {
        public int emergency_log_id { get; set; }
        public int caller_id { get; set; }
        public int response_member_id { get; set; }
        public int is_call { get; set; }
        public string caller_number { get; set; }
        public string geolocation { get; set; }
        public DateTime log_datetime { get; set; }
    }
}
