// Stand-in of the Android host (not Android itself): the console "device" that launches the app, runs its
// UI thread, builds its layouts from the app's Resources/layout/*.axml (embedded in its assembly), prints the screen and takes a user's commands.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Support.V4.View;
using Android.Views;
using Android.Widget;

namespace Android
{
    public class Device
    {
        /// <summary>Thrown by JavaSystem.Exit: the app's run ends.</summary>
        public class AppExit : Exception
        {
            public AppExit(int status) : base("exit " + status)
            {
            }
        }

        /// <summary>A command that the device cannot carry out, such as an unknown view.</summary>
        class CommandError : Exception
        {
            public CommandError(string message) : base(message)
            {
            }
        }

        class UiContext : SynchronizationContext
        {
            readonly Device device;

            public UiContext(Device device)
            {
                this.device = device;
            }

            public override void Post(SendOrPostCallback d, object state) => device.Post(() => d(state));

            public override void Send(SendOrPostCallback d, object state) => device.Invoke(() => d(state));
        }

        static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";
        static readonly Dictionary<string, Type> ViewTypes = typeof(Device).Assembly.GetTypes()
            .Where(t => typeof(View).IsAssignableFrom(t) && !t.IsAbstract).ToDictionary(t => t.Name);

        public static Device Current { get; private set; }

        readonly Assembly app;
        readonly Dictionary<int, string> layouts, ids, drawables;
        readonly List<Activity> stack = new List<Activity>();
        readonly List<Dialog> dialogs = new List<Dialog>();
        readonly List<string> toasts = new List<string>();
        readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        readonly Thread ui;
        int pending;
        DateTime lastWork = DateTime.Now;
        string ending;

        public bool Online { get; set; } = true;
        public bool Ended => ending != null;
        internal Context AppContext { get; private set; }

        public Device(Assembly app)
        {
            Current = this;
            this.app = app;
            layouts = Constants("Layout");
            ids = Constants("Id");
            drawables = Constants("Drawable");
            foreach (var f in typeof(Resource.Id).GetFields())
                ids[(int)f.GetValue(null)] = f.Name;
            AppContext = new Context();
            ui = new Thread(Loop) { IsBackground = true, Name = "UI" };
            ui.Start();
        }

        Dictionary<int, string> Constants(string kind)
        {
            var type = app.GetTypes().FirstOrDefault(t => t.Name == kind && t.DeclaringType?.Name == "Resource");
            return type == null ? new Dictionary<int, string>() : type.GetFields(BindingFlags.Public | BindingFlags.Static)
                .Where(f => f.IsLiteral).ToDictionary(f => (int)f.GetValue(null), f => f.Name);
        }

        /// <summary>Starts the app's launcher activity and returns the first screen.</summary>
        public string Launch()
        {
            var launcher = app.GetTypes().First(t => t.GetCustomAttributes<ActivityAttribute>().Any(a => a.MainLauncher));
            Start(new Intent(AppContext, launcher));
            WaitQuiet();
            return Screen();
        }

        /// <summary>Carries out one command line, runs the UI work it posts until quiet, and returns the screen.</summary>
        public string Do(string line)
        {
            if (Ended)
                return "(the app has ended)\n";
            var words = line.Trim().Split(new[] { ' ' }, 2);
            string verb = words[0], rest = words.Length > 1 ? words[1] : "";
            string error = null;
            lastWork = DateTime.Now;
            switch (verb)
            {
                case "show":
                case "":
                    break;
                case "network":
                    Online = rest.Trim() != "off";
                    break;
                case "wait":
                    Thread.Sleep(TimeSpan.FromSeconds(double.Parse(rest, System.Globalization.CultureInfo.InvariantCulture)));
                    break;
                default:
                    Post(() =>
                    {
                        try
                        {
                            Execute(verb, rest);
                        }
                        catch (CommandError e)
                        {
                            error = e.Message;
                        }
                    });
                    break;
            }
            WaitQuiet();
            return (error == null ? "" : "?? " + error + "\n") + Screen();
        }

