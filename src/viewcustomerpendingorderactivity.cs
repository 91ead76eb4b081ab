/*
 * Shows the waiter's pending orders in a grid and lets the user filter them by table, open one, or
 * move one to another table. The OfflineOrders mode picks the source: 1 reads the local SQLite
 * file through offlinekot, and 2 or 3 query SQL Server through PendingKot. Both loaders clear and
 * refill the shared sdata list and return that same list, so the grid adapter and List_ItemClick
 * index the same rows. A click copies the row into static sqconnection fields. In mode 3 it can
 * instead open a table-picker dialog whose choice updates the order on the server and reloads the
 * grid.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;

using Android.App;
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Views;
using Android.Widget;
using Mono.Data.Sqlite;

namespace EVSAVEL
{
    /// <summary>
    /// Activity without an action bar; its state lives in instance fields plus static sqconnection
    /// values shared with the other activities it starts.
    /// </summary>
    [Activity(Theme = "@style/NoActionBar")]
    public class viewcustomerpendingorderactivity : Activity
    {
        bll obj = new bll();
        string cloud, code;
        private string VchID;
        string id;
        string user;
        string click;
        string tableid;
        sqconnection obj1 = new sqconnection();
        /// <summary>
        /// Static path to the local SQLite database in the personal folder, read only in offline
        /// mode.
        /// </summary>
        static string dbPath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments), "cloud.db3");
        /// <summary>
        /// Rows currently bound to the grid; every loader returns this same instance, and item
        /// clicks look rows up by position here.
        /// </summary>
        List<griddata> sdata = new List<griddata>();
        /// <summary>
        /// One SQLite connection reused for every offline load, so it is opened and closed per call
        /// rather than disposed.
        /// </summary>
        SqliteConnection connection = new SqliteConnection("Data Source=" + dbPath);
        private GridView list;
        string OrderNo;
        Spinner spinnertable;
        Dialog radiodialog;
        string PLID2;
        protected override void OnCreate(Bundle savedInstanceState)
        {

            base.OnCreate(savedInstanceState);
            // Create your application here
            SetContentView(Resource.Layout.activitypendingorderlistview);
            spinnertable = FindViewById<Spinner>(Resource.Id.spinnercategory);
            list = FindViewById<GridView>(Resource.Id.gridview);
            spinnertable.Visibility = ViewStates.Visible;
            // Setting TableName to "All" before the search makes the loop below preselect the
            // "All" entry, if the table list contains one.
            sqconnection.TableName = "All";
            var tableadapter = new spinnerAdapter(this, Resource.Layout.spinnerlayout, obj1.getTable());
            spinnertable.Adapter = tableadapter;
            if (sqconnection.TableName != null)
            {
                // The loop assumes obj1.sdata holds the same entries in the same order as the
                // spinner adapter, because the matching index i is passed straight to
                // SetSelection.
                for (int i = 0; i < obj1.sdata.Count; i++)
                {
                    string name = obj1.sdata.ElementAt(i).Name.ToString();
                    if (sqconnection.TableName == name)
                    {
                        spinnertable.SetSelection(i);
                        break;
                    }
                }
            }
            tableadapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
            // Modes 2 and 3 load from the server and mode 1 from the local file; any other mode
            // leaves the grid without an adapter.
            if (sqconnection.OfflineOrders == 2 || sqconnection.OfflineOrders == 3)
            {
                sdata = PendingKot("All");
                var orderadapter = new gridadapter(this, Resource.Layout.griddata_adapter, sdata);
                list.Adapter = orderadapter;
            }
            else if (sqconnection.OfflineOrders == 1)
            {

                sdata = offlinekot("All");
                var orderadapter = new gridadapter(this, Resource.Layout.griddata_adapter, sdata);
                list.Adapter = orderadapter;
            }
            // Handlers are attached after the first load, so the preselection above does not go
            // through the ItemSelected code path here.
            list.ItemClick += List_ItemClick;
            spinnertable.ItemSelected += Spinnertable_ItemSelected;
        }

        /// <summary>
        /// Reloads the grid for the chosen table, with e.Position indexing obj1.sdata. An entry
        /// named "All" loads every order whatever its Id is, and any other entry filters by its Id.
        /// </summary>
        private void Spinnertable_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            if (sqconnection.OfflineOrders == 2 || sqconnection.OfflineOrders == 3)
            {
                // tableid is stored in the field, so Radiomiss_Click later overwrites the same
                // value with the table picked in the dialog.
                tableid = obj1.sdata.ElementAt(e.Position).Id.ToString();
                if (obj1.sdata.ElementAt(e.Position).Name.ToString() == "All")
                {
                    list.Adapter = new gridadapter(this, Resource.Layout.griddata_adapter, PendingKot("All"));
                }
                else
                {
                    list.Adapter = new gridadapter(this, Resource.Layout.griddata_adapter, PendingKot(tableid));
                }
            }
            if (sqconnection.OfflineOrders == 1)
            {
                tableid = obj1.sdata.ElementAt(e.Position).Id.ToString();
                if (obj1.sdata.ElementAt(e.Position).Name.ToString() == "All")
                {

                    list.Adapter = new gridadapter(this, Resource.Layout.griddata_adapter, offlinekot("All"));
                }

                else
                {

                    list.Adapter = new gridadapter(this, Resource.Layout.griddata_adapter, offlinekot(tableid));
                }
            }
        }

        /// <summary>
        /// Starts the order heading screen and finishes this one, instead of returning to whatever
        /// was below on the back stack.
        /// </summary>
        public override void OnBackPressed()
        {
            var intent = new Intent(this, typeof(orderheadingactivity));
            this.Finish();
            StartActivity(intent);
            return;
        }
        /// <summary>
        /// Reports only whether the device has an active connected network, not whether the SQL
        /// server can be reached; any exception while asking counts as offline.
        /// </summary>
        public bool IsConnected { // Checking a Connection of Internet is Available or not
            get
            {
                try
                {
                    ConnectivityManager connectivityManager = (ConnectivityManager)GetSystemService(Context.ConnectivityService);
                    NetworkInfo activeNetworkInfo = connectivityManager.ActiveNetworkInfo;
                    return (activeNetworkInfo != null && activeNetworkInfo.IsConnected);
                }
                catch (Exception e)
                {
                    return false;
                }
            }
        }
        List<griddata> offlinekot(string tableid)
        {
            try
            {
                using (SqliteCommand dbcmd = connection.CreateCommand())
                {
                    connection.Open();
                    if (tableid == "All")
                    {
                        dbcmd.CommandText = "select  o._Id,o.TableID,o.InvNo as OrderNo,c.TableName as TableName,o.BillAmt as BillAmt,o.PLid,o.InvDate from TABLEORDER o  inner join TABLETABLE c on o.TableID=c.TableId order by o.TableID ";
                    }
                    else
                    {

                        dbcmd.CommandText = "select  o._Id,o.TableID,o.InvNo as OrderNo,c.TableName as TableName,o.BillAmt as BillAmt,o.PLid,o.InvDate from TABLEORDER o  inner join TABLETABLE c on o.TableID=c.TableId where o.TableID=@tableid order by o.TableID ";
                        dbcmd.Parameters.AddWithValue("@tableid", tableid);
                    }
                    SqliteDataReader reader = dbcmd.ExecuteReader();
                    // An empty result shows a toast and returns the cleared list; the connection
                    // is closed here because this path skips the close at the end.
                    if (!reader.HasRows)
                    {
                        Toast.MakeText(this, "No Pending Orders", ToastLength.Long).Show();
                        dbcmd.Dispose(); connection.Close(); sdata.Clear();
                        return sdata;
                    }
                    sdata.Clear();
                    while (reader.Read())
                    {
                        // Offline rows carry no separate time or invoice id, so InvDate fills both
                        // the date and time slots and OrderNo fills the last slot, which
                        // List_ItemClick reads as InvID.
                        sdata.Add(new griddata(reader["OrderNo"].ToString(), reader["TableName"].ToString(), reader["InvDate"].ToString(), reader["InvDate"].ToString(), reader["PLid"].ToString(), reader["tableID"].ToString(), reader["OrderNo"].ToString()));
                    }
                    reader.Close();
                    reader.Dispose();
                    connection.Close();
                }
            }
            catch (Exception e)
            {
                string smsg = e.Message;
                connection.Close();
                Toast.MakeText(this, smsg, ToastLength.Long).Show();
            }
            return sdata;
        }

        /// <summary>
        /// Loads the current waiter's orders from SQL Server, treating a NULL processed or
        /// cancelled flag as 0 and sorting by InvID newest first. When offline it only shows a
        /// toast and returns sdata unchanged. On an error it shows the message and returns sdata as
        /// it stood.
        /// </summary>
        List<griddata> PendingKot(string tableid)
        {

            try
            {
                if (IsConnected)
                {
                    using (SqlConnection connection = new SqlConnection("Data Source=" + sqconnection.cloud + ";Initial Catalog=" + sqconnection.code + ";User ID=sa;Password=<password>"))
                    {
                        connection.Open();
                        SqlCommand dbcmd = connection.CreateCommand();
                        if (tableid == "All")
                        {
                            // Style 100 ends with the time as hh:miAM or PM, so RIGHT(...,7)
                            // keeps, for example, " 9:05PM"; style 110 turns the date into
                            // mm-dd-yyyy.
                            dbcmd.CommandText = "select InvID,InvNo,t.tablename,o.tableID,NetAmount,o.PLID,RIGHT(CONVERT(VARCHAR(20), invdate, 100), 7) as Time,CONVERT(VARCHAR(10),invdate,110) as date1 from tblorder o inner join tbltable t on o.tableid=t.tableid  where o.salesmanid=@waiter and isnull(processed,0)<>1 and isnull(cancelled,0)<>1 order by invid desc";
                        }
                        else
                        {

                            dbcmd.CommandText = "select InvID,InvNo,t.tablename,o.tableID,NetAmount,o.PLID,RIGHT(CONVERT(VARCHAR(20), invdate, 100), 7) as Time,CONVERT(VARCHAR(10),invdate,110) as date1 from tblorder o inner join tbltable t on o.tableid=t.tableid  where o.salesmanid=@waiter and isnull(processed,0)<>1 and isnull(cancelled,0)<>1 and o.tableid=@tableid order by invid desc";
                            dbcmd.Parameters.AddWithValue("@tableid", (object)tableid ?? DBNull.Value);
                        }
                        // A null waiter is sent as DBNull, and no row can equal NULL in that
                        // comparison, so the list comes back empty.
                        dbcmd.Parameters.AddWithValue("@waiter", (object)sqconnection.waiter ?? DBNull.Value);
                        SqlDataReader reader = dbcmd.ExecuteReader();
                        sdata.Clear();
                        while (reader.Read())
                        {
                            sdata.Add(new griddata(reader["InvNo"].ToString(), reader["tablename"].ToString(), reader["date1"].ToString(), reader["Time"].ToString(), reader["PLID"].ToString(), reader["tableID"].ToString(), reader["InvID"].ToString()));
                        }
                        reader.Close();
                        reader.Dispose();
                    }
                }
                else
                {
                    Toast.MakeText(this, "Please Connect Server And Try Again", ToastLength.Long).Show();

                }
            }


            catch (Exception e)
            {

                string smsg = e.Message;

                Toast.MakeText(this, smsg, ToastLength.Long).Show();
            }
            return sdata;
        }
        /// <summary>
        /// Copies the tapped row into static sqconnection fields for the next screen.
        /// Convert.ToInt16 throws for a table or price list id that is not numeric or is above
        /// 32767, and nothing here catches it.
        /// </summary>
        private void List_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {

            sqconnection.tableID = Convert.ToInt16(sdata[e.Position].tableID);
            sqconnection.Orderno = sdata[e.Position].InvID;
            sqconnection.TableName = sdata[e.Position].No;
            sqconnection.PriceListID = Convert.ToInt16(sdata[e.Position].PLID);
            // Modes 1 and 2 open the cart only when listviewdetails is 0; mode 3 with
            // listviewdetails 0 offers a table shift, and every other combination does nothing.
            if (sqconnection.OfflineOrders == 2 && sqconnection.listviewdetails == 0)
            {
                var intent = new Intent(this, typeof(viewcartlistactivity));
                this.Finish();
                StartActivity(intent);
                return;
            }
            else if (sqconnection.OfflineOrders == 1 && sqconnection.listviewdetails == 0)
            {
                var intent = new Intent(this, typeof(viewcartlistactivity));
                Finish();
                StartActivity(intent);
                return;
            }
            else
            {
                if (sqconnection.OfflineOrders == 3 && sqconnection.listviewdetails == 0 && sqconnection.OfflineOrders == 3)
                {
                    // OrderNo now holds the row's InvID, which Radiomiss_Click binds as @invid in
                    // the update.
                    OrderNo = sqconnection.Orderno;
                    var alert = new AlertDialog.Builder(this);
                    alert.SetTitle("KOT CONNECT");
                    alert.SetMessage("Are you sure you want to shift the table of KOT-" + OrderNo + "?");
                    alert.SetPositiveButton("Yes", (senderAlert, args) =>
                    {
                        radiotable(e.Position);
                        return;
                    });
                    alert.SetNegativeButton("Cancel", (senderAlert, args) =>
                    {
                        return;
                    });
                    var dialog = alert.Create();
                    dialog.Show();



                }
            }
        }
        /// <summary>
        /// Fills a cancelable dialog with one radio button per table from a fresh getTable call,
        /// and replaces obj1.sdata with that result. Each button's tag packs the price list id and
        /// table id separated by a comma.
        /// </summary>
        public void radiotable(int position)
        {
            radiodialog = new Dialog(this);
            radiodialog.SetContentView(Resource.Layout.thirdtest);
            radiodialog.SetCancelable(true);
            var radioGroup = (RadioGroup)radiodialog.FindViewById(Resource.Id.radioGroup1);
            obj1.sdata = obj1.getTable();
            for (int i = 0; i <= obj1.sdata.Count - 1; i++)
            {
                RadioButton perEntry = new RadioButton(this);
                perEntry.Text = obj1.sdata.ElementAt(i).Name.ToString();
                // For example, price list 2 and table 15 give the tag "2,15", which
                // Radiomiss_Click splits back into PLID2 "2" and tableid "15".
                perEntry.Tag = obj1.sdata.ElementAt(i).PriceListID.ToString() + "," + obj1.sdata.ElementAt(i).Id.ToString();
                perEntry.Click += Radiomiss_Click;
                radioGroup.AddView(perEntry);
            }
            radiodialog.Show();
        }

        /// <summary>
        /// Moves the selected order to the tapped table on the server, reloads the unfiltered list
        /// and closes the dialog. A table from another price list is refused and the dialog stays
        /// open.
        /// </summary>
        private void Radiomiss_Click(object sender, System.EventArgs e)
        {
            RadioButton rb = (RadioButton)sender;
            PLID2 = rb.Tag.ToString();
            var values = PLID2.Split(',');
            PLID2 = values[0].ToString();
            tableid = values[1].ToString();
            // Compares as strings, so a PriceListID of 2 matches the tag part "2"; a value written
            // with a leading zero would not match.
            if (sqconnection.PriceListID.ToString() != PLID2)
            {
                Toast.MakeText(this, "Cant change the selected table.It belongs to another Pricelist", ToastLength.Short).Show();
                return;
            }
            if (IsConnected)
            {
                try
                {
                    using (SqlConnection connection = new SqlConnection("Data Source=" + sqconnection.cloud + ";Initial Catalog=" + sqconnection.code + ";User ID=sa;Password=<password>"))
                    {
                        connection.Open();
                        SqlCommand dbcmd = connection.CreateCommand();
                        dbcmd.CommandText = "update tblorder set tableid=@tableid where InvID=@invid";
                        dbcmd.Parameters.AddWithValue("@tableid", (object)tableid ?? DBNull.Value);
                        dbcmd.Parameters.AddWithValue("@invid", (object)OrderNo ?? DBNull.Value);
                        dbcmd.ExecuteNonQuery();
                        connection.Close();
                    }
                }
                catch (Exception ex)
                {
                    // The dialog stays open, as for a table of another price list.
                    Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
                    return;
                }
                // Reloads all tables regardless of the spinner's current filter, so the grid may
                // no longer match the spinner selection.
                sdata = PendingKot("All");
                var orderadapter = new gridadapter(this, Resource.Layout.griddata_adapter, sdata);
                list.Adapter = orderadapter;
                Toast.MakeText(this, "Table  " + rb.Text + "  has been changed for the order " + OrderNo, ToastLength.Short).Show();
            }
            else
            {
                Toast.MakeText(this, "Network Error", ToastLength.Short).Show();
            }
            // Reached after a successful update or a network error toast; a price list mismatch or
            // a failed update returns earlier and leaves the dialog open.
            radiodialog.Dismiss();
        }

    }
}
