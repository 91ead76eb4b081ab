// Stand-in of the Android host (not Android itself): views, widgets, adapters, the layout inflater and menus.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Android.Content;

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

    public enum SoftInput { StateHidden = 2 }

    public class View : Java.Lang.Object
    {
        public int Id { get; set; } = -1;
        public ViewStates Visibility { get; set; }
        public bool Enabled { get; set; } = true;
        public object Tag { get; set; }
        public bool NestedScrollingEnabled { get; set; }
        public ViewGroup Parent { get; internal set; }
        public event EventHandler Click;

        public View(Context context)
        {
        }

        public virtual bool PerformClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
            return Click != null;
        }

        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);

        /// <summary>
        /// Every view left at the default Id of -1 matches FindViewById(-1) here, so the call
        /// returns the first such view. Android's View.NO_ID is also -1, but findViewById(NO_ID)
        /// always gives null there.
        /// </summary>
        public virtual View FindViewById(int id) => Id == id ? this : null;

        public void SetPadding(int left, int top, int right, int bottom)
        {
        }

        /// <summary>This view and its descendants, in layout order.</summary>
        public virtual IEnumerable<View> Tree()
        {
            yield return this;
        }
    }

    public class ViewGroup : View
    {
        internal readonly List<View> Children = new List<View>();

        public ViewGroup(Context context) : base(context)
        {
        }

        public void AddView(View child) => AddView(child, Children.Count);

        public void AddView(View child, int index)
        {
            child.Parent = this;
            // An index past the end appends here, and a child that already has a parent is added
            // without leaving its old parent's list. Android throws IndexOutOfBoundsException and
            // IllegalStateException for these.
            Children.Insert(Math.Min(index, Children.Count), child);
        }

        public void RemoveView(View view)
        {
            // Parent still points at this group after removal, unlike Android, which clears the
            // child's parent.
            Children.Remove(view);
        }

        public override View FindViewById(int id) =>
            Id == id ? this : Children.Select(c => c.FindViewById(id)).FirstOrDefault(v => v != null);

        public override IEnumerable<View> Tree() => new View[] { this }.Concat(Children.SelectMany(c => c.Tree()));
    }

    public class KeyEvent : Java.Lang.Object
    {
    }

    public enum Keycode
    {
    }

    public class Window : Java.Lang.Object
    {
        public void SetSoftInputMode(SoftInput mode)
        {
        }
    }

    public interface IMenuItem
    {
        int ItemId { get; }
        string Title { get; }
    }

    public interface IMenu
    {
        IMenuItem Add(int groupId, int itemId, int order, string title);
    }

    class MenuItem : IMenuItem
    {
        public int ItemId { get; set; }
        public string Title { get; set; }
    }

    class Menu : IMenu
    {
        internal readonly List<IMenuItem> Items = new List<IMenuItem>();

        public IMenuItem Add(int groupId, int itemId, int order, string title)
        {
            var item = new MenuItem { ItemId = itemId, Title = title };
            Items.Add(item);
            return item;
        }
    }

    public class LayoutInflater : Java.Lang.Object
    {
        readonly Context context;

        public LayoutInflater(Context context)
        {
            this.context = context;
        }

        public static LayoutInflater From(Context context) => new LayoutInflater(context);

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var view = context.Host.Inflate(resource, context);
            if (attachToRoot && root != null)
                root.AddView(view);
            // This stub always returns the inflated view. Android returns root instead when root
            // is given and attachToRoot is true.
            return view;
        }
    }
}

namespace Android.Widget
{
    using Android.Views;

    public class TextView : View
    {
        string text = "";
        public event EventHandler<Android.Text.TextChangedEventArgs> TextChanged;

        public TextView(Context context) : base(context)
        {
        }