        /// <summary>Stops the device's UI thread.</summary>
        public void Quit()
        {
            End("the device was switched off");
            queue.CompleteAdding();
        }

        void Execute(string verb, string rest)
        {
            var args = rest.Split(new[] { ' ' }, 2);
            switch (verb)
            {
                case "type":
                    var text = View(args[0]) as TextView ?? throw new CommandError(args[0] + " takes no text");
                    text.Text = args.Length > 1 ? args[1] : "";
                    break;
                case "tap":
                    var view = FindView(rest) ?? Shown().OfType<TextView>().FirstOrDefault(t => t.Text == rest)
                        ?? throw new CommandError("nothing to tap: " + rest);
                    if (view.Enabled)
                        view.PerformClick();
                    break;
                case "pick":
                    var adapterView = View(args[0]) as AdapterView ?? throw new CommandError(args[0] + " is not a list or spinner");
                    int position = int.Parse(args[1]);
                    if (position < 0 || position >= adapterView.Count)
                        throw new CommandError("no item " + position + " in " + args[0]);
                    if (adapterView is Spinner spinner)
                        spinner.SetSelection(position);
                    else
                        adapterView.PerformItemClick(position);
                    break;
                case "check":
                    var list = View(args[0]) as AbsListView ?? throw new CommandError(args[0] + " is not a list");
                    int item = int.Parse(args[1]);
                    list.SetItemChecked(item, !list.IsItemChecked(item));
                    break;
                case "press":
                    var alert = TopDialog() as AlertDialog ?? throw new CommandError("no dialog is open");
                    var button = alert.Buttons.FirstOrDefault(b => b.Key == rest);
                    if (button.Key == null)
                        throw new CommandError("no button " + rest);
                    DismissDialog(alert);
                    button.Value?.Invoke(alert, new DialogClickEventArgs());
                    break;
                case "menu":
                    var menu = new Menu();
                    Top().OnCreateOptionsMenu(menu);
                    var menuItem = menu.Items.FirstOrDefault(m => m.Title == rest) ?? throw new CommandError("no menu item " + rest);
                    Top().OnOptionsItemSelected(menuItem);
                    break;
                case "up":
                    Top().OnOptionsItemSelected(new MenuItem { ItemId = Resource.Id.Home, Title = "Up" });
                    break;
                case "back":
                    var dialog = TopDialog();
                    if (dialog != null)
                    {
                        if (dialog.Cancelable)
                            DismissDialog(dialog);
                    }
                    else
                        Top().OnBackPressed();
                    break;
                default:
                    throw new CommandError("unknown command " + verb + " (type, tap, pick, check, press, menu, up, back, network, wait, show, quit)");
            }
        }

        Activity Top() => stack.LastOrDefault() ?? throw new CommandError("no activity is shown");

        Dialog TopDialog()
        {
            // A progress dialog is never returned here, so "back" and "press" skip it, unlike
            // Android, where back cancels a cancelable progress dialog.
            lock (dialogs)
                return dialogs.LastOrDefault(d => !(d is ProgressDialog));
        }

        /// <summary>The views a user sees: the open dialog's, else the activity's.</summary>
        IEnumerable<View> Shown()
        {
            var dialog = TopDialog();
            var root = dialog != null ? dialog.ContentView : Top().ContentView;
            return root == null ? Enumerable.Empty<View>() : Visible(root);
        }

        static IEnumerable<View> Visible(View view)
        {
            if (view.Visibility != ViewStates.Visible)
                yield break;
            yield return view;
            if (view is ViewGroup group && !(view is AdapterView))
                foreach (var child in group.Children.ToList())
                    foreach (var v in Visible(child))
                        yield return v;
        }

