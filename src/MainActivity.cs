/*
 * Registration screen that ties the device to a cloud name, client ID and company before the login
 * screen opens. On start, save() reads TABLELOGIN from the local cloud.db3. If rows exist and
 * changeclient is not 1, it sends the user straight to loginactivity; otherwise the fields stay
 * open for input or are prefilled from the stored row. Select loads the company list into the
 * spinner and reveals OK. With all fields filled, ok_Click wipes and recreates every local table,
 * and sync() then registers the device and downloads the company's data before loginactivity
 * opens. The cloud name, company code and client ID reach later screens through static fields on
 * sqconnection.
 */
using System;
using Android.App;
using Android.OS;
using Android.Widget;
using SQLite;
using System.Data.SqlClient;
using System.IO;
using Mono.Data.Sqlite;
using Android;
using System.Linq;
using Android.Content;
using Java.Lang;
using System.Threading.Tasks;
using Android.Preferences;
using Android.Graphics.Drawables;
using Android.Graphics;
using Android.Views;
using Android.Telephony;

namespace EVSAVEL
{
    /// <summary>
    /// MainLauncher = true makes this the screen the launcher opens first.
    /// </summary>
    [Activity(Label = "KOTCONNECT", MainLauncher = true, Icon = "@drawable/icon")]
    public class MainActivity : Activity
    {
        /// <summary>
        /// obj carries the countcompany, viewcompany, getclientwithimei and insertimei calls made
        /// by the handlers below.
        /// </summary>
        bll obj = new bll();
        /// <summary>
        /// obj1 supplies the company list for the spinner, the sdata list that spinner positions
        /// index into, the login save and the table downloads in sync().
        /// </summary>
        sqconnection obj1 = new sqconnection();
        string companyname = string.Empty;
        string telephonyDeviceID = string.Empty;