        public string Text
        {
            get { return text; }
            set
            {
                text = value ?? "";
                TextChanged?.Invoke(this, new Android.Text.TextChangedEventArgs());
            }
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context)
        {
        }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context)
        {
        }
    }

    public class CompoundButton : Button
    {
        public bool Checked { get; set; }

        public CompoundButton(Context context) : base(context)
        {
        }

        public override bool PerformClick()
        {
            Checked = this is RadioButton || !Checked;
            // Sibling RadioButtons are unchecked in any parent here; on Android only a RadioGroup
            // makes its buttons exclusive.
            if (this is RadioButton)
                foreach (var other in Parent?.Children.OfType<RadioButton>().Where(r => r != this) ?? Enumerable.Empty<RadioButton>())
                    other.Checked = false;
            return base.PerformClick();
        }
    }

    public class CheckBox : CompoundButton
    {
        public CheckBox(Context context) : base(context)
        {
        }
    }

    public class RadioButton : CompoundButton
    {
        public RadioButton(Context context) : base(context)
        {
        }
    }

    public class ImageView : View
    {
        public int ImageResource { get; private set; }

        public ImageView(Context context) : base(context)
        {
        }

        public void SetImageResource(int resId)
        {
            ImageResource = resId;
        }
    }

    public class ImageButton : ImageView
    {
        public ImageButton(Context context) : base(context)
        {
        }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context)
        {
        }
    }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context) : base(context)
        {
        }
    }

    public class RadioGroup : LinearLayout
    {
        public RadioGroup(Context context) : base(context)
        {
        }
    }

    public enum ToastLength { Short = 0, Long = 1 }

    public class Toast : Java.Lang.Object
    {
        readonly string text;
        readonly Device host;

        Toast(Context context, string text)
        {
            host = context.Host;
            this.text = text;
        }

        /// <summary>As on Android, a toast is made on the UI thread only; elsewhere it throws.</summary>
        public static Toast MakeText(Context context, string text, ToastLength duration) => context.Host.OnUiThread ? new Toast(context, text)
            : throw new InvalidOperationException("Can't toast on a thread that has not called Looper.prepare()");

        public void Show() => host.AddToast(text);
    }

    public abstract class BaseAdapter : Java.Lang.Object
    {
        public abstract int Count { get; }
        public abstract object GetItem(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);
        public virtual int ViewTypeCount => 1;
        public virtual int GetItemViewType(int position) => 0;
    }

    /// <summary>Shows each item's ToString in the first TextView of the row layout.</summary>
    public class ArrayAdapter : BaseAdapter
    {
        readonly IList objects;
        readonly int resource;

        public Context Context { get; private set; }

        public ArrayAdapter(Context context, int textViewResourceId, IList objects)
        {
            Context = context;
            resource = textViewResourceId;
            this.objects = objects;
        }

        public override int Count => objects.Count;

        public override object GetItem(int position) => objects[position];

        public void SetDropDownViewResource(int resource)
        {
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView ?? LayoutInflater.From(Context).Inflate(resource, parent, false);
            // Given only a resource ID, Android requires the inflated row itself to be a TextView
            // and throws IllegalStateException otherwise. Here any row with a TextView inside
            // works.
            view.Tree().OfType<TextView>().First().Text = objects[position]?.ToString();
            return view;
        }
    }

    public class AdapterView : ViewGroup
    {
        BaseAdapter adapter;
        public event EventHandler<ItemClickEventArgs> ItemClick;

        public AdapterView(Context context) : base(context)
        {
        }

        public BaseAdapter Adapter
        {
            get { return adapter; }
            set { adapter = value; OnAdapterSet(); }
        }

        public int Count => adapter?.Count ?? 0;

        protected virtual void OnAdapterSet()
        {
        }

        public object GetItemAtPosition(int position) => adapter.GetItem(position);

        internal void PerformItemClick(int position) => ItemClick?.Invoke(this, new ItemClickEventArgs(position));

        public class ItemClickEventArgs : EventArgs
        {
            public int Position { get; private set; }

            public ItemClickEventArgs(int position)
            {
                Position = position;
            }
        }

        public class ItemSelectedEventArgs : EventArgs
        {
            public int Position { get; private set; }

            public ItemSelectedEventArgs(int position)
            {
                Position = position;
            }
        }
    }

    public class Spinner : AdapterView
    {
        internal int Reported = -1;
        internal int SelectedItemPosition { get; private set; } = -1;
        public event EventHandler<ItemSelectedEventArgs> ItemSelected;

        public Spinner(Context context) : base(context)
        {
        }

        protected override void OnAdapterSet()
        {
            SelectedItemPosition = Count > 0 ? 0 : -1;
            Reported = -1;
        }

        public object SelectedItem => SelectedItemPosition >= 0 && SelectedItemPosition < Count ? Adapter.GetItem(SelectedItemPosition) : null;

        public void SetSelection(int position)
        {
            if (position >= 0 && position < Count)
                SelectedItemPosition = position;
        }

        /// <summary>The layout pass: reports a selection that changed since it was last reported.</summary>
        internal bool ReportSelection()
        {
            if (SelectedItemPosition < 0 || SelectedItemPosition == Reported)
                return false;
            Reported = SelectedItemPosition;
            ItemSelected?.Invoke(this, new ItemSelectedEventArgs(Reported));
            return true;
        }
    }

    public enum ChoiceMode { None = 0, Single = 1, Multiple = 2 }

    public class AbsListView : AdapterView
    {
        internal readonly HashSet<int> CheckedItems = new HashSet<int>();
        public ChoiceMode ChoiceMode { get; set; }

        public AbsListView(Context context) : base(context)
        {
        }

        protected override void OnAdapterSet() => CheckedItems.Clear();

        public bool IsItemChecked(int position) => CheckedItems.Contains(position);

        /// <summary>
        /// This stub records each position as given, whatever ChoiceMode is. Android ignores the
        /// call when the mode is None and unchecks the other items in Single mode.
        /// </summary>
        public void SetItemChecked(int position, bool value)
        {
            if (value)
                CheckedItems.Add(position);
            else
                CheckedItems.Remove(position);
        }
    }

    public class ListView : AbsListView
    {
        public ListView(Context context) : base(context)
        {
        }
    }

    public class GridView : AbsListView
    {
        public GridView(Context context) : base(context)
        {
        }
    }
}