        View FindView(string name) => Shown().FirstOrDefault(v => v.Id != -1 && IdName(v.Id) == name);

        View View(string name) => FindView(name) ?? throw new CommandError("no view " + name + " is shown");

        string IdName(int id)
        {
            string name;
            return ids.TryGetValue(id, out name) ? name : null;
        }

        // ---- the host's side of the app's calls ----

        internal bool OnUiThread => Thread.CurrentThread == ui;

        internal void Post(Action action)
        {
            // Once the app has ended or the queue is closed, posted work is dropped without
            // running, unlike Android, whose handler returns false when it refuses a message.
            if (Ended || queue.IsAddingCompleted)
                return;
            Interlocked.Increment(ref pending);
            queue.Add(action);
        }

        void Invoke(Action action)
        {
            if (Thread.CurrentThread == ui)
            {
                action();
                return;
            }
            using (var done = new ManualResetEventSlim())
            {
                Post(() => { try { action(); } finally { done.Set(); } });
                // The wait is capped at 30 seconds, after which the caller continues even if the
                // action has not run, unlike a Send that blocks until the work is done.
                done.Wait(TimeSpan.FromSeconds(30));
            }
        }

        internal void Start(Intent intent) => Post(() =>
        {
            var activity = (Activity)Activator.CreateInstance(intent.Component);
            activity.Intent = intent;
            stack.Add(activity);
            activity.Create();
        });

        internal void Finish(Activity activity) => Post(() =>
        {
            stack.Remove(activity);
            lock (dialogs)
                dialogs.RemoveAll(d => d.Context == activity);
        });

        internal void ShowDialog(Dialog dialog)
        {
            lock (dialogs)
                if (!dialogs.Contains(dialog))
                    dialogs.Add(dialog);
        }

        internal void DismissDialog(Dialog dialog)
        {
            lock (dialogs)
                dialogs.Remove(dialog);
        }

        internal void AddToast(string text)
        {
            lock (toasts)
                toasts.Add(text);
        }

        internal View Inflate(int resource, Context context)
        {
            // These framework layouts inflate to one plain TextView with the Text1 id, unlike
            // Android, whose multiple-choice row is a CheckedTextView.
            if (resource == Resource.Layout.SimpleSpinnerDropDownItem || resource == Resource.Layout.SimpleDropDownItem1Line
                || resource == Resource.Layout.SimpleListItemMultipleChoice)
                return new TextView(context) { Id = Resource.Id.Text1 };
            string name;
            if (!layouts.TryGetValue(resource, out name))
                throw new InvalidOperationException("no layout has the id " + resource);
            using (var layout = app.GetManifestResourceStream("layout/" + name + ".axml"))
                return Build(XDocument.Load(layout).Root, context);
        }

        View Build(XElement element, Context context)
        {
            string typeName = element.Name.LocalName.Split('.').Last();
            Type type;
            if (!ViewTypes.TryGetValue(typeName, out type))
                throw new InvalidOperationException("the device has no view " + element.Name.LocalName);
            var view = (View)Activator.CreateInstance(type, context);
            var id = (string)element.Attribute(AndroidNs + "id");
            if (id != null)
                view.Id = ResolveId(id);
            var visibility = (string)element.Attribute(AndroidNs + "visibility");
            if (visibility != null)
                view.Visibility = (ViewStates)Enum.Parse(typeof(ViewStates), visibility, true);
            var text = (string)element.Attribute(AndroidNs + "text");
            if (text != null && view is TextView textView)
                textView.Text = text;
            // Of the layout attributes, only id, visibility, text and a multipleChoice choiceMode
            // are read; any other attribute, such as size or colour, has no effect in this stub.
            if ((string)element.Attribute(AndroidNs + "choiceMode") == "multipleChoice" && view is AbsListView listView)
                listView.ChoiceMode = ChoiceMode.Multiple;
            if (view is ViewGroup group)
                foreach (var child in element.Elements())
                    group.AddView(Build(child, context));
            return view;
        }

