/*
 * Lets the user add one item to a locally stored order cart, change its quantity or remove it, for
 * the table and chair held in sqconnection's static fields. The item arrives through intent
 * extras, and a qty extra marks an entry already in the cart, turning the screen into an edit view
 * with a delete button. Saving and deleting work on the TABLETEMP table in the cloud.db3 SQLite
 * file. datatable updates the quantity of an existing row or inserts a new one with the checked
 * and typed instructions, and deleteitem removes the row. CartViewModel and its adapter render
 * cart rows in a list.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using SQLite;
using Mono.Data.Sqlite;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using Android.Graphics.Drawables;
using Android.Graphics;

namespace EVSAVEL
{
    [Activity(Label = "KOT CONNECT")]
    public class cartactivity : Activity
    {
        /// <summary>
        /// obj supplies the instruction list shown in ls and, through idata, the ids and names that
        /// are read by position. idata's order must therefore match the order of the list from
        /// getsplInstructions.
        /// </summary>
        sqconnection obj = new sqconnection();
        private Button btnUpdateCart, btnViewCart, btnCancel, btndelete, btnplus, btnminus;
        private TextView txtitemename;
        private EditText txtqty,txtspecialintsruction;
        private Spinner splInstructions;
        List<CartViewModel> CartViewModels = new List<CartViewModel>();
        /// <summary>
        /// InstructionIdCollection and InstructionCollection start as null and are grown into
        /// comma-separated lists by datatable.
        /// </summary>
        string ItemName, rate, ItemNo, ItemID, qty, InstructionId, Instruction,InstructionIdCollection,InstructionCollection;
        ListView ls;
        Button btnaddInstruction;
        /// <summary>
        /// Points to cloud.db3 in the app's personal folder; deleteitem rebuilds the same path on
        /// its own.
        /// </summary>
        private static string dbPath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "cloud.db3");
        /// <summary>
        /// Opened and closed around each command rather than kept open. datatable and deleteitem
        /// share it, and deleteitem replaces it with new connections to the same file.
        /// </summary>
        private SqliteConnection connection = new SqliteConnection("Data Source=" + dbPath);
        private SQLiteConnection db;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.cartlayout);
            ColorDrawable colorDrawable = new ColorDrawable(Color.ParseColor("#3aadb4"));
            ActionBar.SetBackgroundDrawable(colorDrawable);
            ActionBar.SetDisplayHomeAsUpEnabled(true);
            ls = FindViewById<ListView>(Resource.Id.splListView2);
            btnUpdateCart = FindViewById<Button>(Resource.Id.btnUpdateCart);
            btnplus = FindViewById<Button>(Resource.Id.btnplus);
            btnminus = FindViewById<Button>(Resource.Id.btnminus);
            btnViewCart = FindViewById<Button>(Resource.Id.btnViewCart);
            btnCancel = FindViewById<Button>(Resource.Id.btnCancel);
            btnaddInstruction = FindViewById<Button>(Resource.Id.btnaddInstruction);
            btndelete = FindViewById<Button>(Resource.Id.btndelete);
            txtqty = FindViewById<EditText>(Resource.Id.txtqty);
            txtspecialintsruction = FindViewById<EditText>(Resource.Id.txtspecialinstruction);
            txtitemename = FindViewById<TextView>(Resource.Id.txtitemename);


            btnUpdateCart.Click += btnUpdateCart_Click;
            btnViewCart.Click += btnViewCart_Click;
            btnCancel.Click += btnCancel_Click;
            btndelete.Click += btndelete_Click;
            btnminus.Click += btnminus_Click;
            btnplus.Click += btnplus_Click;
            // Extras are read as strings. ItemName must be present, since it is shown through
            // ToString below, and qty is null unless the caller passed one.
            ItemName = Intent.Extras.GetString("ItemName");
            rate = Intent.Extras.GetString("rate");
            ItemNo = Intent.Extras.GetString("ItemNo");
            ItemID = Intent.Extras.GetString("ItemID");
            qty = Intent.Extras.GetString("qty");

            // Starts at 1 for a new item; an existing entry's qty overrides it below.
            txtqty.Text = "1";
            txtitemename.Text = ItemName.ToString();
            Window.SetSoftInputMode(Android.Views.SoftInput.StateHidden);

            // A non-zero sqconnection.edit hides both the save button and the view-cart button.
            if (sqconnection.edit != 0)
            {
                btnUpdateCart.Visibility = ViewStates.Gone;
                btnViewCart.Visibility = ViewStates.Gone;
            }
            // A qty extra means the item is already in the cart. Its quantity is shown, delete is
            // revealed and the save button reads Update Cart, and datatable will not insert a new
            // row for it.
            if (qty != null)
            {
                txtqty.Text = qty.ToString();

                btndelete.Visibility = ViewStates.Visible;
                btnUpdateCart.Text = "Update Cart";
            }
            // Multiple-choice rows let several instructions be checked, and datatable reads the
            // checked positions when saving.
            ls.Adapter = new ArrayAdapter(this, Android.Resource.Layout.SimpleListItemMultipleChoice, obj.getsplInstructions());
            btnaddInstruction.Click += BtnaddInstruction_Click;

        }

        private void BtnaddInstruction_Click(object sender, EventArgs e)
        {
            // Only reveals the free-text box; datatable saves its text as one more instruction
            // name, with no id.
            txtspecialintsruction.Visibility= ViewStates.Visible;
        }

        private void splInstructions_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            // Copies the id and name at the selected position from obj.idata. A failure such as an
            // out-of-range position is caught, and only its message is kept.
            try
            {
                InstructionId = obj.idata.ElementAt(e.Position).Id.ToString();
                Instruction = obj.idata.ElementAt(e.Position).Name.ToString();
            }

            catch (Exception ex)
            {
                string eex = ex.Message;
            }
        }
        //...............plus button..................
        private void btnplus_Click(object sender, EventArgs e)
        {

            // A blank quantity counts as 0.
            int tr;
            int.TryParse(txtqty.Text, out tr);
            // For example, "abc" or "" becomes 1, and "3" becomes 4.
            tr = tr + 1;
            txtqty.Text = tr.ToString();


        }
        //....................minus button................
        private void btnminus_Click(object sender, EventArgs e)
        {
            int tr;
            int.TryParse(txtqty.Text, out tr);
            // The quantity is not lowered below 1: "5" becomes 4 and "1" stays 1, but unparsable
            // text becomes "0", which datatable then refuses.
            if (tr > 1)
            {
                tr = tr - 1;
            }

            txtqty.Text = tr.ToString();
        }
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            int id = item.ItemId;
            // The action bar's up arrow leaves for columnarsalereportactivity without saving.
            if (id == Android.Resource.Id.Home)
            {
                Finish();
                Intent intent = new Intent(this, typeof(columnarsalereportactivity));

                StartActivity(intent);
                return true;
            }
            return base.OnOptionsItemSelected(item);
        }
        public override void OnBackPressed()
        {
            // Asks before leaving. The positive button, labelled No, goes to the report screen
            // without saving, while Cancel keeps the user here.
            AlertDialog.Builder alert = new AlertDialog.Builder(this);
            alert.SetTitle("KOT CONNECT");
            alert.SetMessage("Dont want to add " + ItemName +"?");
            alert.SetPositiveButton("No", (senderAlert, args) =>
            {
                Intent intent = new Intent(this, typeof(columnarsalereportactivity));
                Finish();
                StartActivity(intent);
            });

            alert.SetNegativeButton("Cancel", (senderAlert, args) =>
            {
            });

            Dialog dialog = alert.Create();
            dialog.Show();
        }
        private void btndelete_Click(object sender, EventArgs e)
        {
            AlertDialog.Builder alert = new AlertDialog.Builder(this);
            alert.SetTitle("KOT CONNECT");
            // Because + binds tighter than ??, the ?? applies to the whole message, which is never
            // null; a null ItemName simply adds nothing.
            alert.SetMessage("Are you sure you want to delete "+ ItemName??"");
            alert.SetPositiveButton("Yes", (senderAlert, args) =>
            {
                deleteitem(ItemID);
                Intent intent = new Intent(this, typeof(viewcartlistactivity));
                Finish();
                StartActivity(intent);
            });

            alert.SetNegativeButton("Cancel", (senderAlert, args) =>
            {
            });

            Dialog dialog = alert.Create();
            dialog.Show();

        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            // Leaves without writing anything to TABLETEMP.
            var intent = new Intent(this, typeof(columnarsalereportactivity));

            Finish();
            StartActivity(intent);
        }
    
        private void btnViewCart_Click(object sender, EventArgs e)
        {
            Intent intent = new Intent(this, typeof(viewcartlistactivity));
            Finish();
            StartActivity(intent);
        }

        private void btnUpdateCart_Click(object sender, EventArgs e)
        {

            // The screen stays for a quantity to be corrected or a failed save.
            if (!datatable())
            {
                return;
            }
            // Reached only when datatable returned true, including when the quantity was
            // unchanged.
            var intent = new Intent(this, typeof(columnarsalereportactivity));
            Finish();
            StartActivity(intent);
        }

        /// <summary>
        /// Saves the item into TABLETEMP for the current table and chair. It returns true when a
        /// row was written or nothing needed writing, and returns false, after a toast, for an
        /// empty or "0" quantity or for any exception.
        /// </summary>
        public bool datatable()
        {
            int t = 0;
            try
            {

                // connection is a field set at construction, so the first branch runs, and closing
                // first lets Open succeed whether or not the connection was left open.
                if (connection != null)
                {
                    connection.Close();
                    connection.Open();
                }
                else
                {
                    connection.Open();
                }
                var cmd1 = new SqliteCommand(connection);
                // ItemID must parse as a 16-bit integer; "40000" or "" throws here and ends in the
                // catch with a toast.
                int k = Convert.ToInt16(ItemID.ToString());

                // The check is on the text alone, so only an exactly empty box and "0" are
                // refused.
                if ((txtqty.Text == "") || (txtqty.Text=="0"))
                {
                    Toast.MakeText(this, "Please Atleast One Quantity", ToastLength.Long).Show();
                    return false;

                }
               
                string csd="";
                // A cart row is keyed by item, table and chair. ItemId and TableID go into the
                // text as numbers, while ChairID is bound.
                cmd1.CommandText = "select ItemName,qty from  TABLETEMP  where ItemId=" + k +"  and TableID=" + sqconnection.tableID + " and ChairID=@ChairID";
                cmd1.Parameters.AddWithValue("@ChairID", Convert.ToString(sqconnection.ChairID));
                var rdr = cmd1.ExecuteReader();
                // A match keeps its stored qty in csd and sets t to 1, which chooses the update
                // path below.
                if (rdr.HasRows == true)
                {
                    rdr.Read();
                    csd= rdr["qty"].ToString();
                    rdr.Dispose();
                    cmd1.Connection.Close();
                    cmd1.Connection.Dispose();
                    t = 1;
                }
                rdr.Dispose();

                if (t == 1)
                {
                    // The comparison is textual, so "2" against "02" counts as a change. An equal
                    // quantity only shows a toast and still returns true, so the caller leaves the
                    // screen.
                    if (csd == txtqty.Text.ToString())
                    {
                        Toast.MakeText(this, "Item is already added", ToastLength.Long).Show();
                        return true;
                    }
                    if (connection != null)
                    {
                        connection.Close();
                        connection.Open();
                    }
                    else
                    {
                        connection.Open();
                    }
                    var cmd = new SqliteCommand(connection);
                    // Only qty changes; instructions saved with the first insert stay as they
                    // were.
                    cmd.CommandText = "update TABLETEMP set qty = @qty where ItemId = "+k+" and TableID = "+sqconnection.tableID + " and ChairID=@ChairID";
                    cmd.Parameters.AddWithValue("@qty", txtqty.Text);
                    cmd.Parameters.AddWithValue("@ChairID", Convert.ToString(sqconnection.ChairID));
                    cmd.ExecuteNonQuery();
                    cmd.Connection.Close();
                    cmd.Connection.Dispose();
                }

                else
                {
                    //----------------InstructionId--------------------
                    for (int i = 0; i < ls.Count; i++)
                    {
                        if (ls.IsItemChecked(i))
                        {
                            string id = obj.idata.ElementAt(i).Id.ToString();
                            string name = obj.idata.ElementAt(i).Name.ToString();
                            InstructionIdCollection = InstructionIdCollection + "," + id;
                            InstructionCollection = InstructionCollection + "," + name;
                        }
                    }
                    // The typed instruction joins the names only, so the names can hold one more
                    // entry than the ids.
                    if(txtspecialintsruction.Text!="")
                    {
                        InstructionCollection = InstructionCollection + "," +txtspecialintsruction.Text;
                    }
                    // When nothing is checked or typed the fields stay null, and they become empty
                    // strings rather than being stored as null.
                    if (InstructionCollection != null)
                    {
                        InstructionCollection = InstructionCollection.TrimStart(',');
                    }
                    else
                    {
                        InstructionCollection = "";
                    }
                    //----------------InstructionId--------------------
                    if (InstructionIdCollection != null)
                    {
                        InstructionIdCollection = InstructionIdCollection.TrimStart(',');
                    }
                    else
                    {
                        InstructionIdCollection = "";
                    }
                    // An insert happens only when no qty extra was passed. An entry opened for
                    // editing whose row is not found writes nothing and still returns true.
                    if (qty == null)
                    {
                        if (connection != null)
                        {
                            connection.Close();
                            connection.Open();
                        }
                        else
                        {
                            connection.Open();
                        }
                        var cmd = new SqliteCommand(connection);
                        // Every value is bound as text, with voucher, chair, table and waiter
                        // taken from sqconnection's static fields.
                        cmd.CommandText = "insert into TABLETEMP(ItemName,Rate,qty,ItemId,VchID,ChairID,TableID,WaiterID,InstructionID,Instruction)values(@ItemName,@Rate,@qty,@ItemId,@VchID,@ChairID,@TableID,@WaiterID,@InstructionID,@Instruction)";
                        cmd.Parameters.AddWithValue("@ItemName", ItemName.ToString());
                        cmd.Parameters.AddWithValue("@Rate", Convert.ToString(rate));
                        cmd.Parameters.AddWithValue("@qty", Convert.ToString(txtqty.Text));
                        cmd.Parameters.AddWithValue("@ItemId", Convert.ToString(ItemID));
                        cmd.Parameters.AddWithValue("@VchID", Convert.ToString(sqconnection.mVchID));
                        cmd.Parameters.AddWithValue("@ChairID", Convert.ToString(sqconnection.ChairID));
                        cmd.Parameters.AddWithValue("@TableID", Convert.ToString(sqconnection.tableID));
                        cmd.Parameters.AddWithValue("@WaiterID", Convert.ToString(sqconnection.waiter));
                        cmd.Parameters.AddWithValue("@InstructionID", InstructionIdCollection);
                        cmd.Parameters.AddWithValue("@Instruction", InstructionCollection);
                        cmd.ExecuteNonQuery();
                        cmd.Connection.Close();
                        cmd.Connection.Dispose();
                    }
                }


                // Clears the box after a successful write.
                txtqty.Text = "";
                return true;

            }
            catch (Exception DDD)
            {
                // Any failure closes the connection, shows the exception message and reports
                // false, so the screen stays open.
                connection.Close();
                string s = DDD.Message;
                Toast.MakeText(this, s, ToastLength.Long).Show();
                return false;
            }
        }
        /// <summary>
        /// Deletes the cart row for the current item, table and chair, and shows any exception as a
        /// toast. It first opens the file through sqlite-net to touch TABLETEMP, then runs a
        /// sqlite_master lookup whose result is read and discarded. Only then does it issue the
        /// delete on a fresh connection.
        /// </summary>
        public void deleteitem(string itemaname)
        {
            try
            {

                string dbfilename = "cloud.db3";
                string folder = System.Environment.GetFolderPath(
                System.Environment.SpecialFolder.Personal);
                // CreateDirectory does nothing when the folder already exists.
                System.IO.Directory.CreateDirectory(folder);
                string dbPath = System.IO.Path.Combine(
                folder,
                dbfilename);
                var db = new SQLiteConnection(dbPath);
                System.IO.File.Exists(dbPath);
                connection = new SqliteConnection("Data Source=" + dbPath);
                db.Table<TABLETEMP>();
                db.Close();

                // Checking for tablename
                using (var cmd1 = connection.CreateCommand())
                {
                    connection.Open();
                    cmd1.CommandText = "SELECT upper(name) FROM sqlite_master WHERE type='table' AND name='cloud.db3'";
                    var name = cmd1.ExecuteReader();
                    name.Read();
                }
                connection.Close();
                connection = new SqliteConnection("Data Source=" + dbPath);

                using (var cmd = connection.CreateCommand())
                {
                    connection.Open();
                   // The row is chosen by the ItemID field, and the same 16-bit range rule as in
                   // datatable applies.
                   int k = Convert.ToInt16(ItemID.ToString());

                    cmd.CommandText = "delete from TABLETEMP where ItemId=" + k + " and TableID="+sqconnection.tableID + " and ChairID=@ChairID";
                    cmd.Parameters.AddWithValue("@ChairID", Convert.ToString(sqconnection.ChairID));
                    // The in-memory list is cleared before the delete runs, so it is empty even if
                    // the delete fails.
                    CartViewModels.Clear();

                    cmd.ExecuteNonQuery();

                }
                connection.Close();

            }
            catch (Exception ex)
            {
                string eex = ex.Message;
                Toast.MakeText(this, eex, ToastLength.Long).Show();
            }

        }
    }
    /// <summary>
    /// One cart row with every value held as text; the properties are set only by the constructor.
    /// </summary>
    class CartViewModel
    {


        public string id { get; private set; }
        public string Name { get; private set; }
        public string qty { get; private set; }
        public string rate { get; private set; }
        public string total { get; private set; }
        public string InstructionID { get; private set; }
        public string Instruction { get; private set; }
        public CartViewModel(string id, string Name, string qty, string rate, string total, string InstructionID, string Instruction)
        {
            this.id = id;
            this.Name = Name;
            this.qty = qty;
            this.rate = rate;
            this.total = total;
            this.InstructionID = InstructionID;
            this.Instruction = Instruction;
        }

    }

    /// <summary>
    /// Binds a list of CartViewModel to rows of the CartRow layout.
    /// </summary>
    class CartViewModelAdapter : ArrayAdapter
    {
        List<CartViewModel> CartViewModels;

        public CartViewModelAdapter(Context Context, int resource, List<CartViewModel> CartViewModelS)
        : base(Context, resource, CartViewModelS)
        {
            // Keeps its own reference to the passed list, so Count and GetView read that same list
            // object.
            CartViewModels = CartViewModelS;
       

        }

        public override int Count
        {
            get
            {
                return CartViewModels.Count;
            }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View row = convertView;

            // A recycled row from convertView is reused; CartRow is inflated only when none is
            // given.
            if (row == null)
            {
                LayoutInflater inflator = (LayoutInflater)Context.GetSystemService(Context.LayoutInflaterService);
                row = inflator.Inflate(Resource.Layout.CartRow, parent, false);
            }
         
            TextView txtCartID = row.FindViewById<TextView>(Resource.Id.txtCartID);
            TextView txtcarttitemname = row.FindViewById<TextView>(Resource.Id.txtitemename);
            TextView txtcartqty = row.FindViewById<TextView>(Resource.Id.txtqty);
            TextView txtCartsrate = row.FindViewById<TextView>(Resource.Id.txtsrate);
            TextView txtCartTotal = row.FindViewById<TextView>(Resource.Id.txtCartTotal);

            // Five text views are filled from the item at position, while InstructionID and
            // Instruction are not shown.
            txtCartID.Text = CartViewModels[position].id;
            txtcarttitemname.Text = CartViewModels[position].Name;
            txtcartqty.Text = CartViewModels[position].qty;
            txtCartsrate.Text = CartViewModels[position].rate;
            txtCartTotal.Text = CartViewModels[position].total;
            return row;
        }


    }
}
