/*
 * Supplies spinner rows from a list of spinnerdata, showing each item's Name through a single row
 * layout.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace EVSAVEL
{
    class spinnerAdapter : ArrayAdapter
    {
        /// <summary>
        /// Count and each row lookup read this list by position.
        /// </summary>
        private List<spinnerdata> spinnerdatas;
        public spinnerAdapter(Context Context, int resource, List<spinnerdata> spinnerdataS)
            : base(Context, resource, spinnerdataS)
        {
            spinnerdatas = spinnerdataS;
        }

        public override int Count
        {
            get
            {
                return spinnerdatas.Count;
            }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView;
            // With one layout and no view types, any recycled view can be reused as it is, and
            // only its text is replaced.
            if (view == null)
            {
                LayoutInflater viewInflater = (LayoutInflater)Context.GetSystemService(Context.LayoutInflaterService);
                view = viewInflater.Inflate(Resource.Layout.spinnerlayout, parent, false);
            }
            TextView textView = view.FindViewById<TextView>(Resource.Id.comboValue);
            textView.Text = spinnerdatas[position].Name;

            return view;
        }
    }
    public class spinnerdata
    {
        public Int64 Id { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Neither PriceListID nor ccid is read by this adapter.
        /// </summary>
        public string PriceListID { get; set; }
        public string ccid { get; set; }

        /// <summary>
        /// Returning Name makes an item's text form match the label its row shows.
        /// </summary>
        public override string ToString()
        {
            return this.Name;
        }
    }
}