        int ResolveId(string id)
        {
            string name = id.Substring(id.IndexOf('/') + 1);
            var framework = id.StartsWith("@android:id/")
                ? typeof(Resource.Id).GetFields().FirstOrDefault(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase)) : null;
            if (framework != null)
                return (int)framework.GetValue(null);
            // An id given as @+id/name is only looked up among the app's existing constants and
            // throws if none exists, unlike the Android build, which creates the id.
            foreach (var entry in ids.Where(e => e.Value == name))
                return entry.Key;
            throw new InvalidOperationException("no id constant for " + id);
        }

        // ---- the UI thread ----

        void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new UiContext(this));
            foreach (var action in queue.GetConsumingEnumerable())
            {
                if (!Ended)
                    Run(() => { action(); LayoutPass(); });
                lastWork = DateTime.Now;
                Interlocked.Decrement(ref pending);
            }
        }

        void Run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                while (e is TargetInvocationException && e.InnerException != null)
                    e = e.InnerException;
                End(e is AppExit ? "the app has ended" : "the app crashed: " + e.GetType().Name + ": " + e.Message + "\n"
                    + string.Join("\n", (e.StackTrace ?? "").Split('\n').Take(4)));
            }
        }

        /// <summary>As Android's layout pass: reports each spinner selection that changed since it was last reported.</summary>
        void LayoutPass()
        {
            // At most one spinner is reported per round, and the pass stops after 100 rounds. A
            // listener that keeps changing selections is therefore cut off, where Android would
            // keep reporting.
            for (int round = 0; round < 100 && !Ended; round++)
            {
                var roots = new List<View>();
                if (stack.Count > 0 && stack.Last().ContentView != null)
                    roots.Add(stack.Last().ContentView);
                lock (dialogs)
                    roots.AddRange(dialogs.Where(d => d.ContentView != null).Select(d => d.ContentView));
                var spinner = roots.SelectMany(r => r.Tree()).OfType<Spinner>().FirstOrDefault(s => s.SelectedItemPosition >= 0 && s.SelectedItemPosition != s.Reported);
                if (spinner == null)
                    return;
                spinner.ReportSelection();
            }
        }

        void End(string why)
        {
            if (ending == null)
                ending = why;
        }

        void WaitQuiet()
        {
            var start = DateTime.Now;
            while (!Ended)
            {
                bool progress;
                lock (dialogs)
                    progress = dialogs.Any(d => d is ProgressDialog);
                var now = DateTime.Now;
                // Unlike Android, the device also waits while any progress dialog is open, but for
                // no more than 60 seconds. It then needs 150 ms without work before it returns the
                // screen.
                if (Volatile.Read(ref pending) == 0 && (!progress || now - start > TimeSpan.FromSeconds(60))
                    && now - lastWork > TimeSpan.FromMilliseconds(150))
                    break;
                Thread.Sleep(10);
            }
            if (!Ended && stack.Count == 0)
                End("the app has ended");
        }

        // ---- the screen ----

        /// <summary>The shown activity, its views by id, an open dialog, a progress dialog and the toasts since the last print.</summary>
        public string Screen()
        {
            var sb = new StringBuilder();
            if (Ended)
                sb.Append("(" + ending + ")\n");
            else
                Invoke(() =>
                {
                    var top = stack.LastOrDefault();
                    if (top != null)
                    {
                        sb.Append("== " + top.GetType().Name + " ==\n");
                        if (top.ContentView != null)
                            Render(top.ContentView, sb);
                    }
                    List<Dialog> open;
                    lock (dialogs)
                        open = dialogs.ToList();
                    foreach (var dialog in open)
                    {
                        var alert = dialog as AlertDialog;
                        if (dialog is ProgressDialog)
                        {
                            sb.Append("-- progress: " + alert.Message + " --\n");
                            continue;
                        }
                        sb.Append("-- dialog" + (string.IsNullOrEmpty(alert?.Title) ? "" : ": " + alert.Title) + " --\n");
                        if (!string.IsNullOrEmpty(alert?.Message))
                            sb.Append(alert.Message + "\n");
                        if (dialog.ContentView != null)
                            Render(dialog.ContentView, sb);
                        if (alert != null && alert.Buttons.Count > 0)
                            sb.Append("buttons: " + string.Join(" | ", alert.Buttons.Select(b => "[" + b.Key + "]")) + "\n");
                    }
                });
            lock (toasts)
            {
                foreach (var toast in toasts)
                    sb.Append("toast: " + toast + "\n");
                toasts.Clear();
            }
            return sb.ToString();
        }

        void Render(View view, StringBuilder sb)
        {
            foreach (var v in Visible(view))
            {
                string name = v.Id != -1 ? IdName(v.Id) : null;
                string label = name == null ? "" : name + ": ";
                switch (v)
                {
                    case Spinner spinner:
                        sb.Append(label + string.Join(" | ", Rows(spinner).Select((r, i) => (i == spinner.SelectedItemPosition ? "*" : "") + r)) + "\n");
                        break;
                    case AbsListView list:
                        sb.Append(label + list.Count + " rows\n");
                        int n = 0;
                        foreach (var row in Rows(list))
                        {
                            sb.Append("  " + n + ": " + (list.ChoiceMode == ChoiceMode.Multiple ? (list.IsItemChecked(n) ? "[x] " : "[ ] ") : "") + row + "\n");
                            n++;
                        }
                        break;
                    case ViewPager pager:
                        var image = pager.Children.OfType<ImageView>().FirstOrDefault();
                        string drawable = null;
                        if (image != null)
                            drawables.TryGetValue(image.ImageResource, out drawable);
                        sb.Append(label + "page " + (pager.CurrentItem + 1) + "/" + (pager.Adapter?.Count ?? 0) + (drawable == null ? "" : " (" + drawable + ")") + "\n");
                        break;
                    case CompoundButton check:
                        sb.Append(label + (check.Checked ? "[x] " : "[ ] ") + check.Text + "\n");
                        break;
                    case Button button:
                        sb.Append(label + "[" + button.Text + "]" + (button.Enabled ? "" : " (disabled)") + "\n");
                        break;
                    case TextView text:
                        if (name != null || text.Text != "")
                            sb.Append(label + text.Text + (text.Enabled ? "" : " (disabled)") + "\n");
                        break;
                    case ImageButton imageButton:
                        if (name != null)
                            sb.Append(label + "[image button]\n");
                        break;
                }
            }
        }

        static IEnumerable<string> Rows(AdapterView view)
        {
            for (int i = 0; i < view.Count; i++)
            {
                string text;
                try
                {
                    var row = view.Adapter.GetView(i, null, view);
                    text = string.Join(" | ", Visible(row).OfType<TextView>().Select(t => t.Text));
                }
                catch (Exception e)
                {
                    text = "(row failed: " + e.Message + ")";
                }
                yield return text;
            }
        }

        // ---- the console ----

        public static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: mono AndroidDevice.exe APP.dll   (then one command a line: type ID TEXT, tap ID-or-text, pick ID N, check ID N, press BUTTON, menu TITLE, up, back, network on|off, wait SECONDS, show, quit)");
                return 2;
            }
            var device = new Device(Assembly.LoadFrom(args[0]));
            Console.Write(device.Launch());
            string line;
            while (!device.Ended && (line = Console.ReadLine()) != null && line.Trim() != "quit")
                Console.Write("> " + line + "\n" + device.Do(line));
            // The process exits here, so UI work still queued on the background thread does not
            // run, unlike Android, which keeps an app alive after its screen leaves.
            Environment.Exit(0);
            return 0;
        }
    }
}
