// Xamarin.Android resource constants of the app; Xamarin keeps this file in the repo and the build here does not make it.
namespace EVSAVEL
{
    public partial class Resource
    {
        public partial class Drawable
        {
            public const int icon = 2130837504;
            public const int Image2 = 2130837505;
            public const int Image3 = 2130837506;
            public const int Image4 = 2130837507;
            public const int Image5 = 2130837508;
        }

        public partial class Id
        {
            public const int btnAdd = 2131034112;
            public const int btnaddInstruction = 2131034113;
            public const int btnCancel = 2131034114;
            public const int btndelete = 2131034115;
            public const int btnlogin = 2131034116;
            public const int btnminus = 2131034117;
            public const int btnplus = 2131034118;
            public const int btnSave = 2131034119;
            public const int btnUpdateCart = 2131034120;
            public const int btnview = 2131034121;
            public const int btnViewCart = 2131034122;
            public const int Chair = 2131034123;
            public const int comboValue = 2131034124;
            public const int CTlabelName = 2131034125;
            public const int gridview = 2131034126;
            public const int idsave = 2131034127;
            public const int imgbtn = 2131034128;
            public const int imgnewkot = 2131034129;
            public const int imgOfflineKOT = 2131034130;
            public const int imgPendingKOT = 2131034131;
            public const int imgTableshift = 2131034132;
            public const int imgUpload = 2131034133;
            public const int layoutcompany = 2131034134;
            public const int layouttoolbar1 = 2131034135;
            public const int linheading = 2131034136;
            public const int linlistheading = 2131034137;
            public const int linlistheading2 = 2131034138;
            public const int linorderheading = 2131034139;
            public const int listItemTextView = 2131034140;
            public const int listView = 2131034141;
            public const int lstgridview = 2131034142;
            public const int Ok = 2131034143;
            public const int picker_title = 2131034144;
            public const int picker_todo = 2131034145;
            public const int radiocms = 2131034146;
            public const int radioGroup1 = 2131034147;
            public const int select1 = 2131034148;
            public const int spinner4 = 2131034149;
            public const int spinnercategory = 2131034150;
            public const int spinnertable = 2131034151;
            public const int splListView2 = 2131034152;
            public const int Table = 2131034153;
            public const int tax = 2131034154;
            public const int txtactionbarheading = 2131034155;
            public const int txtAmount = 2131034156;
            public const int txtCartID = 2131034157;
            public const int txtCartTotal = 2131034158;
            public const int txtclientid1 = 2131034159;
            public const int txtcloudname1 = 2131034160;
            public const int txtCustomer = 2131034161;
            public const int txtdate = 2131034162;
            public const int txtitemename = 2131034163;
            public const int txtKOTActionBarHeading = 2131034164;
            public const int txtmobile1 = 2131034165;
            public const int txtnewkot = 2131034166;
            public const int txtOfflineKOT = 2131034167;
            public const int txtOrder = 2131034168;
            public const int txtorderheading = 2131034169;
            public const int txtPendingKOT = 2131034170;
            public const int txtpwd = 2131034171;
            public const int txtqty = 2131034172;
            public const int txtsearch = 2131034173;
            public const int txtserver = 2131034174;
            public const int txtspecialinstruction = 2131034175;
            public const int txtsrate = 2131034176;
            public const int txtTable = 2131034177;
            public const int txttableNo = 2131034178;
            public const int txtTableshift = 2131034179;
            public const int txttime = 2131034180;
            public const int txtun = 2131034181;
            public const int txtUpload = 2131034182;
            public const int viewPager = 2131034183;
        }

        public partial class Layout
        {
            public const int activitypendingorderlistview = 2130903040;
            public const int cartlayout = 2130903041;
            public const int CartRow = 2130903042;
            public const int category = 2130903043;
            public const int columnarlayout = 2130903044;
            public const int griddata_adapter = 2130903045;
            public const int gridrow = 2130903046;
            public const int list_item = 2130903047;
            public const int listItem = 2130903048;
            public const int listpage = 2130903049;
            public const int Login = 2130903050;
            public const int login = 2130903051;
            public const int maingrid1data = 2130903052;
            public const int maingriddata = 2130903053;
            public const int pickerlayout = 2130903054;
            public const int pickerTaxactiveLayout = 2130903055;
            public const int spinnerlayout = 2130903056;
            public const int SpinnerLogin = 2130903057;
            public const int thirdtest = 2130903058;
            public const int viewcartlist = 2130903059;
        }
    }
}
