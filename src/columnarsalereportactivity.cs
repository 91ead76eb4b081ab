/*
 * Lists the items of the chosen category in a ListView, read from the local SQLite file cloud.db3,
 * and lets the user filter them, open one in the cart screen or go to the cart list. getitems does
 * all the reading: it looks up the current table's price list and the voucher type's category ids,
 * picks one of several item queries from those and the search flag, and refills the
 * SuperAwesomeModels field, which every adapter here wraps. Typing in the search box and tapping
 * the image button both set search and rebuild the adapter; a row tap reads the same list by
 * position. Every way out finishes this activity before starting the next one.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using Android.Content;
using Mono.Data.Sqlite;
using System.IO;
using AlertDialog = Android.App.AlertDialog;
using Android.Graphics.Drawables;
using Android.Text;
using AndroidViewKeyEvent = Android.Views.KeyEvent;
using AndroidKeys = Android.Views.Keycode;
using System.Data.SqlClient;
using System.Linq;
using Android.Net;

namespace EVSAVEL
{
    [Activity(Theme = "@style/NoActionBar")]


    public class columnarsalereportactivity : Activity
    {
        bll obj = new bll();
        ImageButton imgbtn;
        /// <summary>
        /// Stays false until the user types in txtsearch or taps imgbtn; nothing here sets it back,
        /// so every later load of the list filters by the search text.
        /// </summary>
        bool search;
        EditText txtsearch;
        ListView ls;
        Button btnview;
        /// <summary>
        /// Static and public, so it is one connection field shared by all instances; getitems
        /// assigns a new connection to it on each call.
        /// </summary>
        public static SqliteConnection connection;
        /// <summary>
        /// The rows the adapters show and ls_ItemClick indexes; getitems clears and refills this
        /// same object and returns it, so an adapter position is a position in this list.
        /// </summary>
        List<SuperAwesomeModel> SuperAwesomeModels = new List<SuperAwesomeModel>();
        TextView txtactionbarheading;
        protected override void OnCreate(Bundle savedInstanceState)


        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.columnarlayout);
            txtactionbarheading = FindViewById<TextView>(Resource.Id.txtactionbarheading);

            // The heading shows the category name picked on an earlier screen, read from the
            // shared static sqconnection.categoryName.
            txtactionbarheading.Text = "KOTCONNECT" + " " + "(" + "Category:" + sqconnection.categoryName + ")";

            // Keeps the soft keyboard hidden when the screen opens, even though txtsearch is on
            // it.
            Window.SetSoftInputMode(SoftInput.StateHidden);

            ls = FindViewById<ListView>(Resource.Id.lstgridview);
            txtsearch = FindViewById<EditText>(Resource.Id.txtsearch);
            imgbtn = FindViewById<ImageButton>(Resource.Id.imgbtn);
            btnview = FindViewById<Button>(Resource.Id.btnview);

            // The first load uses the maingriddata row layout; loads from the search box and image
            // button use maingrid1data. The "c" argument is only passed through into each
            // SuperAwesomeModel that getitems builds.
            ls.Adapter = new superawesomemodelAdapter(this, Resource.Layout.maingriddata, getitems("c"));
            btnview.Click += btnview_Click;

            imgbtn.Click += imgbtn_Click;
            ls.ItemClick += ls_ItemClick;
            ls.NestedScrollingEnabled = true;
            txtsearch.TextChanged += Txtsearch_TextChanged;



        }

        /// <summary>
        /// Runs on every character typed or deleted, so each keystroke turns search on and costs
        /// one full getitems run against the database.
        /// </summary>
        private void Txtsearch_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            search = true;
            // Cleared before the query; if getitems throws before it adds rows, the list stays
            // empty instead of keeping the earlier rows.
            SuperAwesomeModels.Clear();
            ls.Adapter = new superawesomemodelAdapter(this, Resource.Layout.maingrid1data, getitems("c"));
        }

        void btnview_Click(object sender, EventArgs e)
        {
            Intent i = new Intent(this, typeof(viewcartlistactivity));
            // Finish comes before StartActivity, so this screen is gone and back in the cart list
            // does not return here.
            Finish();
            StartActivity(i);


        }





        /// <summary>
        /// Only the Home (up) item is handled, and it leads to categoryactivity just as the back
        /// key does.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            int id = item.ItemId;
            if (id == Android.Resource.Id.Home)
            {
                Finish();
                Intent i = new Intent(this, typeof(categoryactivity));

                StartActivity(i);
                return true;
            }
            return base.OnOptionsItemSelected(item);

        }
        /// <summary>
        /// Replaces the default back action: after finishing this screen it starts categoryactivity
        /// anew.
        /// </summary>
        public override void OnBackPressed()
        {

            Intent i = new Intent(this, typeof(categoryactivity));
            Finish();
            StartActivity(i);
        }




        /// <summary>
        /// Does the same as a text change: search on, list cleared, and a fresh query with the
        /// current search text.
        /// </summary>
        void imgbtn_Click(object sender, EventArgs e)
        {
            search = true;
            SuperAwesomeModels.Clear();

            ls.Adapter = new superawesomemodelAdapter(this, Resource.Layout.maingrid1data, getitems("c"));


        }
        void ls_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {

            Intent i = new Intent(this, typeof(cartactivity));




            // e.Position indexes SuperAwesomeModels directly, which holds because the adapter was
            // built on this same list object; name, rate and id reach cartactivity as string
            // extras.
            var title = SuperAwesomeModels[e.Position].Name.ToString();
            var rate = SuperAwesomeModels[e.Position].rate.ToString();
            var ID = SuperAwesomeModels[e.Position].code.ToString();

            i.PutExtra("ItemName", title);
            i.PutExtra("rate", rate);
            i.PutExtra("ItemID", ID);

            Finish();
            StartActivity(i);
        }


        /// <summary>
        /// Builds the item list from cloud.db3 in three commands on one connection, closed and
        /// reopened between them. The first two only set state the third reads: the price-list flag
        /// and id, and the shared voucher category list.
        /// </summary>
        List<SuperAwesomeModel> getitems(string i)
        {

            try
            {
                // SpecialFolder.MyDocuments has the same value as SpecialFolder.Personal, which
                // sqconnection uses for its path, so this opens the file that the sync methods
                // fill.
                string folder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments);
                Directory.CreateDirectory(folder);
                string dbpath = System.IO.Path.Combine(folder, "cloud.db3");
                connection = new SqliteConnection("Data Source=" + dbpath);
                bool pricelist = false;
                string plid = "";
                using (var command = connection.CreateCommand())
                {
                    connection.Open();
                    command.CommandText = "select PriceListID from TABLETABLE where TableId=@tableid";
                    command.Parameters.AddWithValue("@tableid", sqconnection.tableID);
                    var reader = command.ExecuteReader();

                    // If several rows match, the last one decides. No row leaves plid empty and
                    // pricelist false; a stored "0" also means the table has no price list.
                    while (reader.Read())
                    {
                        plid = reader["PriceListID"].ToString();
                        if (plid != "0")
                        {
                            pricelist = true;
                        }
                        else
                            pricelist = false;
                    }
                    reader.Close();
                    command.Dispose();
                }
                connection.Close();
                connection.Open();
                using (var command = connection.CreateCommand())
                {



                    // Reads the category ids allowed for the current voucher type into the shared
                    // sqconnection.mVoucherCategoryIDS; with no matching row the field keeps what
                    // an earlier call stored.
                    command.CommandText = "select SubWindowCategoryIDs from TABLEVOUCHER where VchID=@vchid";
                    command.Parameters.AddWithValue("@vchid", sqconnection.mVchID);
                    var reader = command.ExecuteReader();

                    while (reader.Read())
                    {
                        sqconnection.mVoucherCategoryIDS = reader["SubWindowCategoryIDs"].ToString();

                    }
                    reader.Close();
                    command.Dispose();
                }
                connection.Close();
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    // The query is chosen by categoryID (0 means no category filter), by whether
                    // the table has a price list, and by search. Price-list queries take the rate
                    // from TABLEPRICELIST.PLSrate, aliased Srate, so the read loop below reads the
                    // same column name from every query.
                    if (sqconnection.categoryID != 0)
                    {
                        if (pricelist == true)
                        {
                            if (sqconnection.mVoucherCategoryIDS != "")
                            {
                                // One parameter for each of the voucher's category ids.
                                string[] categoryids = sqconnection.mVoucherCategoryIDS.Split(',');
                                // For example "3,7" gives @categoryid0 = "3" and @categoryid1 =
                                // "7", and categoryidlist becomes "@categoryid0,@categoryid1"
                                // inside in(...), so rows must also have a cid in that list.
                                for (int c = 0; c < categoryids.Length; c++)
                                {
                                    command.Parameters.AddWithValue("@categoryid" + c, categoryids[c]);
                                }
                                string categoryidlist = string.Join(",", categoryids.Select((id, c) => "@categoryid" + c));
                                if (search == true)
                                {
                                    // plid goes through Convert.ToInt16, so a price list id that
                                    // is not a number or is outside the Int16 range throws here
                                    // and ends in the catch below as a toast.
                                    command.CommandText = "select ItemName,ItemCode,TABLEITEM.ItemID as ItemID,TABLEPRICELIST.PLSrate as Srate from TABLEITEM inner join TABLEPRICELIST on TABLEITEM.ItemID=TABLEPRICELIST.ItemID where cid=" + sqconnection.categoryID + "  and ItemName like '%' || @search || '%' and PriceListID=" + System.Convert.ToInt16(plid) + " and cid in(" + categoryidlist + ") order by ItemName";

                                }
                                else
                                {
                                    command.CommandText = "";
                                    command.CommandText = "select ItemName,ItemCode,TABLEITEM.ItemID as ItemID,TABLEPRICELIST.PLSrate as Srate from TABLEITEM inner join TABLEPRICELIST on TABLEITEM.ItemID=TABLEPRICELIST.ItemID where cid=" + sqconnection.categoryID + " and PriceListID=" + System.Convert.ToInt16(plid) + " and cid in(" + categoryidlist + ") order by ItemName";

                                }
                            }
                            else
                            {
                                if (search == true)
                                {
                                    command.CommandText = "select ItemName,ItemCode,TABLEITEM.ItemID as ItemID,TABLEPRICELIST.PLSrate as Srate from TABLEITEM inner join TABLEPRICELIST on TABLEITEM.ItemID=TABLEPRICELIST.ItemID where cid=" + sqconnection.categoryID + "  and ItemName like '%' || @search || '%' and PriceListID=" + System.Convert.ToInt16(plid) + " order by ItemName";

                                }
                                else
                                {
                                    command.CommandText = "";
                                    command.CommandText = "select ItemName,ItemCode,TABLEITEM.ItemID as ItemID,TABLEPRICELIST.PLSrate as Srate from TABLEITEM inner join TABLEPRICELIST on TABLEITEM.ItemID=TABLEPRICELIST.ItemID where cid=" + sqconnection.categoryID + " and PriceListID=" + System.Convert.ToInt16(plid) + " order by ItemName";
                                }
                            }
                        }
                        else
                        {


                            // Without a price list the search matches the item name or the item
                            // code; the price-list queries match the name only.
                            if (search == true)
                            {
                                command.CommandText = "SELECT ItemName,ItemCode,ItemID,Srate from TABLEITEM where cid=" + sqconnection.categoryID + "  and (ItemName like '%' || @search || '%' or ItemCode like '%' || @search || '%') order by ItemName";

                            }
                            else
                            {

                                command.CommandText = "SELECT ItemName,ItemCode,ItemID,Srate from TABLEITEM where cid=" + sqconnection.categoryID + " order by ItemName";

                            }
                        }
                    }
                    // A separate if, but it cannot hold together with the block above, and every
                    // path through the two blocks sets CommandText.
                    if (sqconnection.categoryID == 0)
                    {
                        if (pricelist == true)
                        {
                            if (search == true)
                            {
                                command.CommandText = "select ItemName,ItemCode,TABLEITEM.ItemID as ItemID,TABLEPRICELIST.PLSrate as Srate from TABLEITEM inner join TABLEPRICELIST on TABLEITEM.ItemID=TABLEPRICELIST.ItemID where  ItemName like '%' || @search || '%' and PriceListID=" + System.Convert.ToInt16(plid) + " order by ItemName";

                            }
                            else
                            {
                                command.CommandText = "";
                                // Here the price-list filter sits in the join condition rather
                                // than a where clause; for an inner join the rows are the same.
                                command.CommandText = "select ItemName,ItemCode,TABLEITEM.ItemID as ItemID,TABLEPRICELIST.PLSrate as Srate from TABLEITEM inner join TABLEPRICELIST on TABLEITEM.ItemID=TABLEPRICELIST.ItemID and PriceListID=" + System.Convert.ToInt16(plid) + " order by ItemName";

                            }
                        }
                        else
                        {
                            if (search == true)
                            {
                                command.CommandText = "SELECT ItemName,ItemCode,ItemID,Srate from TABLEITEM where  ItemName like '%' || @search || '%' or ItemCode like '%' || @search || '%' order by ItemName";

                            }
                            else
                            {

                                command.CommandText = "SELECT ItemName,ItemCode,ItemID,Srate from TABLEITEM order by ItemName";

                            }
                        }
                    }
                    // @search is bound only when a search query was chosen, since only those texts
                    // contain it. With an empty box the pattern is '%' || '' || '%', that is '%%',
                    // which matches every name.
                    if (search == true)
                    {
                        command.Parameters.AddWithValue("@search", txtsearch.Text);
                    }
                    var items = command.ExecuteReader();
                    // Cleared only after the query has run, just before the new rows go in.
                    SuperAwesomeModels.Clear();
                    if (items.HasRows)
                    {
                        while (items.Read())
                        {
                            SuperAwesomeModels.Add(new SuperAwesomeModel(items["ItemName"].ToString(), items["ItemID"].ToString(), items["Srate"].ToString(), i.ToString()));
                        }
                    }
                    else
                    {
                        // When nothing matches, the returned list is empty and the toast names the
                        // price list whenever the table has one, whatever the reason for no rows.
                        if (pricelist == true)
                        {
                            Toast.MakeText(this, "No Items PriceList Rate Has Not Updated", ToastLength.Long).Show();
                         
                        }
                        else
                        {
                            Toast.MakeText(this, "No Items Present", ToastLength.Long).Show();

                        }
                    }
                    items.Close();
                    command.Dispose();
                }
                connection.Close();
            }

            catch (Exception e)
            {
                // Any failure, from opening the file to reading rows, becomes a toast with the
                // exception message, and the method still returns the list as it stands.
                var message = e.Message;
                connection.Close();
                Toast.MakeText(this, message, ToastLength.Long).Show();
            }
            // The field itself is returned, so the new adapter and ls_ItemClick see the same rows.
            return SuperAwesomeModels;





        }
    }
}