        EditText txtcloudname, txtclientid, txtmobile;
        /// <summary>
        /// Both database layers in this class open this one file: the Mono.Data.Sqlite connection
        /// below and the sqlite-net connection in ok_Click. The tables CreateTable builds are
        /// therefore the ones save() and online() query.
        /// </summary>
        static readonly string dbPath = System.IO.Path.Combine(
       System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments), "cloud.db3");
        /// <summary>
        /// This single connection is shared by save() and online(). Each of them opens it for its
        /// own statement and closes it afterwards.
        /// </summary>
        SqliteConnection connection = new SqliteConnection("Data Source=" + dbPath);
        LinearLayout layout;
        Spinner spinner;
        Button select;
        /// <summary>
        /// Set true in save() whenever the TABLELOGIN query completes, even with zero rows. The ok
        /// handler needs it true, together with a positive company count, to take the
        /// returning-device path.
        /// </summary>
        bool registered;
        int companycount;
        string id;
        string name;
        int companyid;
        string mobile;
        /// <summary>
        /// Set to 1 by the ok handler before it calls online(), which then skips both device-record
        /// inserts.
        /// </summary>
        int update;
        int changeclient;
        Button ok;
        string cloud, code;
        ProgressDialog progressDialog;
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.Login); // Set our view from the "main" layout resource
            Android.Graphics.Drawables.ColorDrawable colordemo = new Android.Graphics.Drawables.ColorDrawable(Android.Graphics.Color.ParseColor("#3aadb4"));
            this.ActionBar.SetBackgroundDrawable(colordemo);

            layout = FindViewById<LinearLayout>(Resource.Id.layouttoolbar1);
            ok = FindViewById<Button>(Resource.Id.Ok);
            select = FindViewById<Button>(Resource.Id.select1);
            txtcloudname = FindViewById<EditText>(Resource.Id.txtcloudname1);
            txtclientid = FindViewById<EditText>(Resource.Id.txtclientid1);
            txtmobile = FindViewById<EditText>(Resource.Id.txtmobile1);
            spinner = FindViewById<Spinner>(Resource.Id.spinner4);
            // This second lookup replaces the toolbar layout, so layout ends up as the company
            // layout that select_Click makes visible.
            layout = FindViewById<LinearLayout>(Resource.Id.layoutcompany);
            try
            {
                // If reading the static flag throws, changeclient falls back to 0 and save() still
                // runs, so the stored-login check happens on every start.
                changeclient = sqconnection.changeclient;
                // save() may call Finish and open loginactivity. OnCreate still runs to its end
                // and attaches the handlers below.
                save();
            }
            catch (System.Exception e)
            {
                changeclient = 0;
                save();
            }
            Window.SetSoftInputMode(Android.Views.SoftInput.StateHidden);
            // OK stays hidden until select_Click has filled the company spinner, because the
            // download started from ok_Click reads spinner.SelectedItem.
            ok.Visibility = Android.Views.ViewStates.Gone;


            // This handler and ok_Click are both attached to the same button, so one tap runs
            // both; ok_Click does its work only when all three fields are filled.
            ok.Click += delegate
            {
                var intent = new Android.Content.Intent(this, typeof(loginactivity));
                try
                {
                    // The first row's id value from countcompany is taken as the number of
                    // matching companies for this client ID and cloud name.
                    var v = obj.countcompany(txtclientid.Text, txtcloudname.Text);
                    v.Read();
                    // Convert.ToInt32 throws for text that is not a number, and the catch below
                    // shows that message in a toast. Read() is not checked, so an empty result
                    // also ends up in the catch.
                    companycount = Convert.ToInt32(v["id"].ToString());
                    v.Close();
                    // The returning-device branch below needs at least one blank field, a
                    // completed TABLELOGIN read in save() and a company count above zero. Any
                    // other combination shows the check-details toast.
                    if (txtcloudname.Text != "" && txtclientid.Text != "" && txtmobile.Text != "")
                    {
                    }
                    else if (registered == true && companycount > 0)
                    {
                        // Finish only marks the activity to close, so every step after
                        // StartActivity still runs inside this handler.
                        sqconnection.exist = 1;
                        Finish();
                        StartActivity(intent);
                        // With update at 1, online() only copies the mobile text into
                        // telephonyDeviceID and skips its inserts. The device lookup below is
                        // therefore keyed by that mobile text.
                        update = 1;
                        online();
                        var existimei = obj.getclientwithimei(telephonyDeviceID, txtclientid.Text);
                        existimei.Read();
                        if (existimei.HasRows)
                        {

                            // A BLNBlocked value of "1" ends with a toast. Any other value records
                            // an "update" entry through insertimei, with empty mobile and company.
                            if (existimei["BLNBlocked"].ToString() == "1")
                            {
                                Toast.MakeText(this, "Blocked", ToastLength.Long).Show();
                            }
                            else
                            {
                                string state = "update";
                                // The format is day, three-letter month, four-digit year and
                                // 24-hour time, the same one online() uses.
                                string date = System.DateTime.Now.ToString("dd-MMM-yyyy HH:mm:ss");

                                obj.insertimei(txtclientid.Text, telephonyDeviceID.ToString(), date.ToString(),
                                    "", "", state.ToString());

                                // loginactivity is opened again only when the fields match the
                                // client ID and cloud name kept by save() or save1(). Otherwise
                                // the user is asked to correct the details.
                                if ((txtclientid.Text == id.ToString()) && (txtcloudname.Text == name))
                                {
                                    Finish();
                                    StartActivity(intent);
                                }

                                else
                                {
                                    Toast.MakeText(this, "Please Correct the Registration details", ToastLength.Long).Show();
                                }
                            }

                        }
                        existimei.Close();
                    }
                    else
                    {
                        Toast.MakeText(this, "Check CloudDetails , ClientID & MobileNumber ", ToastLength.Long).Show();
                    }




                }
                catch (System.Exception e2)
                {
                    string s = e2.Message;
                    Toast.MakeText(this, s, ToastLength.Long).Show();
                }


            };
            select.Click += select_Click;
            spinner.ItemSelected += spinner_ItemSelected;
            // This handler is added after the anonymous handler, so on each tap the anonymous one
            // runs first.
            ok.Click += ok_Click;


        }

        /// <summary>
        /// async void lets the tap handler await the download without blocking the UI thread. A
        /// failure inside sync() surfaces at the await and lands in this method's catch.
        /// </summary>
        async void ok_Click(object sender, EventArgs e)
        {
            // A blank field is the registered path of the handler above, which only forwards.
            if (txtcloudname.Text == "" || txtclientid.Text == "" || txtmobile.Text == "")
            {
                return;
            }
            try
            {


                // The dialog is shown before the table reset so it covers both the reset and the
                // download; the catch dismisses it on failure.
                progressDialog = ProgressDialog.Show(this, "", "Please wait while updating...", true);
                progressDialog.SetProgressStyle(ProgressDialogStyle.Spinner);
                progressDialog.Indeterminate = true;
                SQLite.SQLiteConnection conn = new SQLite.SQLiteConnection(dbPath);
                // Every local table is dropped and then rebuilt empty, so registering again erases
                // stored orders, items, users and the saved login along with everything else.
                conn.Execute("DROP TABLE IF EXISTS " + "TABLETEMP" + " ");
                conn.Execute("DROP TABLE IF EXISTS " + "TABLEORDER" + " ");
                conn.Execute("DROP TABLE IF EXISTS " + "TABLEORDERITEM" + " ");
                conn.Execute("DROP TABLE IF EXISTS " + "TABLELOGIN" + " ");
                conn.Execute("DROP TABLE IF EXISTS " + "TABLEUSER" + " ");
                conn.Execute("DROP TABLE IF EXISTS " + "TABLEORDERNO" + " ");
                conn.Execute("DROP TABLE IF EXISTS " + "TABLEVOUCHER" + " ");
                conn.Execute("DROP TABLE IF EXISTS " + "TABLEIMEI" + " ");
                conn.Execute("DROP TABLE IF EXISTS " + "TABLEITEM" + " ");
                conn.Execute("DROP TABLE IF EXISTS " + "TABLECATEGORY" + " ");
                conn.Execute("DROP TABLE IF EXISTS " + "TABLETABLE" + " ");
                conn.Execute("DROP TABLE IF EXISTS " + "TABLEWAITER" + " ");
                conn.Execute("DROP TABLE IF EXISTS " + "TABLEMEMLAST" + " ");
                conn.Execute("DROP TABLE IF EXISTS " + "TABLESPLINSTRUCTION" + " ");
                conn.Execute("DROP TABLE IF EXISTS " + "TABLEPRICELIST" + " ");

                // The stored uname and password entries in the default shared preferences are
                // blanked, so values from an earlier registration do not remain.
                ISharedPreferences prefs1 = PreferenceManager.GetDefaultSharedPreferences(Android.App.Application.Context);
                ISharedPreferencesEditor editor1 = prefs1.Edit();
                editor1.PutString("uname", "");
                editor1.Commit();
                ISharedPreferences prefs2 = PreferenceManager.GetDefaultSharedPreferences(Android.App.Application.Context);
                ISharedPreferencesEditor editor2 = prefs2.Edit();
                editor2.PutString("password", "");
                editor2.Commit();
                // The tables are recreated empty, with the columns declared in sqlitedal.cs,
                // before sync() runs.
                conn.CreateTable<TABLEORDER>();
                conn.CreateTable<TABLEORDERITEM>();
                conn.CreateTable<TABLETEMP>();
                conn.CreateTable<TABLELOGIN>();
                conn.CreateTable<TABLEUSER>();
                conn.CreateTable<TABLEORDERNO>();
                conn.CreateTable<TABLEVOUCHER>();
                conn.CreateTable<TABLEIMEI>();
                conn.CreateTable<TABLEITEM>();
                conn.CreateTable<TABLECATEGORY>();
                conn.CreateTable<TABLETABLE>();
                conn.CreateTable<TABLEWAITER>();
                conn.CreateTable<TABLEMEMLAST>();
                conn.CreateTable<TABLESPLINSTRUCTION>();
                conn.CreateTable<TABLEPRICELIST>();
                conn.Close();



                // sync() passes a failed download on to the catch below, so the login screen
                // opens only after a complete download.
                await sync();
                progressDialog.Dismiss();
                var intent = new Android.Content.Intent(this, typeof(loginactivity));
                // cloud and code were set inside sync(), and id inside save1(). These statics hand
                // them to loginactivity and later screens.
                sqconnection.cloud = cloud;
                sqconnection.code = code;
                sqconnection.clientId = id;
                Finish();
                StartActivity(intent);

            }
            catch (System.Exception e2)
            {
                // After a failed download the reset tables stay empty and this screen remains open
                // for another try.
                progressDialog.Dismiss();
                Toast.MakeText(this, e2.Message, ToastLength.Long).Show();
            }
        }


        public void alertmsg(string s)
        {
            AlertDialog.Builder alert = new AlertDialog.Builder(this);
            alert.SetTitle(@"KOT CONNECT");
            alert.SetMessage(s);
            alert.SetPositiveButton("Yes", (senderAlert, args) =>
            {
                return;
            });
            alert.SetNegativeButton("Cancel", (senderAlert, args) =>
            {
                return;

            });

            Dialog dialog = alert.Create();
            dialog.Show();
        }

        private void spinner_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            try
            {

                // The spinner position is used as an index into obj1.sdata. The adapter's list
                // must come from the same getCompanyList call that filled sdata, or the position
                // points at the wrong company.
                companyid = Convert.ToInt32(obj1.sdata.ElementAt(e.Position).Id.ToString());


                companyname = obj1.sdata.ElementAt(e.Position).Name.ToString();


            }
            catch (System.Exception ex)
            {
                Toast.MakeText(this, ex.Message, ToastLength.Long).Show();
            }



        }

        /// <summary>
        /// Shows the company layout and fills the spinner from obj1.getCompanyList for the typed
        /// client ID and cloud name, then swaps the Select button for OK. A failure leaves Select
        /// visible and OK hidden, and shows the message in a toast.
        /// </summary>
        private void select_Click(object sender, EventArgs e)
        {
            try
            {
                layout.Visibility = ViewStates.Visible;
                obj.viewcompany(txtclientid.Text.ToString(), txtcloudname.Text.ToString());
                var spinneradapter = new spinnerAdapter(this, Resource.Layout.SpinnerLogin, obj1.getCompanyList(txtclientid.Text.ToString(), txtcloudname.Text.ToString()));

                spinner.Adapter = spinneradapter; spinneradapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem); select.Visibility = ViewStates.Gone;
                ok.Visibility = ViewStates.Visible;
            }
            catch (System.Exception e1)
            {

                Toast.MakeText(this, e1.Message, ToastLength.Long).Show();
            }




        }


        /// <summary>
        /// Back ends the whole process with exit code 0 instead of only closing this activity.
        /// </summary>
        public override void OnBackPressed()
        {
            Java.Lang.JavaSystem.Exit(0);
        }
        void demo_Click(object sender, EventArgs e)
        {



        }



        public string imei()
        {

            TelephonyManager telephonyManager = (TelephonyManager)this.GetSystemService(Context.TelephonyService);
            string deviceId = telephonyManager.GetDeviceId(1);

            return deviceId;

        }

        /// <summary>
        /// Runs on the thread-pool thread of sync(). It stores the login through obj1.save1, writes
        /// the device record through online(), and only then keeps id, name and mobile for the ok
        /// handler's comparison.
        /// </summary>
        public void save1()
        {
            try
            {
                // Any exception here is passed on, so id, name and mobile are never left unset.
                obj1.save1(txtmobile.Text.ToString(), txtcloudname.Text.ToString(), txtclientid.Text.ToString(), spinner.SelectedItem.ToString());
                online();
                id = txtclientid.Text;
                name = txtcloudname.Text;
                mobile = txtmobile.Text;
            }
            catch (System.Exception ex)
            {
                string s = ex.Message;
                throw;
            }




        }

        /// <summary>
        /// Records the device against the client ID. telephonyDeviceID is overwritten with the
        /// mobile field's text each time, so that text is what goes into the imei column. When
        /// update is not 1, the same six values go both to obj.insertimei and into the local
        /// TABLEIMEI with status "insert".
        /// </summary>
        public void online()
        {
            telephonyDeviceID = txtmobile.Text;
            string state = "insert";
            string date = System.DateTime.Now.ToString("dd-MMM-yyyy HH:mm:ss");
            if (update != 1)
            {

                obj.insertimei(txtclientid.Text, telephonyDeviceID.ToString(), date,
                    txtmobile.Text, spinner.SelectedItem.ToString(), state.ToString());
                // Closing first puts the shared connection in a known closed state before Open.
                connection.Close();
                connection.Open();
                SqliteCommand cmd = connection.CreateCommand();

                // The column names here must match TABLEIMEI in sqlitedal.cs. The values are bound
                // as parameters, so quotes typed into the fields need no escaping.
                cmd.CommandText = "insert into " + "TABLEIMEI" + "(" + "clientid,imei,date,mobile,company,status" + ")" + "values(@clientid,@imei,@date,@mobile,@company,@status)";
                cmd.Parameters.AddWithValue("@clientid", txtclientid.Text);
                cmd.Parameters.AddWithValue("@imei", telephonyDeviceID.ToString());
                cmd.Parameters.AddWithValue("@date", date);
                cmd.Parameters.AddWithValue("@mobile", txtmobile.Text);
                cmd.Parameters.AddWithValue("@company", spinner.SelectedItem.ToString());
                cmd.Parameters.AddWithValue("@status", state.ToString());

                cmd.ExecuteNonQuery();
                cmd.Dispose();
                connection.Close();

            }
        }


        /// <summary>
        /// Looks for a stored registration in TABLELOGIN. When sqconnection.changeclient is 1, each
        /// row's client ID, cloud name and mobile are copied into the fields, so the last row wins.
        /// Otherwise each row sets the sqconnection statics and opens loginactivity.
        /// </summary>
        public void save()
        {

            try
            {
                using (SqliteCommand cmd = connection.CreateCommand())
                {
                    connection.Open();

                    cmd.CommandText = "SELECT cloudname,clientid,mobile" + ",companycode from " + "TABLELOGIN" + "";
                    SqliteDataReader dr = cmd.ExecuteReader();
                    while (dr.Read())
                    {
                        if (sqconnection.changeclient == 1)
                        {
                            txtclientid.Text = dr["clientid"].ToString();
                            txtcloudname.Text = dr["cloudname"].ToString();
                            txtmobile.Text = dr["mobile"].ToString();
                        }
                        else
                        {
                            id = dr["clientid"].ToString();
                            name = dr["cloudname"].ToString();
                            mobile = dr["mobile"].ToString();
                            companyname = dr["companycode"].ToString();
                            var intent = new Android.Content.Intent(this, typeof(loginactivity));
                            sqconnection.cloud = name;
                            sqconnection.clientId = id;
                            sqconnection.code = companyname;
                            sqconnection.exist = 1;
                            Finish();
                            StartActivity(intent);
                        }
                    }
                    cmd.Dispose();

                    connection.Close();
                }
                registered = true;
            }
            catch (System.Exception ex)
            {
                // Any exception skips the line that sets registered to true, so the
                // returning-device path in the ok handler stays closed.
                if (ex.Message == "SQLite error\r\nno such table: LOGINTABLE")
                {
                    registered = false;
                }
            }
        }

        /// <summary>
        /// Runs registration and downloads on a thread-pool thread through Task.Run. save1 comes
        /// first; each download then receives the cloud name and the company text chosen in the
        /// spinner.
        /// </summary>
        private async Task sync()
        {
            await Task.Run(() =>
            {
                try
                {
                    save1();
                    cloud = txtcloudname.Text.ToString();
                    // code is the spinner item's ToString text, the same value that save1 and
                    // creatlastcompanytable receive.
                    code = spinner.SelectedItem.ToString();
                    obj1.createvouchertable(cloud, code);
                    obj1.createusertable(cloud, code);
                    obj1.creatmaxorderno(cloud, code);
                    obj1.creatcategorytable(cloud, code);
                    obj1.creatItemtable(cloud, code);
                    obj1.creatlastcompanytable(spinner.SelectedItem.ToString());

                    obj1.createTable(cloud, code);

                    obj1.createWaiter(cloud, code);
                    obj1.createSpecialInstruction(cloud, code);
                    obj1.createPriceList(cloud, code);

                }
                catch (System.Exception e)

                {
                    // The error is passed back to ok_Click, which shows it on the UI thread.
                    throw;
                }
            });


        }



    }
}
