/*
 * Shows a list of griddata records in an adapter view, filling each gridrow layout with the
 * record's No, Name, date and time text. The adapter keeps its own reference to the list and
 * reports that list's size as Count. GetView reuses a recycled row when one is passed in.
 */
using System.Collections.Generic;
using Android.App;
using Android.OS;
using Android.Content;
using Android.Widget;
using Android.Views;

namespace EVSAVEL
{
    class gridadapter : ArrayAdapter
    {
        List<griddata> griddatas;

        public gridadapter(Context Context, int resource, List<griddata> griddataS)
            : base(Context, resource, griddataS)
        {
            griddatas = griddataS;

        }
        public override int Count
        {
            get
            {
                return griddatas.Count;
            }
        }
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView;
            if (view == null)
            {
                // A new gridrow is inflated only when convertView is null. A recycled row keeps
                // its layout, and all four texts below are overwritten.
                view = ((LayoutInflater)Context.GetSystemService(Android.Content.Context.LayoutInflaterService)).Inflate(Resource.Layout.gridrow, parent, false);
            }

            TextView no = view.FindViewById<TextView>(Resource.Id.txttableNo);
            TextView server = view.FindViewById<TextView>(Resource.Id.txtserver);
            TextView date = view.FindViewById<TextView>(Resource.Id.txtdate);
            TextView time = view.FindViewById<TextView>(Resource.Id.txttime);

            no.Text = griddatas[position].No;
            server.Text = griddatas[position].Name;
            date.Text = griddatas[position].date;
            time.Text = griddatas[position].time;
            return view;
        }
    }
}
