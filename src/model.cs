/*
 * Holds rows of four strings and binds them into list rows, picking one of two layouts by whether
 * PLID equals "c". The adapter keeps the list given to its constructor and reads the item count,
 * each row's view type and each row's text from it by position. So Count, GetItemViewType and
 * GetView must all index that same list. A new row view is inflated only when no recycled view is
 * passed in, and every row then gets its three text fields filled from Name, code and rate.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace EVSAVEL
{
    /// <summary>
    /// Values are set once by the constructor, and the private setters keep other classes from
    /// changing them afterwards.
    /// </summary>
    class SuperAwesomeModel
    {
        public string Name { get; private set; }
        public string code { get; private set; }
        public string rate { get; private set; }
        /// <summary>
        /// Only the exact string "c" selects the tax-active layout; "C", null or any other value
        /// selects the plain one.
        /// </summary>
        public string PLID { get; private set; }
        public SuperAwesomeModel(string Name,string code, string rate, string PLID)
        {
            this.Name = Name;
            this.code = code;
            this.rate = rate;
            this.PLID = PLID;
        }
    }
    class superawesomemodelAdapter : ArrayAdapter
    {
        /// <summary>
        /// Count and every row lookup read this field, so it decides which positions exist.
        /// </summary>
        private List<SuperAwesomeModel> SuperAwesomeModels;
        public superawesomemodelAdapter(Context Context, int resource, List<SuperAwesomeModel> SuperAwesomeModelS)
            : base(Context, resource, SuperAwesomeModelS)
        {
            SuperAwesomeModels = SuperAwesomeModelS;
        }

        public override int Count
        {
            get
            {
                return SuperAwesomeModels.Count;
            }
        }

        /// <summary>
        /// The two layouts are two view types, so a recycled convertView always has its row's layout.
        /// </summary>
        public override int ViewTypeCount
        {
            get
            {
                return 2;
            }
        }

        public override int GetItemViewType(int position)
        {
            // Returns 1 for "c" and 0 otherwise, both inside the range 0 to ViewTypeCount minus 1
            // that the list requires.
            return SuperAwesomeModels[position].PLID == "c" ? 1 : 0;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView;
            if (view == null)
            {
                LayoutInflater viewInflater = (LayoutInflater)Context.GetSystemService(Context.LayoutInflaterService);
                // The layout is chosen only when inflating a new view; a recycled convertView
                // comes from a row of the same view type, so it has this row's layout.
                if (SuperAwesomeModels[position].PLID == "c")
                    view = viewInflater.Inflate(Resource.Layout.pickerTaxactiveLayout, parent, false);
                else
                    view = viewInflater.Inflate(Resource.Layout.pickerlayout, parent, false);
            }
            // Both layouts must contain picker_title, picker_todo and tax, or the lookup yields
            // null and setting Text throws; rebinding every time overwrites a recycled row's old
            // text.
            view.FindViewById<TextView>(Resource.Id.picker_title).Text = SuperAwesomeModels[position].Name;
            view.FindViewById<TextView>(Resource.Id.picker_todo).Text = SuperAwesomeModels[position].code;
            view.FindViewById<TextView>(Resource.Id.tax).Text = SuperAwesomeModels[position].rate;

            return view;
        }
    }
}
