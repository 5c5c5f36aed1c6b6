namespace App1
{
    public partial class Resource
    {
        public partial class Id
        {
            public const int btncallrm = 2131230720;
            public const int btnProfile = 2131230721;
            public const int btnSaveprofile = 2131230722;
            public const int btnsmsrm = 2131230723;
            public const int imgv = 2131230724;
            public const int lvmembers = 2131230725;
            public const int toolbar = 2131230726;
            public const int tvheadercontact = 2131230727;
            public const int tvmemberid = 2131230728;
            public const int tvmembername = 2131230729;
            public const int txtAddress = 2131230730;
            public const int txtContactno = 2131230731;
            public const int txtEmailAddress = 2131230732;
            public const int txtFirstname = 2131230733;
            public const int txtLastname = 2131230734;
            public const int txtPassword = 2131230735;
        }

        public partial class Layout
        {
            public const int activity_main = 2131296256;
            public const int member_list_details = 2131296257;
            public const int members_list_grid = 2131296258;
            public const int templateprofile = 2131296259;
        }
    }
}
