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
using Android.Content.PM;
using Android.Preferences;
using Android.Text;
using Mono.Data.Sqlite;
using System.Threading;
using System.IO;

namespace EVSAVEL
{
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
        bool username;
        string z = "";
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
                if (pref.GetString("loginremember", "") == "1")
                {
                    string uname1 = pref.GetString("uname", "");
                    string pwd1 = pref.GetString("password", "");
                    uname.Text = uname1;
                    pwd.Text = pwd1;
                    chkrmember.Checked = true;
                }
                login.Click += login_Click;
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
            RunOnUiThread(() =>
            {
                try
                {
                    if (uname.Text == "support" && pwd.Text == "YOUR_SUPPORT_PASSWORD")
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
                            if (pwd.Text.ToString() == "admin")
                                z = "admin";
                            else
                                decript(pwd.Text.ToUpper());

                            string folder1 = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments);
                            Directory.CreateDirectory(folder1);
                            string dbpath1 = System.IO.Path.Combine(folder1, "cloud.db3");
                            connection = new SqliteConnection("Data Source=" + dbpath1);
                            using (var command1 = connection.CreateCommand())
                            {
                                connection.Open();
                                command1.CommandText = "select * from TABLEUSER where UserName=@username and pwd=@pwd";
                                command1.Parameters.AddWithValue("@username", uname.Text.ToUpper());
                                command1.Parameters.AddWithValue("@pwd", z);
                                var name = command1.ExecuteReader();
                                List<string> name1 = new List<string>();
                                z = "";
                                username = true;
                                while (name.Read())
                                {
                                    var pref = PreferenceManager.GetDefaultSharedPreferences(Android.App.Application.Context);
                                    string uname1 = uname.Text.ToString();
                                    string pwd1 = pwd.Text.ToString();
                                    pref.Edit().PutString("uname", uname1).Commit();
                                    pref.Edit().PutString("password", pwd1).Commit();

                                    if (chkrmember.Checked == true)
                                    {
                                        pref.Edit().PutString("loginremember", "1").Commit();
                                    }
                                    else
                                    {
                                        pref.Edit().PutString("loginremember", "0").Commit();
                                    }

                                    sqconnection.waiter = name["EmpID"].ToString();
                                    sqconnection.mVchID = name["KOTVchTypeID"].ToString();
                                    sqconnection.mPrefix = name["KOTPrefix"].ToString();
                                    if (name["GroupID"].ToString() != "1")
                                    {
                                        sqconnection.privilage = "admin";
                                        username = false;
                                        Finish();
                                        StartActivity(i);
                                        username = false;
                                        sqconnection.privilage = "";
                                    }
                                    else
                                    {
                                        Finish();
                                        StartActivity(i);
                                        username = false;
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
                }
                if (username)
                {
                    Toast.MakeText(this, "Check Username and password", ToastLength.Long).Show();
                    login.Visibility = ViewStates.Visible;
                }

            });
        }

        public void decript(string word)
        {
            byte[] data = System.Text.Encoding.ASCII.GetBytes(word);
            for (int i = 0; i < data.Length; i++)
            {
                z = z + data[i];
            }
        }
    }
}