namespace Android.Support.V4.View
{
    using Android.Views;

    public abstract class PagerAdapter : Java.Lang.Object
    {
        public abstract int Count { get; }
        public abstract bool IsViewFromObject(View view, Java.Lang.Object @object);
        public abstract Java.Lang.Object InstantiateItem(View container, int position);
        public abstract void DestroyItem(View container, int position, Java.Lang.Object @object);
    }

    /// <summary>Holds the page shown: InstantiateItem for the current item, DestroyItem for the one it replaces.</summary>
    public class ViewPager : ViewGroup
    {
        PagerAdapter adapter;
        Java.Lang.Object page;

        public ViewPager(Content.Context context) : base(context)
        {
        }

        public int CurrentItem { get; private set; }

        public PagerAdapter Adapter
        {
            get { return adapter; }
            set
            {
                adapter = value;
                page = null;
                ShowPage(0);
            }
        }

        public void SetCurrentItem(int item, bool smoothScroll)
        {
            // An item out of range is ignored here, while Android clamps it to the first or last
            // page.
            if (adapter != null && item != CurrentItem && item >= 0 && item < adapter.Count)
                ShowPage(item);
        }

        public void SetClipToPadding(bool clipToPadding)
        {
        }

        void ShowPage(int item)
        {
            if (page != null)
                adapter.DestroyItem(this, CurrentItem, page);
            CurrentItem = item;
            // Android also keeps the neighbouring pages, one on each side by default; only the
            // current page exists here.
            page = adapter.Count > item ? adapter.InstantiateItem(this, item) : null;
        }
    }
}
