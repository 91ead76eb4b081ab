/*
 * Supplies a ViewPager with one ImageView per drawable in a fixed four-item list, creating each
 * page on demand and removing it when the pager discards it. The ImageView itself is returned as
 * the page key, so IsViewFromObject compares the view with that object directly.
 */
using System;
using Android.App;
using Android.Content;
using Android.Widget;
using Android.Views;
using Android.Support.V4.View;

namespace EVSAVEL
{
    //TO SET CAROUSEL IMAGE
    public class ImageSliderAdapter : PagerAdapter
    {
        Context context;
        int imageid;
        /// <summary>
        /// The array order is the page order, and Count follows its length, so positions run from 0
        /// to 3.
        /// </summary>
        int[] imagelist = new int[] {Resource.Drawable.Image2,Resource.Drawable.Image3,
                                     Resource.Drawable.Image4,Resource.Drawable.Image5};
        /// <summary>
        /// This field is overwritten by every InstantiateItem call, so it only ever refers to the
        /// most recently created page.
        /// </summary>
        ImageView imageview;

        public ImageSliderAdapter(Context context)
        {
            this.context = context;
        }
        public override int Count => imagelist.Length;

        public override bool IsViewFromObject(View view, Java.Lang.Object @object)
        {
            return view == (ImageView)@object;
        }

        public override Java.Lang.Object InstantiateItem(View container, int position)
        {
            imageview = new ImageView(context);
            imageview.SetImageResource(imagelist[position]);
            ((ViewPager)container).AddView(imageview, 0);
            imageview.Tag = imagelist[position];
            imageview.Click += Imageview_Click;

            return imageview;
        }

        private void Imageview_Click(object sender, EventArgs e)
        {
            int position = orderheadingactivity.viewpager.CurrentItem;
        }

        public override void DestroyItem(View container, int position, Java.Lang.Object objectvalue)
        {
            ((ViewPager)container).RemoveView((ImageView)objectvalue);
        }
    }
}
