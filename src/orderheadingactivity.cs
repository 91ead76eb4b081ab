/*
 * Home menu shown after login, offering new KOT, offline KOTs, pending KOTs, table shift and
 * upload. Each navigation handler sets static flags on sqconnection, mainly OfflineOrders, then
 * finishes this activity and opens the next one. Upload pushes data through obj1.sync, using the
 * cloud, company code, voucher and waiter already held in sqconnection, and only while a network
 * is connected. A timer keeps the image slider at the top cycling on its own.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Support.V4.View;
using System.Data.SqlClient;
using Android.Graphics;
using Android.Graphics.Drawables;
using Java.Lang;
using Android.Preferences;

namespace EVSAVEL
{
    [Activity(Theme = "@style/NoActionBar")]
    public class orderheadingactivity : Activity
    {
        bll obj = new bll();
        sqconnection obj1 = new sqconnection();
        /// <summary>
        /// Kept in a field so the System.Threading.Timer stays referenced; a timer with no live
        /// reference can be garbage-collected and stop firing.
        /// </summary>
        System.Threading.Timer timer;
        public static ViewPager viewpager;
        ImageButton imgnewkot, imgupload, imgpendingkot, imgofflinekot, imgtableshift;
        TextView txtnewkot, txtupload, txtpendingkot, txtofflinekot, txttableshift;
        TextView txtactionbarheading;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.listpage);
            ColorDrawable colordemo = new ColorDrawable(Color.ParseColor("#d36f67"));
            imgnewkot = FindViewById<ImageButton>(Resource.Id.imgnewkot);
            txtnewkot = FindViewById<TextView>(Resource.Id.txtnewkot);
            txtactionbarheading = FindViewById<TextView>(Resource.Id.txtKOTActionBarHeading);
            // The heading shows the user name held in sqconnection.UserName.
            txtactionbarheading.Text = "KOTCONNECT (" + sqconnection.UserName + ")";
            imgofflinekot = FindViewById<ImageButton>(Resource.Id.imgOfflineKOT);
            txtofflinekot = FindViewById<TextView>(Resource.Id.txtOfflineKOT);
            imgpendingkot = FindViewById<ImageButton>(Resource.Id.imgPendingKOT);
            txtpendingkot = FindViewById<TextView>(Resource.Id.txtPendingKOT);
            imgupload = FindViewById<ImageButton>(Resource.Id.imgUpload);
            txtupload = FindViewById<TextView>(Resource.Id.txtUpload);
            imgtableshift = FindViewById<ImageButton>(Resource.Id.imgTableshift);
            txttableshift = FindViewById<TextView>(Resource.Id.txtTableshift);
            viewpager = FindViewById<ViewPager>(Resource.Id.viewPager);
            var imageSliderAdapter = new ImageSliderAdapter(this);
            viewpager.Adapter = imageSliderAdapter;
            // Fifty pixels of side padding, together with SetClipToPadding(false) in the timer
            // callback, let the edges of the neighbouring slides show.
            viewpager.SetPadding(50, 0, 50, 0);

            // The image and the label of each option share one handler, so tapping either does the
            // same thing.
            imgnewkot.Click += Newkotclick;
            txtnewkot.Click += Newkotclick;
            imgofflinekot.Click += OfflineKOTClick;
            txtofflinekot.Click += OfflineKOTClick;
            imgpendingkot.Click += PendingKOTClick;
            txtpendingkot.Click += PendingKOTClick;
            imgupload.Click += Upload;
            txtupload.Click += Upload;
            imgtableshift.Click += tableshift;
            txttableshift.Click += tableshift;
            // Captured by the callback and changed only inside RunOnUiThread. Successive ticks
            // show pages 0, 1, 2 and 3; at 3 the check resets it, so the fifth tick shows page 0
            // again.
            int pageNumber = 0;
            System.Threading.TimerCallback callback = new System.Threading.TimerCallback((object o) =>
            {
                // Timer callbacks run on a thread-pool thread, so the view changes are posted to
                // the UI thread.
                this.RunOnUiThread(() =>
                {
                    viewpager.SetCurrentItem(pageNumber, true);
                    viewpager.SetClipToPadding(false);

                    int maxPage = 3;
                    if (pageNumber == maxPage)
                        pageNumber = 0;
                    else
                        pageNumber++;

                });
            });

            //Timer of 5 sec which will scroll the image after every 5 sec
            timer = new System.Threading.Timer(callback, null, 0, 5000);
        }





        private void tableshift(object sender, EventArgs e)

        {
            var intent = new Android.Content.Intent(this, typeof(viewcustomerpendingorderactivity));
            // OfflineOrders is set to 1 by the offline handler, 2 by pending and 3 here for table
            // shift, while Newkotclick sets 0. All three list handlers open the same
            // viewcustomerpendingorderactivity.
            sqconnection.OfflineOrders = 3;
            // Each list handler resets listviewdetails to 0 before opening the list.
            sqconnection.listviewdetails = 0;
            Finish();
            StartActivity(intent);
        }



        /// <summary>
        /// obj1.sync runs on the UI thread, so the screen waits until it returns. The "Sync Done"
        /// toast shows only if no exception escapes.
        /// </summary>
        private void Upload(object sender, EventArgs e)
        {

            try
            {

                if (IsConnected)
                {
                    obj1.sync(sqconnection.cloud, sqconnection.code, sqconnection.mVchID, sqconnection.waiter);
                    Android.Widget.Toast.MakeText(this, "Sync Done", ToastLength.Short).Show();
                }
                else
                {
                    Android.Widget.Toast.MakeText(this, "Please connect internet and try again", ToastLength.Short).Show();
                }


            }

            catch (System.Exception dd)
            {
                Toast.MakeText(this, dd.Message, ToastLength.Short).Show();
            }
        }

        /// <summary>
        /// True only when ActiveNetworkInfo exists and reports connected. A null value, meaning no
        /// active network, or any exception gives false.
        /// </summary>
        public bool IsConnected
        {

            get
            {
                try
                {
                    var connectivityManager = (Android.Net.ConnectivityManager)GetSystemService(ConnectivityService);
                    var activeConnection = connectivityManager.ActiveNetworkInfo;
                    return (activeConnection != null) && activeConnection.IsConnected;
                }
                catch (System.Exception)
                {
                    return false;
                }

            }
        }
        private void PendingKOTClick(object sender, EventArgs e)
        {
            var intent = new Android.Content.Intent(this, typeof(viewcustomerpendingorderactivity));
            sqconnection.OfflineOrders = 2;
            sqconnection.listviewdetails = 0;
            Finish();
            StartActivity(intent);
        }

        private void OfflineKOTClick(object sender, EventArgs e)
        {
            var intent = new Android.Content.Intent(this, typeof(viewcustomerpendingorderactivity));

            sqconnection.OfflineOrders = 1;
            sqconnection.listviewdetails = 0;
            Finish();
            StartActivity(intent);


        }

        private void Newkotclick(object sender, EventArgs e)//view entry click
        {
            var intent = new Android.Content.Intent(this, typeof(categoryactivity));
            sqconnection.OfflineOrders = 0;
            Finish();
            StartActivity(intent);
        }



        void btnprintedorder_Click(object sender, EventArgs e)
        {
            var intent = new Android.Content.Intent(this, typeof(viewcustomerpendingorderactivity));
            sqconnection.PrintedOrders = 1;
            Finish();
            StartActivity(intent);
        }


        /// <summary>
        /// Home finishes this activity and sets exist to 1. Returning true marks the item as
        /// handled, so the base class does nothing more with it.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            int id = item.ItemId;

            if (id == Android.Resource.Id.Home)
            {

                Finish();
                var intent = new Android.Content.Intent(this, typeof(loginactivity));
                sqconnection.exist = 1;
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }
        /// <summary>
        /// Back closes this menu and returns to loginactivity.
        /// </summary>
        public override void OnBackPressed()
        {
            Finish();
            var intent = new Android.Content.Intent(this, typeof(loginactivity));

            StartActivity(intent);
        }

        void new1_Click(object sender, EventArgs e)
        {

            var intent = new Android.Content.Intent(this, typeof(categoryactivity));
            sqconnection.OfflineOrders = 0;
            Finish();
            StartActivity(intent);
        }


    }
}
