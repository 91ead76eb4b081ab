/*
 * Lets the user pick a table and a chair from two spinners and a category from a list, storing
 * each choice in static fields on sqconnection. OnCreate fills the three controls from obj,
 * restores earlier spinner choices by matching the stored TableName or ChairID, and then attaches
 * the handlers. Picking a category opens the sales report screen. Home and Back both return to the
 * order heading screen and finish this one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.OS;
using Android.Content;
using Android.Widget;
using SQLite;
using Android.Graphics.Drawables;
using Android.Graphics;
using Android.Views;
using Android.Support.V4.View;

namespace EVSAVEL
{
    [Activity(Label = "KOT CONNECT")]
    public class categoryactivity : ListActivity
    {
        private sqconnection obj = new sqconnection();
        private Spinner Table, chair;
        TextView txtcategory;
        ListView list;
        List<string> chairlist = new List<string>();

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.category);

            ColorDrawable colorDrawable = new ColorDrawable(Color.ParseColor("#3aadb4"));
            ActionBar.SetBackgroundDrawable(colorDrawable);
            ActionBar.SetDisplayHomeAsUpEnabled(true);
            txtcategory = FindViewById<TextView>(Resource.Id.CTlabelName);
            Table = FindViewById<Spinner>(Resource.Id.Table);
            chair = FindViewById<Spinner>(Resource.Id.Chair);
            Window.SetSoftInputMode(SoftInput.StateHidden);
            list = FindViewById<ListView>(Android.Resource.Id.List);
            // The list shows the rows returned by getcategory, and list_ItemClick later reads
            // obj.categorydata at the clicked position, so both are treated as one ordering.
            list.Adapter = new ItemDataAdapter(this, Resource.Layout.listItem, obj.getcategory());
            spinnerAdapter adapter = new spinnerAdapter(this, Resource.Layout.listItem, obj.getTable());
            Table.Adapter = adapter;
            // When no table name is stored, the spinner keeps its default first row.
            if (sqconnection.TableName != null)
            {
                // Spinner row i is taken to be obj.sdata element i. The first Name equal to the
                // stored one wins, so duplicate names restore the earlier row.
                for (int i = 0; i < obj.sdata.Count; i++)
                {
                    string data = obj.sdata.ElementAt(i).Name.ToString();
                    if (sqconnection.TableName == data)
                    {
                        Table.SetSelection(i);
                        break;
                    }
                }
            }
            adapter.SetDropDownViewResource(Android.Resource.Layout.SimpleDropDownItem1Line);

            var adapter1 = new spinnerAdapter(this, Resource.Layout.listItem, obj.getchair());
            chair.Adapter = adapter1;
            // Default selection is position 2, overridden below when a stored ChairID matches an
            // Id; this needs at least three chairs or SetSelection is ignored.
            chair.SetSelection(2);
            if (sqconnection.ChairID != null)
            {
                for (int i = 0; i < obj.cdata.Count; i++)
                {
                    // Chairs are matched on Id rather than Name, because ChairID holds the Id text
                    // that Chair_ItemSelected writes.
                    string data = obj.cdata.ElementAt(i).Id.ToString();
                    if (sqconnection.ChairID == data)
                    {
                        chair.SetSelection(i);
                        break;
                    }
                }
            }
            adapter1.SetDropDownViewResource(Android.Resource.Layout.SimpleDropDownItem1Line);

            Table.ItemSelected += Table_ItemSelected;
            chair.ItemSelected += Chair_ItemSelected;
            list.ItemClick += list_ItemClick;
        }

        private void Chair_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            try
            {
                // An out-of-range position makes ElementAt throw, and the exception is caught, so
                // the previous ChairID stays in place.
                sqconnection.ChairID = obj.cdata.ElementAt(e.Position).Id.ToString();
            }
            catch (Exception ex)
            {
                string s = ex.Message;
            }
        }

        private void Table_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            try
            {
                // Convert.ToInt16 throws for non-numeric text or values outside -32768 to 32767.
                // For example, an Id of "40000" raises OverflowException here, so none of the four
                // fields change. If a later conversion fails instead, the fields above it have
                // already been updated.
                sqconnection.tableID = Convert.ToInt16(obj.sdata.ElementAt(e.Position).Id.ToString());
                sqconnection.TableName = obj.sdata.ElementAt(e.Position).Name.ToString();
                sqconnection.ccid = Convert.ToInt16(obj.sdata.ElementAt(e.Position).ccid.ToString());
                sqconnection.PriceListID = Convert.ToInt16(obj.sdata.ElementAt(e.Position).PriceListID.ToString());
            }
            catch (Exception ex)
            {
                string s = ex.Message;
            }
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            int id = item.ItemId;
            if (id == Android.Resource.Id.Home)
            {
                // Finish runs first, so this screen is removed while the order heading screen
                // opens.
                Finish();
                Intent i = new Intent(this, typeof(orderheadingactivity));
                StartActivity(i);
                return true;
            }
            return base.OnOptionsItemSelected(item);
        }

        public override void OnBackPressed()
        {
            // Back behaves like Home: it replaces this screen with the order heading screen
            // instead of returning to whatever was below.
            Intent nextpage = new Intent(this, typeof(orderheadingactivity));
            Finish();
            StartActivity(nextpage);
        }

        void list_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // here is what do when an item is clicked.
            int id = obj.categorydata[e.Position].ItemID;
            string nm = obj.categorydata[e.Position].Name;
            // The chosen category's ItemID and Name are stored in static fields before the report
            // screen starts, so they are available through sqconnection.
            sqconnection.categoryID = id;
            sqconnection.categoryName = nm;
            Intent nextpage = new Intent(this, typeof(columnarsalereportactivity));
            list.GetItemAtPosition(e.Position);
            this.Finish();
            StartActivity(nextpage);
        }
    }
    /// <summary>
    /// Holds a display name and a numeric id. The setters are private, so the values are fixed at
    /// construction.
    /// </summary>
    class ItemData
    {
        public string Name { get; private set; }
        public int ItemID { get; private set; }
        public ItemData(String Name, int ItemID)
        {
            this.Name = Name;
            this.ItemID = ItemID;
        }
    }

    /// <summary>
    /// Binds ItemData rows to the listItem layout and shows only Name.
    /// </summary>
    class ItemDataAdapter : ArrayAdapter
    {
        public override int Count
        {
            get
            {
                return ItemDataList.Count;
            }
        }
        List<ItemData> ItemDataList;

        public ItemDataAdapter(Context Context, int resource, List<ItemData> ItemDataList1)
            : base(Context, resource, ItemDataList1)
        {
            ItemDataList = ItemDataList1;

        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView;
            // A new row is inflated only when convertView is null. A recycled row keeps its
            // layout, and only its text is replaced.
            if (view == null)
            {
                view = ((LayoutInflater)Context.GetSystemService(Android.Content.Context.LayoutInflaterService)).Inflate(Resource.Layout.listItem, parent, false);
            }
            view.FindViewById<TextView>(Resource.Id.listItemTextView).Text = ItemDataList[position].Name;
            return view;
        }
    }
}
