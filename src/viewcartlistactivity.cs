/*
 * Shows the items of one restaurant order in a list and lets the waiter save, cancel or edit it,
 * with the behaviour chosen by the shared mode value sqconnection.OfflineOrders. Mode 1 reads an
 * order already saved in the local SQLite file, modes 2 and 3 read an order from the SQL Server
 * database named by sqconnection.cloud and sqconnection.code, and any other value reads the
 * current cart from the local TABLETEMP table. Each loader appends rows to CartViewModels and adds
 * their line totals to billamount, which the save and cancel paths then use. Saving runs on a
 * worker task: ordernofn picks the next order number, then SaveTrans moves the cart into
 * TABLEORDER and TABLEORDERITEM in one transaction, and a server sync follows when a network is
 * present. Most actions end this activity and start another one.
 */
using Android.App;
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Views;
using Android.Widget;
using Mono.Data.Sqlite;
using SQLite;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace EVSAVEL
{
    /// <summary>
    /// Holds all state for one visit of the screen: the list, running total and order number fields
    /// are filled by the loaders and read by the save and cancel paths, and one shared SQLite
    /// connection is opened and closed around each operation.
    /// </summary>
    [Activity(Theme = "@style/NoActionBar")]
    public class viewcartlistactivity : Activity
    {
        /// <summary>
        /// Local database file in the app's personal folder; the shared connection below, and the
        /// one sync() builds, both point at this same file.
        /// </summary>
        static string dbPath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "cloud.db3");
        /// <summary>
        /// Rows shown in the list, in read order; each Name is the item name and item id joined by
        /// '_', which ls_ItemClick and SaveTrans split again, taking index 0 as the name and index
        /// 1 as the id.
        /// </summary>
        List<CartViewModel> CartViewModels = new List<CartViewModel>();
        /// <summary>
        /// Running sum of the rounded line totals added by each loader; it starts at zero with the
        /// activity and is only ever added to, so it matches the list when one loader has run once.
        /// </summary>
        private decimal billamount;
        private ListView ls;
        private ImageButton btnSave, btnCancel, btnAdd;
        List<SuperAwesomeModel> offlinelist = new List<SuperAwesomeModel>();
        /// <summary>
        /// Single connection shared by every local database method; several of them close it before
        /// opening so the Open does not meet an already open connection.
        /// </summary>
        private SqliteConnection connection = new SqliteConnection("Data Source=" + dbPath);
        TextView txtOrderNo, txtTable, txtCustomer, txtAmount;
        RelativeLayout linheading;
        LinearLayout linlistheading, linlistheading2;
        LinearLayout linorderheading;
        TextView txtorderheading;
        bll obj = new bll();
        LinearLayout idsave;
        string OrderNo;
        /// <summary>
        /// orderno is the number chosen by ordernofn and written to TABLEORDER and TABLEORDERNO by
        /// SaveTrans; order is set to the same value.
        /// </summary>
        int order = 0, orderno = 0;
        /// <summary>
        /// invid is the local _id of the order header SaveTrans just inserted; syncstatus marks how
        /// far a save got: 1 header found, 2 items written, 3 committed, 4 server sync started.
        /// </summary>
        int invid = 0, syncstatus = 0;
        decimal NetAmt =0;
        sqconnection obj1 = new sqconnection();
        /// <summary>
        /// Set to 1 by addorder when checking the network or syncing a saved order throws, so
        /// btnSave_Click can ask the user to reconnect.
        /// </summary>
        int offline = 0;
        SQLiteConnection db;
        DateTime dt = new DateTime();
        string PLID1;
        string PLID2;
        string tableid;
        Dialog radiodialog;
        Spinner spinnertable;
        ProgressDialog progressDialog;

        /// <summary>
        /// Binds the views, then fills the list according to the mode. The adapter is built before
        /// txtAmount and txtTable are set because getcartitems fills billamount and may overwrite
        /// sqconnection.TableName, so the heading shows the loaded values.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.viewcartlist);
            btnAdd = FindViewById<ImageButton>(Resource.Id.btnAdd);
            btnSave = FindViewById<ImageButton>(Resource.Id.btnSave);
            btnCancel = FindViewById<ImageButton>(Resource.Id.btnCancel);
            idsave = FindViewById<LinearLayout>(Resource.Id.idsave);
            txtCustomer = FindViewById<TextView>(Resource.Id.txtCustomer);
            txtTable = FindViewById<TextView>(Resource.Id.txtTable);
            txtAmount = FindViewById<TextView>(Resource.Id.txtAmount);
            txtOrderNo = FindViewById<TextView>(Resource.Id.txtOrder);
            linheading = FindViewById<RelativeLayout>(Resource.Id.linheading);
            linorderheading = FindViewById<LinearLayout>(Resource.Id.linorderheading);
            linlistheading2 = FindViewById<LinearLayout>(Resource.Id.linlistheading2);
            linlistheading = FindViewById<LinearLayout>(Resource.Id.linlistheading);
            txtorderheading = FindViewById<TextView>(Resource.Id.txtorderheading);
            spinnertable = FindViewById<Spinner>(Resource.Id.spinnertable);
            ls = FindViewById<ListView>(Resource.Id.listView);
            CartViewModels.Clear();

            // Mode 1: a locally saved order, identified by the order number placed in
            // sqconnection.Orderno before this screen opened.
            if (sqconnection.OfflineOrders == 1)
            {
                OrderNo = sqconnection.Orderno;
                linlistheading2.Visibility = ViewStates.Gone;
                linorderheading.Visibility = ViewStates.Gone;
                linheading.Visibility = ViewStates.Visible;
                linlistheading.Visibility = ViewStates.Visible;
                idsave.Visibility = ViewStates.Visible;
                ls.Adapter = new CartViewModelAdapter(this, Resource.Layout.list_item, getcartitems());
                txtAmount.Text = billamount.ToString();
                txtTable.Text = sqconnection.TableName.ToString();
                txtOrderNo.Text = OrderNo;
            }
            else if (sqconnection.OfflineOrders == 2 || sqconnection.OfflineOrders == 3)
            {
                // Modes 2 and 3: a server order; the table spinner is hidden, and the save bar,
                // shown first, is hidden again at the end so no save is offered.
                OrderNo = sqconnection.Orderno;
                linlistheading2.Visibility = ViewStates.Gone;
                linorderheading.Visibility = ViewStates.Gone;
                linheading.Visibility = ViewStates.Visible;
                linlistheading.Visibility = ViewStates.Visible;
                idsave.Visibility = ViewStates.Visible;
                spinnertable.Visibility = ViewStates.Gone;
                ls.Adapter = new CartViewModelAdapter(this, Resource.Layout.list_item, getcartitems());
                txtAmount.Text = billamount.ToString();
                txtTable.Text = sqconnection.TableName.ToString();
                txtOrderNo.Text = OrderNo;
                idsave.Visibility = ViewStates.Gone;
            }
            else
            {
                // Any other mode is the live cart; ordernofn previews the next order number in
                // txtOrderNo, and SaveTrans later stores that text as the InvNo.
                linlistheading2.Visibility = ViewStates.Gone;
                linorderheading.Visibility = ViewStates.Gone;
                linheading.Visibility = ViewStates.Visible;
                linlistheading.Visibility = ViewStates.Visible;
                idsave.Visibility = ViewStates.Visible;
                ls.Adapter = new CartViewModelAdapter(this, Resource.Layout.list_item, getcartitems());
                txtAmount.Text = billamount.ToString();
                txtTable.Text = sqconnection.TableName.ToString();
                ordernofn();
            }
            ls.ItemClick += ls_ItemClick;
            btnAdd.Click += btnAdd_Click;
            btnSave.Click += btnSave_Click;

            btnCancel.Click += btnCancel_Click;
            spinnertable.ItemSelected += Spinnertable_ItemSelected;
        }

        private void Spinnertable_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
        }

        /// <summary>
        /// The Up/Home action ends this screen and opens orderheadingactivity; every other item
        /// goes to the base class.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Android.Resource.Id.Home:
                     this.Finish();
                    Intent _intent = new Intent(this, typeof(orderheadingactivity));
                    this.StartActivity(_intent);
                return true;
                default:
                    return base.OnOptionsItemSelected(item);
        }
        }
        /// <summary>
        /// Back goes to the pending orders screen when viewing a saved or server order (modes 1 to
        /// 3), and to the category screen for a live cart.
        /// </summary>
        public override void OnBackPressed()
        {
            Intent i;
            if (sqconnection.OfflineOrders == 2 || sqconnection.OfflineOrders == 3 || sqconnection.OfflineOrders == 1)
            {
                i = new Intent(this, typeof(viewcustomerpendingorderactivity));
            }
            else
            {
                i = new Intent(this, typeof(categoryactivity));
            }


            this.Finish();
            this.StartActivity(i);
        }

        /// <summary>
        /// Asks for confirmation first; only the Yes button acts, while the Cancel button just
        /// closes the dialog.
        /// </summary>
        void btnCancel_Click(object sender, EventArgs e)
        {
            AlertDialog.Builder alert = new AlertDialog.Builder(this);
            alert.SetTitle("KOT CONNECT");
            alert.SetMessage("Are you sure you want to cancel the order?");
            alert.SetPositiveButton("Yes", (senderAlert, args) =>
            {
                // Mode 2 cancels on the server: for each status row of this order, a status other
                // than "1" triggers obj.updateKOT and a cancel message, while "1" is reported as
                // processed and left alone. Every other mode removes local rows through canc.
                if (sqconnection.OfflineOrders == 2)
                {
                    SqlDataReader slde = obj.viewvworderstatus(sqconnection.cloud, sqconnection.code, OrderNo);
                    while (slde.Read())
                    {
                        string orderstatus = slde["orderstatus"].ToString();
                        if (orderstatus != "1")
                        {
                            obj.updateKOT(OrderNo, sqconnection.cloud, sqconnection.code);
                            Toast.MakeText(this, "OrderNo" + OrderNo + " has been canceled", ToastLength.Long).Show();
                        }
                        else
                        {
                            Toast.MakeText(this, "Processed", ToastLength.Long).Show();
                        }
                    }
                    slde.Close();
                }
                else
                {
                    canc();

                }

            });
            alert.SetNegativeButton("Cancel", (senderAlert, args) => {
            });
            var dialog = alert.Create();
            dialog.Show();
        }
        /// <summary>
        /// Shows a spinner while addorder runs on a worker thread; the await resumes here on the UI
        /// thread, so the dialog is dismissed and any toast is shown from here.
        /// </summary>
        async void btnSave_Click(object sender, EventArgs e)
        {
            try
            {
                progressDialog = ProgressDialog.Show(this, "", "Saving..", true);
                progressDialog.SetProgressStyle(ProgressDialogStyle.Spinner);
                progressDialog.Indeterminate = true;
                await addorder();
                progressDialog.Dismiss();
                // offline is 1 only when the mode 1 path in addorder threw.
                if (offline == 1)
                {
                    progressDialog.Dismiss();
                    Toast.MakeText(this, "Please Connect Internet And Try Again", ToastLength.Long).Show();
                }
            }
            catch(System.Exception ex)
            {
                // Exceptions that escape addorder end up here; the dialog is dismissed and the
                // message is shown.
                this.progressDialog.Dismiss();
                Toast.MakeText(this, ex.Message, ToastLength.Long).Show();
            }
        }

        /// <summary>
        /// Returns to the category screen to add more items; nothing is deleted, so the cart rows
        /// stay in TABLETEMP.
        /// </summary>
        void btnAdd_Click(object sender, EventArgs e)
        {
            Intent i = new Intent(this, typeof(categoryactivity));
            this.Finish();
            this.StartActivity(i);
        }
        void ls_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            try
            {
                // Modes 1 and 2 show saved orders and block editing; every other mode opens
                // cartactivity for the clicked row.
                if (sqconnection.OfflineOrders == 1 || sqconnection.OfflineOrders == 2)
                {
                    Toast.MakeText(this, "Cant Edit Saved KOT", ToastLength.Long).Show();
                }
                else
                {
                    Intent i = new Intent(this, typeof(cartactivity));
                    // e.Position indexes CartViewModels directly, since the adapter was built from
                    // this same list in the same order.
                    string qty = CartViewModels[e.Position].qty;
                    string name = CartViewModels[e.Position].Name;
                    // Name has the form "itemname_itemid": "Tea_42", for example, gives item name
                    // Tea and id 42, which are passed with the quantity so cartactivity can edit
                    // that line.
                    string[] SplitterValue = name.Split('_');
                    string itemid = SplitterValue[1];
                    string itemname = SplitterValue[0];
                    i.PutExtra("ItemName", itemname);
                    i.PutExtra("ItemID", itemid);
                    
                    i.PutExtra("qty", qty);
                    this.Finish();
                    this.StartActivity(i);
                }
            }
            catch (System.Exception ex)
            {
                Toast.MakeText(this, ex.Message, ToastLength.Long).Show();
            }
        }
        /// <summary>
        /// Reads the lines of OrderNo from the server through obj.viewvworders, filtered by the
        /// current waiter, table and chair, and appends them to CartViewModels with serial numbers
        /// from 1 while adding each line total to billamount.
        /// </summary>
        private List<CartViewModel> getvwOrders()
        {
            SqlDataReader slde = obj.viewvworders(sqconnection.cloud, sqconnection.code, sqconnection.waiter, sqconnection.TableName, sqconnection.ChairID, OrderNo);

            int i = 0;

            while (slde.Read())
            {

                decimal rate1 = Convert.ToDecimal(slde["rate"].ToString());
                decimal qty = Convert.ToDecimal(slde["qty"].ToString());
                // Rate and total use banker's rounding to two places: rate 12.345 shows as 12.34,
                // and qty 3 gives 37.035, which becomes 37.04; the total is computed from the
                // unrounded rate.
                decimal rates = Math.Round(rate1, 2, MidpointRounding.ToEven);
                decimal total = Math.Round(qty * rate1, 2, MidpointRounding.ToEven);
                billamount = billamount + total;
                i = i + 1;
                CartViewModels.Add(new CartViewModel(i.ToString(), slde["itemname"].ToString() + "_" + slde["itemid"].ToString(), slde["qty"].ToString(), rates.ToString(), total.ToString(), slde["InstructionId"].ToString(), slde["Instruction"].ToString()));
            }
            return CartViewModels;
        }
        /// <summary>
        /// Loads the list for the current mode into CartViewModels and billamount and returns that
        /// same list object; any exception becomes a toast and the rows read so far are returned.
        /// </summary>
        private List<CartViewModel> getcartitems()
        {
            try
            {
                // Closing first lets the Open below succeed whether or not an earlier method left
                // the shared connection open.
                connection.Close();
                using (var cmd = connection.CreateCommand())
                {
                    connection.Open();
                    // A saved local order: header, items and table name are joined by invoice
                    // number, cancel is offered and adding items is not. Mode 1 with a non-zero
                    // listviewdetails falls through to the cart query in the last branch instead.
                    if (sqconnection.OfflineOrders == 1 && sqconnection.listviewdetails == 0)
                    {
                        cmd.CommandText = "SELECT o._Id,i.ItemName,i.Rate,i.qty,i.ItemID,i.InstructionID,t.TableName,o.TableId,i.Instruction from "
                            + " TABLEORDER o inner join TABLEORDERITEM i on o._Id=i.InvId inner join TABLETABLE t on o.TableId=t.TableId where o.InvNo=@InvNo";
                        cmd.Parameters.AddWithValue("@InvNo", OrderNo);
                        btnCancel.Visibility = ViewStates.Visible;
                        btnAdd.Visibility = ViewStates.Gone;
                    }
                    else if (sqconnection.OfflineOrders == 2 || sqconnection.OfflineOrders == 3)
                    {
                        // Server order by invoice id; with no network nothing is read, so the list
                        // stays empty and the total stays zero, without any message.
                        if (IsConnected)
                        {
                            using (SqlConnection con1 = new SqlConnection("Data Source=" + sqconnection.cloud + ";Initial Catalog=" + sqconnection.code + ";User ID=sa;Password=<db-password>"))
                            {
                                con1.Open();
                                SqlCommand cmd1 = con1.CreateCommand();
                                int noOfRows = 0;
                                cmd1.CommandText = "SELECT o.InvID,it.ItemName,i.Rate,i.qty,i.ItemID,i.splInstructionID as InstructionID,i.splInstruction as Instruction,t.TableName,o.TableId from "
                                + " tblorder o inner join tblorderitem i on o.InvID=i.InvID inner join tbltable t on o.TableId=t.TableId inner join tblitemmaster it on it.itemId=i.itemID "
                                + " where o.InvId=@InvId ";
                                // A null order number is sent as an empty string.
                                cmd1.Parameters.AddWithValue("@InvId", OrderNo ?? "");
                                SqlDataReader slde = cmd1.ExecuteReader();

                                while (slde.Read())
                                {
                                    noOfRows = noOfRows + 1;
                                    decimal rate1 = Convert.ToDecimal(slde["Rate"].ToString());
                                    decimal qty = Convert.ToDecimal(slde["qty"].ToString());
                                    decimal rates = Math.Round(rate1, 2, MidpointRounding.ToEven);
                                    decimal total = Math.Round(qty * rate1, 2, MidpointRounding.ToEven);
                                    billamount = billamount + total;
                                    CartViewModels.Add(new CartViewModel(noOfRows.ToString(), slde["ItemName"].ToString() + "_" + slde["ItemId"].ToString(), slde["qty"].ToString(), rates.ToString(), total.ToString(), slde["InstructionID"].ToString(), slde["Instruction"].ToString()));
                                    // Each row rewrites sqconnection.TableName, so OnCreate shows
                                    // the table of the last row read.
                                    sqconnection.TableName = slde["TableName"].ToString();

                                }
                                slde.Close();
                                slde.Dispose();
                            }
                        }
                    }
                    else
                    {
                        // Live cart: the temporary rows for the current table and chair.
                        btnAdd.Visibility = ViewStates.Visible;
                        cmd.CommandText = "SELECT * from TABLETEMP WHERE TableID=@TableID AND ChairID=@ChairID";
                        cmd.Parameters.AddWithValue("@TableID", sqconnection.tableID);
                        cmd.Parameters.AddWithValue("@ChairID", sqconnection.ChairID);
                    }
                    // The SQLite command runs only in the local modes; modes 2 and 3 already
                    // filled the list from the server.
                    if(sqconnection.OfflineOrders != 2 && sqconnection.OfflineOrders != 3)
                    { 
                    SqliteDataReader sdr = cmd.ExecuteReader();
                    int noOfRows1 = 0;
                    while (sdr.Read())
                    {
                        // A saved order also restores the shared table name and table id from its
                        // rows, so the heading shows that order's table; TableId must fit
                        // Convert.ToInt16.
                        if (sqconnection.OfflineOrders == 1)
                        {
                            sqconnection.TableName = (sdr["TableName"].ToString());
                            sqconnection.tableID = Convert.ToInt16(sdr["TableId"].ToString());
                        }
                        decimal rate1 = Convert.ToDecimal(sdr["Rate"].ToString());
                        decimal qty = Convert.ToDecimal(sdr["qty"].ToString());
                        decimal rates = Math.Round(rate1, 2, MidpointRounding.ToEven);
                        decimal total = Math.Round(qty * rate1, 2, MidpointRounding.ToEven);
                        billamount = billamount + total;
                        noOfRows1 = noOfRows1 + 1;
                        // Rows are numbered from 1 in read order, and Name joins item name and id
                        // with '_'.
                        CartViewModels.Add(new CartViewModel(noOfRows1.ToString(), sdr["ItemName"].ToString() + "_" + sdr["ItemId"].ToString(), sdr["qty"].ToString(), rates.ToString(), total.ToString(), sdr["InstructionID"].ToString(), sdr["Instruction"].ToString()));

                    }
                    cmd.Dispose();
                        connection.Close();
                    }
                }
            }
            catch (System.Exception ex)
            {
                string msg = ex.Message;
                Toast.MakeText(this, msg, ToastLength.Long).Show();
            }
            return CartViewModels;
        }
        /// <summary>
        /// Lists every locally saved order with its table name and bill amount, ordered by table
        /// id, in offlinelist; no rows gives a toast and an empty list. The fourth model value is
        /// an empty string here.
        /// </summary>
        private List<SuperAwesomeModel> offlinekot()
        {

            try
            {
                using (var cmd = connection.CreateCommand())
                {
                    connection.Open();
                    cmd.CommandText = "select  o.TableID,o.InvNo as OrderNo,c.TableName as TableName,o.BillAmt as BillAmt "
                       + "from TABLEORDER o  inner join TABLETABLE c on o.TableID=c.TableId order by o.TableID ";
                    SqliteDataReader slde = cmd.ExecuteReader();
                    if (!slde.HasRows)
                    {
                        Toast.MakeText(this, "No Pending Orders", ToastLength.Long).Show();
                        cmd.Dispose();
                        connection.Close();
                        offlinelist.Clear();
                        return offlinelist;
                    }
                    offlinelist.Clear();
                    while (slde.Read())
                    {


                        offlinelist.Add(new SuperAwesomeModel(slde["OrderNo"].ToString(), slde["TableName"].ToString(), slde["BillAmt"].ToString(), ""));

                    }
                }
            }
            catch (System.Exception ex)
            {
                string msg = ex.Message;
                Toast.MakeText(this, msg, ToastLength.Long).Show();
            }
            return offlinelist;
        }
        /// <summary>
        /// True only when an active network exists and reports itself connected; any exception
        /// while reading it counts as offline. It does not test whether the database server itself
        /// can be reached.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                try
                {
                    ConnectivityManager cm = (ConnectivityManager)GetSystemService(Context.ConnectivityService);
                    NetworkInfo ni = cm.ActiveNetworkInfo;
                    return ni != null && ni.IsConnected;
                }
                catch (System.Exception)
                { return false; }



            }
        }
        /// <summary>
        /// Reads from the server the waiter's orders that are neither processed nor cancelled,
        /// newest invoice id first, either for every table when tableid is "All" or for that one
        /// table. The list is cleared and refilled only when a network is present; otherwise a
        /// toast is shown and offlinelist is returned as it was.
        /// </summary>
        private List<SuperAwesomeModel> PendingKot(string tableid)
        {

            try
            {
                if (this.IsConnected == true)
                {
                    SqlConnection con1 = new SqlConnection("Data Source=" + sqconnection.cloud + ";Initial Catalog=" + sqconnection.code + ";User ID=sa;Password=<db-password>");
                    con1.Open();
                    SqlCommand cmd1 = con1.CreateCommand();
                    if (tableid == "All")
                    { cmd1.CommandText = "select InvNo,t.tablename,NetAmount,o.PLID from tblorder o inner join tbltable t on o.tableid=t.tableid  where o.salesmanid=@waiter and isnull(processed,0)<>1 and isnull(cancelled,0)<>1 order by invid desc"; }
                    else
                    {
                        cmd1.CommandText = "select InvNo,t.tablename,NetAmount,o.PLID from tblorder o inner join tbltable t on o.tableid=t.tableid  where o.salesmanid=@waiter and isnull(processed,0)<>1 and isnull(cancelled,0)<>1 and o.tableid=@tableid order by invid desc";
                        cmd1.Parameters.AddWithValue("@tableid", tableid ?? "");
                    }
                    // A null waiter or table id is sent as an empty string.
                    cmd1.Parameters.AddWithValue("@waiter", sqconnection.waiter ?? "");
                    SqlDataReader slde = cmd1.ExecuteReader();

                    offlinelist.Clear();
                    while (slde.Read())
                    {
                        offlinelist.Add(new SuperAwesomeModel(slde["InvNo"].ToString(), slde["tablename"].ToString(), slde["Netamount"].ToString(), slde["PLID"].ToString()));

                    }
                    slde.Close();
                    slde.Dispose();
                }
                else
                {
                    Toast.MakeText(this, "Please Connect Server And Try Again", ToastLength.Long).Show();
                }
            }
            catch (System.Exception ex)
            {
                string msg = ex.Message;
                Toast.MakeText(this, msg, ToastLength.Long).Show();
            }
            return offlinelist;
        }
        /// <summary>
        /// Chooses the next order number as the larger of two candidates: the highest AutoNum in
        /// TABLEORDER plus one, and the highest MaxOrderNo plus one recorded for voucher type
        /// sqconnection.mVchID. Example: AutoNum up to 7 and MaxOrderNo up to 10 give 8 and 11, so
        /// orderno is 11 and txtOrderNo shows the prefix followed by 11.
        /// </summary>
        public void ordernofn()
        {
            try
            {
                using (var cmd = connection.CreateCommand())
                {
                    
                     string tempno = string.Empty;
                    
                    string str = string.Empty;
                    connection.Open();
                    cmd.CommandText = "SELECT max(AutoNum)+1  FROM TABLEORDER";
                    SqliteDataReader slde = cmd.ExecuteReader();
                    slde.Read();
                    tempno = slde[0].ToString();
                    // On an empty table max() yields null, which reads as an empty string, so
                    // numbering starts at 1.
                    if (tempno == "")
                    {
                        tempno = "1";
                    }
                    cmd.Dispose();
                    connection.Close();
                    connection.Open();
                    cmd.CommandText = "SELECT max(MaxOrderNo)+1 as MaxOrderNo  FROM TABLEORDERNO where VoucherTypeID=@VchID";
                    cmd.Parameters.Clear();
                    cmd.Parameters.AddWithValue("@VchID", Convert.ToString(sqconnection.mVchID));
                    SqliteDataReader procCmd = cmd.ExecuteReader();
                     while (procCmd.Read())
                    {

                        // The same empty-to-1 rule applies when no TABLEORDERNO row exists for the
                        // voucher type.
                        if (procCmd["MaxOrderNo"].ToString() == "")

                        {
                            str = "1";
                        }
                        else
                        {
                            str = procCmd["MaxOrderNo"].ToString();

                        }
                    }
                    orderno = Convert.ToInt16(str);
                    // When both candidates are equal the TABLEORDER value is taken, which is the
                    // same number.
                    if (Convert.ToInt16(str) > Convert.ToInt16(tempno))
                    {
                        orderno = Convert.ToInt16(str);
                    }
                    else
                    {
                        orderno = Convert.ToInt16(tempno);
                    }
                    order = Convert.ToInt16(orderno.ToString());
                    // The text is set through RunOnUiThread because addorder calls this method
                    // from a worker thread, while OnCreate calls it on the UI thread.
                    RunOnUiThread(() => txtOrderNo.Text = sqconnection.mPrefix + orderno.ToString());
                    connection.Close();
                    cmd.Dispose();
                }
            }
            catch (System.Exception ex)
            {
                // Failures, including numbers above 32767 that Convert.ToInt16 rejects, are
                // swallowed and leave orderno and the shown number as they were.
                string msg = ex.Message;
            }
        }

        /// <summary>
        /// Runs the save on a worker thread. In mode 1 the order already sits in local tables, so
        /// obj1.sync pushes it to the server and the screen moves on; other modes first number the
        /// cart with ordernofn and then store it with SaveTrans, in that order, because SaveTrans
        /// writes orderno and the text ordernofn has just set.
        /// </summary>
        private async Task addorder()
        {
            await Task.Run(() =>
            {
                SqliteCommand cmd = new SqliteCommand(connection);
                try
                {
                    // Reset so that a flag left by an earlier failed attempt does not produce a
                    // stale message.
                    offline = 0;
                    if (sqconnection.OfflineOrders == 1)
                    {

                        try
                        {
                            // With no active network this property access throws, and the catch
                            // below treats that the same as being offline.
                            if (((ConnectivityManager)GetSystemService(Context.ConnectivityService)).ActiveNetworkInfo.IsConnected)
                            {
                                syncstatus = 4;
                                obj1.sync(sqconnection.cloud, sqconnection.code, sqconnection.mVchID, sqconnection.waiter);
                                connection.Close();
                                this.FinishAndRemoveTask(); Intent ii = new Intent(this, typeof(categoryactivity));
                                this.StartActivity(ii);
                            }
                            else
                            {
                                RunOnUiThread(() => Toast.MakeText(this, "Please Connect Internet And Try Again", ToastLength.Long).Show());
                            }
                        }
                        catch (System.Exception ex)
                        {
                            
                            offline = 1;
                            progressDialog.Dismiss();
                            RunOnUiThread(() => Toast.MakeText(this, "Please Connect Internet And Try Again", ToastLength.Long).Show());

                        }
                        // Mode 1 never reaches SaveTrans, whether or not the sync succeeded.
                        return;
                    }
                    ordernofn();
                    SaveTrans();
                }
                catch (System.Exception ex)
                {
                    // The shared connection is closed so the next attempt can open it again.
                    connection.Close();
                    RunOnUiThread(() => Toast.MakeText(this, ex.Message, ToastLength.Long).Show());
                }
            });
        }
        /// <summary>
        /// Records orderno as the highest used number for the voucher type, so the next ordernofn
        /// call returns at least orderno plus one. It reuses the caller's command; SaveTrans calls
        /// it after writing the items and before the commit.
        /// </summary>
        public void offlineUpdate(SqliteCommand cmd)
        {
            cmd.CommandText = "update TABLEORDERNO set MaxOrderNo=@MaxOrderNo where VoucherTypeID=@VchID";
            cmd.Parameters.Clear();
            cmd.Parameters.AddWithValue("@MaxOrderNo", orderno.ToString());
            cmd.Parameters.AddWithValue("@VchID", Convert.ToString(sqconnection.mVchID));
            cmd.ExecuteNonQuery();
           
        }
        /// <summary>
        /// Moves the cart into the saved-order tables inside one SQLite transaction: a header row
        /// in TABLEORDER, one row per line in TABLEORDERITEM, removal of those lines from
        /// TABLETEMP, and the new maximum in TABLEORDERNO. A server sync is tried only after the
        /// commit, and the screen then closes and opens categories whether or not the sync worked.
        /// An empty cart or any exception rolls everything back.
        /// </summary>
        private void SaveTrans()
        {
            connection.Close();
            connection.Open();
            string error = "";
            SqliteCommand cmd = new SqliteCommand(connection);
            SqliteTransaction trans = connection.BeginTransaction();
            try
            {
                    if (CartViewModels.Count >0 ) {
                    // The current time is formatted to whole seconds and parsed back, which drops
                    // the fractional part before it is stored as text.
                    dt = Convert.ToDateTime(DateTime.Now.ToString("dd-MMM-yyyy HH:mm:ss"));
                    cmd.CommandText = "Insert into TABLEORDER(InvNo,AutoNum,InvDate,VchType,TABLEID,BillAmt,CCID,PLID,ROWCOUNT) Values (@InvNo,@AutoNum,@InvDate,@VchType,@TableID,@BillAmt,@CCID,@PLID,@RowCount)";
                    cmd.Parameters.Clear();
                    // InvNo is the text ordernofn placed in txtOrderNo, that is the prefix
                    // followed by orderno.
                    cmd.Parameters.AddWithValue("@InvNo", txtOrderNo.Text);
                    cmd.Parameters.AddWithValue("@AutoNum", Convert.ToInt16(orderno));
                    cmd.Parameters.AddWithValue("@InvDate", dt.ToString());
                    cmd.Parameters.AddWithValue("@VchType", Convert.ToInt16(sqconnection.mVchID.ToString()));
                    cmd.Parameters.AddWithValue("@TableID", Convert.ToInt16(sqconnection.tableID.ToString()));
                    // billamount is the sum of the rounded line totals gathered when the list was
                    // loaded.
                    cmd.Parameters.AddWithValue("@BillAmt", billamount);
                    cmd.Parameters.AddWithValue("@CCID", sqconnection.ccid);
                    cmd.Parameters.AddWithValue("@PLID", sqconnection.PriceListID);
                    cmd.Parameters.AddWithValue("@RowCount", CartViewModels.Count);
                    cmd.ExecuteNonQuery();
                    // Reads back the local _id of the new header by its InvNo; if several rows
                    // share that number, the last one read wins, and the id must fit
                    // Convert.ToInt16.
                    cmd.CommandText = "select _id from TABLEORDER where InvNo=@InvNo";
                    cmd.Parameters.Clear();
                    cmd.Parameters.AddWithValue("@InvNo", txtOrderNo.Text);
                    SqliteDataReader sdrs = cmd.ExecuteReader();
                    while (sdrs.Read())
                    {
                        if (sdrs["_id"].ToString() != "")
                        {
                            invid = Convert.ToInt16(sdrs["_id"].ToString());
                        }
                    }

                    sdrs.Close();
                    sdrs.Dispose();

                    if (invid > 0)
                    {
                        syncstatus = 1;
                    }

                    for (int i = 0; i <= CartViewModels.Count - 1; i++)
                        {
                            // Each line's name and id come from splitting Name at '_'. Amount is
                            // qty times rate without rounding, and Qty goes through
                            // Convert.ToInt16, so a fractional or non-numeric quantity throws and
                            // rolls the whole save back.
                            string item = CartViewModels[i].Name;
                            string[] splitinvoice = item.Split('_');
                            item = splitinvoice[1];
                            string itemnme = splitinvoice[0];
                            decimal amt = Convert.ToDecimal(CartViewModels[i].qty) * Convert.ToDecimal(CartViewModels[i].rate);
                            cmd.CommandText = "Insert into TABLEORDERITEM(InvID,InvNo,ItemId,ItemName,Qty,Rate,Amount,InstructionID,instruction) Values (@InvID,@InvNo,@ItemId,@ItemName,@Qty,@Rate,@Amount,@InstructionID,@Instruction)";
                            cmd.Parameters.Clear();
                            cmd.Parameters.AddWithValue("@InvID", invid);
                            cmd.Parameters.AddWithValue("@InvNo", txtOrderNo.Text);
                            cmd.Parameters.AddWithValue("@ItemId", Convert.ToInt64(item));
                            cmd.Parameters.AddWithValue("@ItemName", itemnme);
                            cmd.Parameters.AddWithValue("@Qty", Convert.ToInt16(CartViewModels[i].qty));
                            cmd.Parameters.AddWithValue("@Rate", Convert.ToDecimal(CartViewModels[i].rate));
                            cmd.Parameters.AddWithValue("@Amount", amt);
                            cmd.Parameters.AddWithValue("@InstructionID", CartViewModels[i].InstructionID);
                            cmd.Parameters.AddWithValue("@Instruction", CartViewModels[i].Instruction);
                            cmd.ExecuteNonQuery();
                            error = "Master; ";
                        }
                        syncstatus = 2;
                    
                    if (syncstatus == 2)
                    {
                        //delete in TEMP table

                        for (int i = 0; i <= CartViewModels.Count - 1; i++)
                        {
                            // Removes the saved lines from the cart by item id, so every TABLETEMP
                            // row with that item id at this table and chair is deleted.
                            string item = CartViewModels[i].Name;
                            item = item.Split('_')[1];
                            error = "delete salesitem " + i.ToString();
                            cmd.CommandText = "delete from TABLETEMP where ItemID=@ItemID and TableID=@TableID and ChairID=@ChairID";
                            cmd.Parameters.Clear();
                            cmd.Parameters.AddWithValue("@ItemID", Convert.ToInt64(item));
                            cmd.Parameters.AddWithValue("@TableID", sqconnection.tableID);
                            cmd.Parameters.AddWithValue("@ChairID", sqconnection.ChairID);
                            cmd.ExecuteNonQuery();
                            error = "successfully deleted salesitem " + i.ToString();
                        }
                        // The shown list is emptied, and the TABLEORDERNO update joins the same
                        // commit as the order rows.
                        CartViewModels.Clear();
                        offlineUpdate(cmd);
                        trans.Commit();
                        trans.Dispose();
                        connection.Close();
                        syncstatus = 3;
                        try
                        {
                            // The server push comes only after the local commit; its failures are
                            // ignored and the order stays stored locally.
                            if (this.IsConnected == true)
                            {

                                syncstatus = 4;
                                obj1.sync(sqconnection.cloud, sqconnection.code, sqconnection.mVchID, sqconnection.waiter);
                                connection.Close();
                            }
                        }
                        catch (System.Exception ex)
                        {
                        }
                    
                    }
                    else
                    {
                        trans.Rollback();
                            trans.Dispose();
                        connection.Close();
                        return;
                    }
                    // Any completed commit (status 3 or 4) ends this screen and returns to the
                    // category screen.
                    if(syncstatus >= 3)
                    {
                        this.FinishAndRemoveTask(); Intent ii = new Intent(this, typeof(categoryactivity));
                        this.StartActivity(ii);
                    }
                }
                else
                {
                    // Nothing to save, so the empty transaction is rolled back.
                    RunOnUiThread(() => Toast.MakeText(this, "Please add Items and save", ToastLength.Long).Show());
                    trans.Rollback();
                    trans.Dispose();
                    connection.Close();
                }
             }
           
            catch (System.Exception ex)
            {
                // The error text names the last step reached, and the Save button is re-enabled on
                // the UI thread.
                string msg = error + "  " + ex.Message;
                RunOnUiThread(() => Toast.MakeText(this, msg, ToastLength.Long).Show());
                trans.Rollback();
                trans.Dispose();
                connection.Close();
                RunOnUiThread(() => btnSave.Enabled = true);
            }
        }
        /// <summary>
        /// Pushes every row of the local TABLEORDER table to the server one at a time through
        /// obj.sync, deletes locally each order number the server lists through obj.syncstatusview,
        /// and finally calls obj1.creatmaxorderno. Before starting, it replaces the shared
        /// connection field with a new connection to the same file.
        /// </summary>
        private async Task sync()
        {
            await Task.Run(() =>
            {
                try
                {
                    string libraryPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
                    Directory.CreateDirectory(libraryPath);
                    string SQLDBPath = System.IO.Path.Combine(libraryPath, "cloud.db3");
                    connection = new SqliteConnection("Data Source=" + SQLDBPath);
                    using (var cmd = connection.CreateCommand())
                    {
                        connection.Open();
                        cmd.CommandText = "SELECT upper(name) FROM sqlite_master WHERE type='table' AND name='cloud.db3'";
                        SqliteDataReader procCmd = cmd.ExecuteReader();
                        procCmd.Read();
                        connection.Close();
                        using (var cmds = connection.CreateCommand())
                        {
                            connection.Open();
                            cmds.CommandText = "SELECT _Id,ItemID,Rate,qty,TableID,ChairID,UserName,Date,"
                                               + " OrderNo,WaiterID,VchID,InstructionID,InvNumber from TABLEORDER";
                            SqliteDataReader sdr = cmds.ExecuteReader();

                            while (sdr.Read())
                            {
                                // Each stored Date is re-formatted as dd-MMM-yyyy HH:mm:ss before
                                // being sent with the row's values.
                                DateTime dt = Convert.ToDateTime(sdr["Date"].ToString());
                                string sqlDate1 = dt.ToString("dd-MMM-yyyy HH:mm:ss");
                                obj.sync(sdr["ItemID"].ToString(), sdr["Rate"].ToString(), sdr["qty"].ToString(), "0",
                                    sdr["OrderNo"].ToString(), sdr["TableID"].ToString(), sdr["ChairID"].ToString(),
                                    sqconnection.waiter, sdr["VchID"].ToString(), sdr["UserName"].ToString(),
                                    sqlDate1, sdr["InstructionID"].ToString(),
                                    sdr["InvNumber"].ToString(), sqconnection.cloud, sqconnection.code);
                            }
                            cmds.Dispose();
                            connection.Close();
                            SqlDataReader slde = obj.syncstatusview(sqconnection.cloud, sqconnection.code);
                            List<string> listoforderno = new List<string>();
                            listoforderno.Clear();
                            while (slde.Read())
                            {
                                listoforderno.Add(slde["orderno"].ToString());

                            }
                            using (var cmdss = connection.CreateCommand())
                            {
                                // One delete per server-reported order number, each opening and
                                // closing the connection on its own.
                                for (int i = 0; i < listoforderno.Count; i++)
                                {
                                    string value = listoforderno[i];
                                    connection.Open();
                                    cmdss.CommandText = "delete from TABLEORDER where orderno=@orderno";
                                    cmdss.Parameters.Clear();
                                    cmdss.Parameters.AddWithValue("@orderno", value);
                                    cmdss.ExecuteReader();
                                    cmdss.Dispose();
                                    connection.Close();
                                }
                            }
                        }
                    }

                    obj1.creatmaxorderno(sqconnection.cloud, sqconnection.code);
                    Toast.MakeText(this, "sync done", ToastLength.Long).Show();

                }
                catch (System.Exception ex)
                {
                    string msgex = ex.Message;
                    // Known messages get specific toasts: a missing local TABLEORDER table is
                    // reported as an empty cart, and a missing server stored procedure asks for
                    // the server side to be updated, after which the raw message is also shown.
                    if (msgex == "SQLite error\r\nno such table: TABLEORDER")
                    {
                        Toast.MakeText(this, "You are having an empty cart", ToastLength.Long).Show();
                    }
                    else
                    {
                        if (msgex == "Could not find stored procedure 'sp_sync'.")
                        {
                            Toast.MakeText(this, "Please Update New InventoryBiz Exe And Update Database", ToastLength.Long).Show();
                        }

                        Toast.MakeText(this, msgex, ToastLength.Long).Show();
                    }

                }
            });
        }
        /// <summary>
        /// Deletes the order being viewed and goes back to the category screen. Mode 1 removes the
        /// saved header and its lines by the invoice number shown in txtOrderNo; every other mode
        /// that reaches here removes the live cart rows in TABLETEMP for the current waiter, chair
        /// and table and empties the list.
        /// </summary>
        public void canc()
        {
            try
            {
                if (sqconnection.OfflineOrders == 1)
                {
                    connection.Close();
                    connection.Open();
                    SqliteCommand cmds = new SqliteCommand(connection);
                    // Header and lines are deleted by the same InvNo, in two separate commands.
                    cmds.CommandText = "delete from TABLEORDER where InvNo=@InvNo";
                    cmds.Parameters.AddWithValue("@InvNo", txtOrderNo.Text);
                    cmds.ExecuteNonQuery();
                    connection.Close();
                    connection.Open();
                    SqliteCommand cmdn = new SqliteCommand(connection);
                    cmdn.CommandText = "delete from TABLEORDERITEM where InvNo=@InvNo";
                    cmdn.Parameters.AddWithValue("@InvNo", txtOrderNo.Text);
                    cmdn.ExecuteNonQuery();
                    connection.Close();
                }
                else
                {
                    using (var cmds = connection.CreateCommand())
                    {
                        connection.Close();
                        connection.Open();
                        SqliteCommand cmd = new SqliteCommand(connection);
                        cmd.CommandText = "delete from TABLETEMP where waiterid=@waiterid and chairid=@chairid and tableid=@tableid";
                        cmd.Parameters.AddWithValue("@waiterid", sqconnection.waiter);
                        cmd.Parameters.AddWithValue("@chairid", sqconnection.ChairID);
                        cmd.Parameters.AddWithValue("@tableid", sqconnection.tableID);
                        cmd.ExecuteNonQuery();
                        connection.Close();
                        connection.Open();
                        CartViewModels.Clear();
                    }

                }
                // Reached only when the deletes finished without throwing; otherwise the catch
                // shows the error and the screen stays open.
                Toast.MakeText(this, "Deleted", ToastLength.Long).Show();
                this.Finish();
                Intent i = new Intent(this, typeof(categoryactivity));
                this.StartActivity(i);
            }
            catch (System.Exception ex)
            {
                string msg = ex.Message;
                Toast.MakeText(this, msg, ToastLength.Long).Show();
            }
        }
    }
}
