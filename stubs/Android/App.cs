// Stand-in of the Android host (not Android itself): activities, the action bar and dialogs.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Views;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
    }

    public static class Application
    {
        public static Context Context => Device.Current.AppContext;
    }

    public class ActionBar : Java.Lang.Object
    {
        /// <summary>
        /// The action bar background is ignored in this stub, unlike Android, where the given
        /// drawable becomes the bar's background.
        /// </summary>
        public void SetBackgroundDrawable(Graphics.Drawables.Drawable d)
        {
        }

        /// <summary>
        /// The argument is ignored in this stub, unlike Android, where it shows or hides the up
        /// arrow.
        /// </summary>
        public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp)
        {
        }
    }

    public class Activity : Context
    {
        public Intent Intent { get; set; }
        public ActionBar ActionBar { get; } = new ActionBar();
        public Window Window { get; } = new Window();
        internal View ContentView { get; private set; }

        protected virtual void OnCreate(OS.Bundle savedInstanceState)
        {
        }

        internal void Create() => OnCreate(null);

        public void SetContentView(int layoutResID)
        {
            ContentView = Host.Inflate(layoutResID, this);
        }

        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);

        public View FindViewById(int id) => ContentView?.FindViewById(id);

        public void StartActivity(Intent intent) => Host.Start(intent);

        public virtual void Finish() => Host.Finish(this);

        /// <summary>
        /// This stub only finishes the activity, unlike Android, which also removes the task from
        /// the recent tasks list.
        /// </summary>
        public void FinishAndRemoveTask() => Finish();

        public void RunOnUiThread(Action action) => Host.Post(action);

        public virtual void OnBackPressed() => Finish();

        public virtual bool OnCreateOptionsMenu(IMenu menu) => false;

        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;
    }

    public class ListActivity : Activity
    {
    }

    public class Dialog : Java.Lang.Object
    {
        public Context Context { get; private set; }
        internal View ContentView { get; private set; }
        internal bool Cancelable { get; private set; } = true;

        public Dialog(Context context)
        {
            Context = context;
        }

        public void SetContentView(int layoutResID)
        {
            ContentView = Context.Host.Inflate(layoutResID, Context);
        }

        public void SetCancelable(bool flag)
        {
            Cancelable = flag;
        }

        public View FindViewById(int id) => ContentView?.FindViewById(id);

        public void Show() => Context.Host.ShowDialog(this);

        public void Dismiss() => Context.Host.DismissDialog(this);
    }

    public class AlertDialog : Dialog
    {
        internal string Title, Message;
        internal readonly List<KeyValuePair<string, EventHandler<DialogClickEventArgs>>> Buttons =
            new List<KeyValuePair<string, EventHandler<DialogClickEventArgs>>>();

        public AlertDialog(Context context) : base(context)
        {
        }

        public class Builder
        {
            readonly AlertDialog dialog;

            public Builder(Context context)
            {
                dialog = new AlertDialog(context);
            }

            public Builder SetTitle(string title)
            {
                dialog.Title = title;
                return this;
            }

            public Builder SetMessage(string message)
            {
                dialog.Message = message;
                return this;
            }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => AddButton(text, handler);

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) => AddButton(text, handler);

            Builder AddButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                dialog.Buttons.Add(new KeyValuePair<string, EventHandler<DialogClickEventArgs>>(text, handler));
                return this;
            }

            public AlertDialog Create() => dialog;
        }
    }

    public enum ProgressDialogStyle { Spinner = 0, Horizontal = 1 }

    public class ProgressDialog : AlertDialog
    {
        public bool Indeterminate { get; set; }

        public ProgressDialog(Context context) : base(context)
        {
        }

        public static ProgressDialog Show(Context context, string title, string message, bool indeterminate)
        {
            var dialog = new ProgressDialog(context) { Title = title, Message = message, Indeterminate = indeterminate };
            dialog.Show();
            return dialog;
        }

        /// <summary>
        /// The style is ignored in this stub, unlike Android, where it chooses between a spinner
        /// and a horizontal bar.
        /// </summary>
        public void SetProgressStyle(ProgressDialogStyle style)
        {
        }
    }
}
