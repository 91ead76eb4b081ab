/*
 * Holds the login screen, a read-only row model, and sqconnection: static state shared by the
 * screens plus the code that keeps the local SQLite file cloud.db3 in step with the cloud
 * database. The login screen's Sync menu calls sqconnection's create methods, each downloading one
 * master table through bll and replacing the local copy. Login checks the typed name and encoded
 * password against the downloaded TABLEUSER rows and stores the user's employee, voucher type and
 * prefix in static fields for later screens. sync sends orders saved on the phone to the cloud and
 * removes them locally.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.SqlClient;
using System.Data;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using Android.Content;
using Android.Preferences;
using Android.Text;
using Mono.Data.Sqlite;
using System.Threading;
using System.IO;
using SQLite;

namespace EVSAVEL
{
    /// <summary>
    /// Values are set only by the constructor, whose order differs from the properties: name,
    /// number, date, time, price list, table, invoice.
    /// </summary>
    internal class griddata
    {
        public string Name { get; private set; }
        public string No { get; private set; }
        public string PLID { get; private set; }
        public string date { get; private set; }
        public string time { get; private set; }
        public string tableID { get; private set; }
        public string InvID { get; private set; }
        
        public griddata(string Name, string no, string date, string time,string PLID,string tableID,string InvID)
        {
            this.Name = Name;
            this.No = no;
            this.PLID = PLID;
            this.date = date;
            this.time = time;
            this.tableID = tableID;
            this.InvID = InvID;
            
        }
    }
    [Activity(Label = "KOT CONNECT", Icon = "@drawable/icon")]
    public class loginactivity : Activity
    {
        Button login;
        EditText uname, pwd;
        /// <summary>
        /// Set true before the user lookup and false when a row matches; the support and fixed-code
        /// paths leave it as it was.
        /// </summary>
        bool loginfailed;
        /// <summary>
        /// encode appends to this field, so it is reset to empty before each use and cleared again
        /// right after the lookup.
        /// </summary>
        string encodedpassword = "";
        bll obj = new bll();
        sqconnection obj1 = new sqconnection();
        Spinner s;
        CheckBox chkrmember;
        private ProgressDialog progressDialog;
        SqliteConnection connection;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                base.OnCreate(savedInstanceState);
                SetContentView(Resource.Layout.login);
                Android.Graphics.Drawables.Drawable background = new Android.Graphics.Drawables.ColorDrawable(Android.Graphics.Color.ParseColor("#3aadb4"));
                ActionBar.SetBackgroundDrawable(background);
                login = FindViewById<Button>(Resource.Id.btnlogin);
                uname = FindViewById<EditText>(Resource.Id.txtun);
                pwd = FindViewById<EditText>(Resource.Id.txtpwd);
                Window.SetSoftInputMode(SoftInput.StateHidden);
                chkrmember = FindViewById<CheckBox>(Resource.Id.radiocms);
                var pref = PreferenceManager.GetDefaultSharedPreferences(Android.App.Application.Context);
                // With remember stored as "1", the saved name and password are put back into the
                // fields.
                if (pref.GetString("loginremember", "") == "1")
                {
                    string uname1 = pref.GetString("uname", "");
                    string pwd1 = pref.GetString("password", "");
                    uname.Text = uname1;
                    pwd.Text = pwd1;
                    chkrmember.Checked = true;
                }
                login.Click += login_Click;
                // For one fixed company code the fields are filled with ADMIN/ADMIN and locked,
                // and login1 lets that company in without reading TABLEUSER.
                if (sqconnection.code == "EvsaVelERPDemo36")
                {
                    uname.Text = "ADMIN";
                    pwd.Text = "ADMIN";
                    uname.Enabled = false;
                    pwd.Enabled = false;
                }
                login.Visibility = ViewStates.Visible;

            }
            catch (Exception ex)
            {

                Toast.MakeText(this, ex.Message, ToastLength.Long).Show();
            }
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            // The item ids 0 and 1 are the cases OnOptionsItemSelected switches on.
            menu.Add(0, 0, 0, "Sync");
            menu.Add(0, 1, 1, "ChangeCompany");
            return true;
        }
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            int id = item.ItemId;
            switch (id)
            {
                case 0:
                    // Each call downloads one table and replaces the local copy, one after another
                    // on the UI thread; an exception from any call leaves the handler, and the
                    // tables after it are not refreshed.
                    obj1.createvouchertable(sqconnection.cloud, sqconnection.code);
                    obj1.createusertable(sqconnection.cloud, sqconnection.code);
                    obj1.creatmaxorderno(sqconnection.cloud, sqconnection.code);
                    obj1.creatcategorytable(sqconnection.cloud, sqconnection.code);
                    obj1.creatItemtable(sqconnection.cloud, sqconnection.code);
                    obj1.createTable(sqconnection.cloud, sqconnection.code);
                    obj1.createWaiter(sqconnection.cloud, sqconnection.code);
                    obj1.createSpecialInstruction(sqconnection.cloud, sqconnection.code);
                    obj1.createPriceList(sqconnection.cloud, sqconnection.code);
                    return true;
                case 1:
                    Intent i = new Intent(this, typeof(MainActivity));
                    sqconnection.changeclient = 1;
                    Finish();
                    StartActivity(i);

                    return true;
                case Android.Resource.Id.Home:
                    Finish();
                    Intent i1 = new Intent(this, typeof(MainActivity));

                    StartActivity(i1);
                    return true;
                default:
                    return base.OnOptionsItemSelected(item);
            }
        }
        /// <summary>
        /// Back asks first: Logout ends the whole process with JavaSystem.Exit(0), and Cancel does
        /// nothing.
        /// </summary>
        public override void OnBackPressed()
        {
            Android.App.AlertDialog.Builder a = new Android.App.AlertDialog.Builder(this);
            a.SetTitle("KOT CONNECT");


            a.SetPositiveButton("Logout", delegate
            {
                Java.Lang.JavaSystem.Exit(0);

            });

            a.SetNegativeButton("Cancel", delegate
            {


            });
            a.Create().Show();
        }


        private void login_Click(object sender, EventArgs e)
        {
            // The dialog shows at once; the thread calls login1, which posts its work to the UI
            // thread, then posts the dismissal. Both are queued in that order, so the dialog
            // closes after the login work has run.
            progressDialog = ProgressDialog.Show(this, "", "Loading...", true);
            progressDialog.SetProgressStyle(ProgressDialogStyle.Spinner);
            progressDialog.Indeterminate = true;
            new Thread(new ThreadStart(() =>
            {
                login1();
                RunOnUiThread(() => progressDialog.Dismiss());
            })).Start();


        }

        public void login1()
        {
            // Everything, the database lookup included, runs on the UI thread, as it reads the
            // EditTexts, shows toasts and starts activities.
            RunOnUiThread(() =>
            {
                try
                {
                    // The support login is open only where the KOTSUPPORTPASSWORD setting gives its password.
                    if (uname.Text == "support" && pwd.Text == Environment.GetEnvironmentVariable("KOTSUPPORTPASSWORD"))
                    {
                        Intent i = new Intent(this, typeof(orderheadingactivity));
                        sqconnection.UserName = uname.Text.ToString();
                        Finish();
                        StartActivity(i);
                    }
                    else
                    {
                        if (sqconnection.code == "EvsaVelERPDemo36")
                        {
                            Intent i = new Intent(this, typeof(orderheadingactivity));
                            sqconnection.UserName = uname.Text.ToString();
                            Finish();
                            StartActivity(i);
                        }
                        else
                        {
                            Intent i = new Intent(this, typeof(orderheadingactivity));
                            sqconnection.UserName = uname.Text.ToString();
                            encodedpassword = "";
                            // A password of exactly "admin" is compared as typed; any other is
                            // upper-cased and encoded, so a matching TABLEUSER row must hold the
                            // encoded form.
                            if (pwd.Text.ToString() == "admin")
                                encodedpassword = "admin";
                            else
                                encode(pwd.Text.ToUpper());

                            string folder1 = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments);
                            Directory.CreateDirectory(folder1);
                            string dbpath1 = System.IO.Path.Combine(folder1, "cloud.db3");
                            connection = new SqliteConnection("Data Source=" + dbpath1);
                            using (var command1 = connection.CreateCommand())
                            {
                                connection.Open();
                                command1.CommandText = "select * from TABLEUSER where UserName=@username and pwd=@pwd";
                                command1.Parameters.AddWithValue("@username", uname.Text.ToUpper());
                                command1.Parameters.AddWithValue("@pwd", encodedpassword);
                                var reader = command1.ExecuteReader();
                                encodedpassword = "";
                                // Stays true unless a row matches; with no row the toast at the
                                // end asks the user to check the name and password.
                                loginfailed = true;
                                while (reader.Read())
                                {
                                    var pref = PreferenceManager.GetDefaultSharedPreferences(Android.App.Application.Context);
                                    string uname1 = uname.Text.ToString();
                                    string pwd1 = pwd.Text.ToString();
                                    pref.Edit().PutString("uname", uname1).Commit();
                                    // The password is kept only when remember is checked;
                                    // otherwise an empty string replaces any saved one.
                                    pref.Edit().PutString("password", chkrmember.Checked ? pwd1 : "").Commit();

                                    if (chkrmember.Checked == true)
                                    {
                                        pref.Edit().PutString("loginremember", "1").Commit();
                                    }
                                    else
                                    {
                                        pref.Edit().PutString("loginremember", "0").Commit();
                                    }

                                    sqconnection.waiter = reader["EmpID"].ToString();
                                    // mVchID is the voucher type that columnarsalereportactivity
                                    // reads its allowed category list by.
                                    sqconnection.mVchID = reader["KOTVchTypeID"].ToString();
                                    sqconnection.mPrefix = reader["KOTPrefix"].ToString();
                                    // A GroupID other than "1" sets privilage to "admin", group
                                    // "1" sets it empty; both open orderheadingactivity.
                                    if (reader["GroupID"].ToString() != "1")
                                    {
                                        sqconnection.privilage = "admin";
                                        loginfailed = false;
                                        Finish();
                                        StartActivity(i);
                                        loginfailed = false;
                                    }
                                    else
                                    {
                                        Finish();
                                        StartActivity(i);
                                        loginfailed = false;
                                        sqconnection.privilage = "";
                                    }


                                }
                                command1.Dispose();
                            }
                            connection.Close();

                        }
                    }
                }
                catch (Exception eg)
                {

                    var message = eg.Message;
                    // connection is still null if the failure came before it was created.
                    if (connection != null)
                    {
                        connection.Close();
                    }
                    Toast.MakeText(this, message, ToastLength.Long).Show();
                }
                if (loginfailed)
                {
                    Toast.MakeText(this, "Check Username and password", ToastLength.Long).Show();
                    login.Visibility = ViewStates.Visible;
                }

            });
        }

        /// <summary>
        /// Appends the decimal value of each ASCII byte with no separator; for example "AB" gives
        /// "6566". Encoding.ASCII turns non-ASCII characters into '?', which adds "63".
        /// </summary>
        public void encode(string word)
        {
            byte[] data = System.Text.Encoding.ASCII.GetBytes(word);
            for (int i = 0; i < data.Length; i++)
            {
                encodedpassword = encodedpassword + data[i];
            }
        }
    }

    /// <summary>
    /// The screens' shared state, and the local store (cloud.db3): downloads of the company's master data
    /// from the cloud, the lists the spinners and lists show, and the upload of the orders saved on the phone.
    /// </summary>
    internal class sqconnection
    {
        /// <summary>
        /// Static, so one value of each is shared across the process; login1 and getitems read and
        /// write them directly.
        /// </summary>
        public static string cloud, code, clientId, UserName, waiter, mVchID, mPrefix, privilage, TableName, ChairID, categoryName, Orderno, mVoucherCategoryIDS;
        /// <summary>
        /// categoryID 0 means no category filter in getitems, and tableID picks the price list it
        /// uses.
        /// </summary>
        public static int changeclient, exist, OfflineOrders, listviewdetails, PrintedOrders, edit, tableID, ccid, PriceListID, categoryID;
        // Each get method fills its list in place and returns it, so a position in an adapter indexes the list.
        public List<spinnerdata> sdata = new List<spinnerdata>();
        /// <summary>
        /// cdata holds the waiter list from getchair, idata the special instructions from
        /// getsplInstructions.
        /// </summary>
        public List<spinnerdata> cdata = new List<spinnerdata>();
        public List<spinnerdata> idata = new List<spinnerdata>();
        public List<ItemData> categorydata = new List<ItemData>();
        bll obj = new bll();
        /// <summary>
        /// SpecialFolder.Personal has the same value as MyDocuments, so this is the same cloud.db3
        /// that loginactivity and getitems open through Mono.Data.Sqlite.
        /// </summary>
        static string dbPath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "cloud.db3");

        /// <summary>
        /// DBNull becomes 0; any other value must convert to an int, or Convert throws, for example
        /// on text such as "abc".
        /// </summary>
        static int toint(object value)
        {
            return value == DBNull.Value ? 0 : Convert.ToInt32(value);
        }

        static decimal todecimal(object value)
        {
            return value == DBNull.Value ? 0 : Convert.ToDecimal(value);
        }

        /// <summary>
        /// Replaces a local table's rows, so that downloading again doubles nothing.
        /// </summary>
        void replace<T>(List<T> rows)
        {
            // Delete and insert run in one transaction, so a failed insert brings the old rows
            // back and the table is never left half filled; an empty list leaves the table empty.
            using (var db = new SQLiteConnection(dbPath))
            {
                db.RunInTransaction(() =>
                {
                    db.DeleteAll<T>();
                    db.InsertAll(rows);
                });
            }
        }

        /// <summary>
        /// The reader is disposed when the loop ends or a row mapping throws; all rows are read
        /// before anything is written locally, so a failed download leaves the local table
        /// unchanged.
        /// </summary>
        List<T> download<T>(SqlDataReader dr, Func<SqlDataReader, T> row)
        {
            var rows = new List<T>();
            using (dr)
            {
                while (dr.Read())
                {
                    rows.Add(row(dr));
                }
            }
            return rows;
        }

        public List<spinnerdata> getCompanyList(string clientid, string cloud)
        {
            sdata.Clear();
            // sdata is also the list getTable fills, so calling either method replaces the rows
            // the other put there.
            sdata.AddRange(download(obj.viewcompany(clientid, cloud), dr => new spinnerdata { Id = Convert.ToInt64(dr["companyid"]), Name = dr["COMPANYCODE"].ToString() }));
            return sdata;
        }

        public void save1(string mobile, string cloudname, string clientid, string company)
        {
            // Keeps a single TABLELOGIN row: new details replace any earlier row.
            replace(new List<TABLELOGIN> { new TABLELOGIN { mobile = mobile, cloudname = cloudname, clientid = clientid, companycode = company } });
        }

        public void createvouchertable(string cloud, string code)
        {
            // SubWindowCategoryIDs is stored as the comma-separated text that getitems later
            // splits.
            replace(download(obj.viewvouchertype(cloud, code), dr => new TABLEVOUCHER { VchID = toint(dr["VchTypeID"]), VchType = dr["VchType"].ToString(), numberingcode = dr["numberingcode"].ToString(), SubWindowCategoryIDs = dr["SubWindowCategoryIDs"].ToString() }));
        }

        public void createusertable(string cloud, string code)
        {
            replace(download(obj.insertusermaster(cloud, code), dr => new TABLEUSER { UserName = dr["UserName"].ToString(), pwd = dr["pwd"].ToString(), GroupID = dr["GroupID"].ToString(), EmpID = dr["EmpID"].ToString(), KOTVchTypeID = dr["KOTVchTypeID"].ToString(), KOTPrefix = dr["KOTPrefix"].ToString() }));
        }

        public void creatmaxorderno(string cloud, string code)
        {
            // sync calls this again after its uploads, so the local numbering follows the cloud's.
            replace(download(obj.syncstatusview1(cloud, code), dr => new TABLEORDERNO { MaxOrderNo = toint(dr["orderno"]), VoucherTypeID = toint(dr["vchtypeid"]) }));
        }

        public void creatcategorytable(string cloud, string code)
        {
            replace(download(obj.viewcategory(cloud, code), dr => new TABLECATEGORY { CategoryID = toint(dr["CategoryID"]), Category = dr["Category"].ToString() }));
        }

        public void creatItemtable(string cloud, string code)
        {
            replace(download(obj.insertitem(cloud, code), dr => new TABLEITEM { ItemID = toint(dr["ItemID"]), ItemName = dr["ItemName"].ToString(), ItemCode = dr["ItemCode"].ToString(), cid = toint(dr["CategoryID"]), Srate = todecimal(dr["Srate"]) }));
        }

        public void creatlastcompanytable(string company)
        {
            replace(new List<TABLEMEMLAST> { new TABLEMEMLAST { company = company } });
        }

        public void createTable(string cloud, string code)
        {
            // getitems reads PriceListID from here per table; a stored 0 means that table has no
            // price list.
            replace(download(obj.viewTable(cloud, code), dr => new TABLETABLE { TableId = toint(dr["TableID"]), TableName = dr["TableName"].ToString(), PriceListID = toint(dr["PriceListID"]), ccid = toint(dr["ccid"]) }));
        }

        public void createWaiter(string cloud, string code)
        {
            replace(download(obj.viewWaiter(cloud, code), dr => new TABLEWAITER { EmpID = toint(dr["EmpID"]), Name = dr["Name"].ToString() }));
        }

        public void createSpecialInstruction(string cloud, string code)
        {
            replace(download(obj.viewsplInstruction(cloud, code), dr => new TABLESPLINSTRUCTION { ID = toint(dr["ID"]), SplInstruction = dr["SplInstruction"].ToString() }));
        }

        public void createPriceList(string cloud, string code)
        {
            // The cloud column PLID is stored as PriceListID, the column getitems joins and
            // filters on.
            replace(download(obj.viewPriceList(cloud, code), dr => new TABLEPRICELIST { PriceListID = toint(dr["PLID"]), PriceList = dr["PriceList"].ToString(), PLSrate = todecimal(dr["PLSrate"]), ItemID = toint(dr["ItemID"]) }));
        }

        public List<ItemData> getcategory()
        {
            categorydata.Clear();
            using (var db = new SQLiteConnection(dbPath))
            {
                categorydata.AddRange(db.Table<TABLECATEGORY>().ToList().Select(c => new ItemData(c.Category, c.CategoryID)));
            }
            return categorydata;
        }

        /// <summary>
        /// The tables, after an "All" entry (Id 0) that the screens use as "no table filter".
        /// </summary>
        public List<spinnerdata> getTable()
        {
            sdata.Clear();
            // Position 0 in the spinner is All, and position n is the nth table in the order
            // TABLETABLE returns them.
            sdata.Add(new spinnerdata { Id = 0, Name = "All", PriceListID = "0", ccid = "0" });
            using (var db = new SQLiteConnection(dbPath))
            {
                sdata.AddRange(db.Table<TABLETABLE>().ToList().Select(t => new spinnerdata { Id = t.TableId, Name = t.TableName, PriceListID = t.PriceListID.ToString(), ccid = t.ccid.ToString() }));
            }
            return sdata;
        }

        public List<spinnerdata> getchair()
        {
            cdata.Clear();
            using (var db = new SQLiteConnection(dbPath))
            {
                cdata.AddRange(db.Table<TABLEWAITER>().ToList().Select(w => new spinnerdata { Id = w.EmpID, Name = w.Name }));
            }
            return cdata;
        }

        public List<spinnerdata> getsplInstructions()
        {
            idata.Clear();
            using (var db = new SQLiteConnection(dbPath))
            {
                idata.AddRange(db.Table<TABLESPLINSTRUCTION>().ToList().Select(i => new spinnerdata { Id = i.ID, Name = i.SplInstruction }));
            }
            return idata;
        }

        /// <summary>
        /// Uploads every order saved on the phone, line by line, through the cloud's sp_sync; an uploaded
        /// order and its lines are removed from the phone, and the numbering is read again from the cloud.
        /// </summary>
        public void sync(string cloud, string code, string vchid, string waiter)
        {
            using (var db = new SQLiteConnection(dbPath))
            {
                // ToList reads all orders first, so deleting rows inside the loop does not disturb
                // the enumeration.
                foreach (var order in db.Table<TABLEORDER>().ToList())
                {
                    // The month abbreviation from "MMM" follows the current culture, and HH gives
                    // 24-hour time.
                    string date = Convert.ToDateTime(order.InvDate).ToString("dd-MMM-yyyy HH:mm:ss");
                    foreach (var line in db.Table<TABLEORDERITEM>().Where(l => l.InvID == order.id).ToList())
                    {
                        // Each line is sent by its own call with its order's header values
                        // repeated; if a call throws, the method stops before the deletes, so that
                        // order and its lines stay on the phone and the next sync sends all of
                        // them again.
                        obj.sync(line.ItemId.ToString(), line.Rate.ToString(), line.Qty.ToString(), "0", order.AutoNum.ToString(), order.TableID.ToString(),
                            order.ccid.ToString(), waiter, vchid, UserName, date, line.InstructionID, order.InvNo, cloud, code);
                    }
                    // Lines are removed before their order, and only after every line was sent.
                    db.Table<TABLEORDERITEM>().Delete(l => l.InvID == order.id);
                    db.Delete(order);
                }
            }
            // Runs only after every order was uploaded, replacing the local order-number table
            // with a fresh download.
            creatmaxorderno(cloud, code);
        }
    }
}
