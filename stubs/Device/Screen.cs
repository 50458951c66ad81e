// Stands in for the phone itself (no Android runtime here): starts the activity marked MainLauncher in VelriVel.Droid
// as Android would, and is its display and touch screen as text. Render prints the top page (popup, else modal, else
// navigation) with a number on each visible label, entry, editor, button, image, check box, list item, carousel and
// tappable element; Tap, Type, Swipe and Back act as the user's finger and the hardware back button. Alerts, snackbars,
// loading dialogs, calls, SMS, opened addresses and the camera or gallery's file question go through the hooks set in
// Start.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using CarouselView.FormsPlugin.Abstractions;
using FFImageLoading.Forms;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Phone
{
    public class Screen
    {
        /// <summary>Answers to alerts, in order: "1" or the accept button's text accepts, "2" or the cancel button's text cancels.</summary>
        public readonly ConcurrentQueue<string> AlertAnswers = new ConcurrentQueue<string>();
        /// <summary>Image paths given, in order, when the camera or gallery asks for a file (null cancels).</summary>
        public readonly ConcurrentQueue<string> Files = new ConcurrentQueue<string>();
        /// <summary>Asks the user a question (the console); unset, an unanswered alert stays on screen and a file question is cancelled.</summary>
        public Func<string, string> Ask;
        /// <summary>Where snackbars, loading dialogs, calls, SMS and opened addresses are shown.</summary>
        public Action<string> Show = Console.WriteLine;

        static readonly TimeSpan Quiet = TimeSpan.FromMilliseconds(300);
        /// <summary>HTTP requests under way: while the app waits for the network, the screen is not settled.</summary>
        static int requests;

        static Screen()
        {
            DiagnosticListener.AllListeners.Subscribe(new Observer<DiagnosticListener>(listener =>
            {
                if (listener.Name == "HttpHandlerDiagnosticListener")
                    listener.Subscribe(new Observer<KeyValuePair<string, object>>(pair =>
                    {
                        if (pair.Key == "System.Net.Http.Request") Interlocked.Increment(ref requests);
                        else if (pair.Key == "System.Net.Http.Response") Interlocked.Decrement(ref requests);
                    }), name => name == "System.Net.Http.Request" || name == "System.Net.Http.Response");
            }));
        }

        class Observer<T> : IObserver<T>
        {
            readonly Action<T> next;
            public Observer(Action<T> next) { this.next = next; }
            public void OnNext(T value) => next(value);
            public void OnError(Exception error) { }
            public void OnCompleted() { }
        }
        /// <summary>Loading dialogs shown and not yet hidden: while one is up, the screen is not settled.</summary>
        int loadings;
        /// <summary>File questions the user has answered (the main thread waits on each, and so does Render).</summary>
        int answered;
        readonly List<Element> numbered = new List<Element>();
        readonly List<string> shown = new List<string>();
        readonly Dictionary<(CarouselViewControl, object), View> slides = new Dictionary<(CarouselViewControl, object), View>();
        AlertArguments alert;
        Page top;
        /// <summary>The last page shown that is not a popup.</summary>
        Page beneath;
        VisualElement focused;

        public void Start()
        {
            Android.App.Screen.Show = Message;
            Acr.UserDialogs.UserDialogs.Show = Message;
            Plugin.Messaging.CrossMessaging.Show = Message;
            Xamarin.Essentials.Launcher.Show = Message;
            Plugin.Media.CrossMedia.AskFile = AskFile;
            MessagingCenter.Unsubscribe<Page, AlertArguments>(typeof(Screen), Page.AlertSignalName);
            MessagingCenter.Subscribe<Page, AlertArguments>(typeof(Screen), Page.AlertSignalName, (page, arguments) => alert = arguments);

            // Each start is a new process on Android: the app's containers and popups start empty.
            GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.Reset();
            GalaSoft.MvvmLight.Messaging.Messenger.Reset();
            // So are the services DependencyService made (an alert manager listens on the old Messenger); the ones
            // registered as an instance stay.
            var dependencies = typeof(DependencyService);
            lock (dependencies.GetField("s_dependencyLock", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null))
                foreach (System.Collections.DictionaryEntry entry in (System.Collections.IDictionary)dependencies.GetField("DependencyImplementations", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null))
                    if (entry.Value != null && !entry.Key.Equals(entry.Value.GetType().GetProperty("ImplementorType").GetValue(entry.Value)))
                        entry.Value.GetType().GetProperty("GlobalInstance").SetValue(entry.Value, null);
            MainThread(() => { while (PopupNavigation.Instance.PopupStack.Count > 0) PopupNavigation.Instance.PopAsync(); });
            var activityType = Assembly.Load("VelriVel.Droid").GetTypes()
                .Single(type => type.GetCustomAttribute<Android.App.ActivityAttribute>()?.MainLauncher == true);
            MainThread(() => ((Android.App.Activity)Activator.CreateInstance(activityType)).PerformCreate(null));
            Settle();
        }

        /// <summary>The text of the top page, each element numbered as Tap and Type take it.</summary>
        public string Render() => MainThread(RenderPage);

        public void Tap(int number)
        {
            Act(() =>
            {
                for (Element element = Numbered(number); element != null; element = element.Parent)
                {
                    if (element is VisualElement visual && !visual.IsEnabled) return;
                    if (element is Button button) { button.SendClicked(); return; }
                    if (element is ImageButton imageButton) { imageButton.SendClicked(); return; }
                    if (element is Cell cell && cell.Parent is ListView listView) { TapRow(listView, cell); return; }
                    if (element is InputView) { Focus((VisualElement)element); return; }
                    if (element is CheckBox checkBox && !checkBox.GestureRecognizers.Any()) { checkBox.IsChecked = !checkBox.IsChecked; return; }
                    var tap = (element as View)?.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
                    if (tap != null) { tap.SendTapped((View)element); return; }
                }
            });
        }

        public void Type(int number, string text)
        {
            Act(() =>
            {
                var input = Numbered(number) as InputView ?? throw new ArgumentException(number + " is not an entry or editor");
                Focus(input);
                // Select all, then type one character at a time, so each TextChanged behavior sees every keystroke;
                // as Android's length filter, keys past MaxLength do nothing.
                ((IElementController)input).SetValueFromRenderer(InputView.TextProperty, "");
                foreach (var character in text)
                    if ((input.Text ?? "").Length < input.MaxLength)
                        ((IElementController)input).SetValueFromRenderer(InputView.TextProperty, (input.Text ?? "") + character);
            });
        }

        /// <summary>A finger swiping a carousel (or its slide) "left" to the next slide or "right" to the previous one; never past the first or the last.</summary>
        public void Swipe(int number, string direction)
        {
            int step = direction == "left" ? 1 : direction == "right" ? -1 : throw new ArgumentException("swipe left or right");
            Act(() =>
            {
                for (Element element = Numbered(number); element != null; element = element.Parent)
                    if (element is CarouselViewControl carousel)
                    {
                        var last = Slides(carousel) - 1;
                        ((IElementController)carousel).SetValueFromRenderer(CarouselViewControl.PositionProperty, Math.Max(0, Math.Min(last, carousel.Position + step)));
                        return;
                    }
                throw new ArgumentException(number + " is not on a carousel");
            });
        }

        /// <summary>The hardware back button: it cancels an alert; the top page may handle it, else the popup, modal or navigation page pops.</summary>
        public void Back()
        {
            if (AlertShown) { Answer("2"); return; }
            Act(() =>
            {
                var popups = PopupNavigation.Instance.PopupStack;
                var modals = Application.Current.MainPage.Navigation.ModalStack;
                if (popups.Count > 0)
                {
                    if (!popups.Last().SendBackButtonPressed()) PopupNavigation.Instance.PopAsync();
                }
                else if (modals.Count > 0)
                {
                    if (!modals.Last().SendBackButtonPressed()) Application.Current.MainPage.Navigation.PopModalAsync();
                }
                else Application.Current.MainPage.SendBackButtonPressed();
            });
        }

        /// <summary>Waits until the text shows on the top page, an alert or a message shown since the last action.</summary>
        public bool WaitFor(string text, TimeSpan timeout)
        {
            var clock = Stopwatch.StartNew();
            do
            {
                AnswerAlert();
                lock (shown) if (shown.Any(message => message.Contains(text))) return true;
                if (Render().Contains(text)) return true;
                Thread.Sleep(50);
            } while (clock.Elapsed < timeout);
            return false;
        }

        /// <summary>The number of the first element whose line holds the text, as the last Render printed it (0 when none).</summary>
        public int Find(string text)
        {
            var line = Render().Split('\n').FirstOrDefault(candidate => candidate.Contains(text) && char.IsDigit(candidate.TrimStart().FirstOrDefault()));
            return line == null ? 0 : int.Parse(line.TrimStart().Split(' ')[0]);
        }

        /// <summary>Answers the alert on screen with a line as AlertAnswers takes it.</summary>
        public bool Answer(string line)
        {
            if (!Reply(line)) return false;
            Settle();
            return true;
        }

        bool Reply(string line)
        {
            var arguments = alert;
            if (arguments == null) return false;
            var trimmed = (line ?? "").Trim();
            bool accept = trimmed == "1" || trimmed.Equals(arguments.Accept ?? arguments.Cancel, StringComparison.OrdinalIgnoreCase);
            bool cancel = trimmed == "2" || (arguments.Accept != null && trimmed.Equals(arguments.Cancel, StringComparison.OrdinalIgnoreCase));
            if (!accept && !cancel) return false;
            alert = null;
            MainThread(() => arguments.SetResult(accept && arguments.Accept != null));
            return true;
        }

        public bool AlertShown => alert != null;

        void Act(Action action)
        {
            lock (shown) shown.Clear();
            Google.Android.Material.Snackbar.Snackbar.OnUserAction();
            MainThread(action);
            Settle();
        }

        /// <summary>Waits until the main thread is idle, no queued work waits for a thread and the screen has not changed for a quiet moment.</summary>
        void Settle()
        {
            var clock = Stopwatch.StartNew();
            var changed = Stopwatch.StartNew();
            string last = null;
            int questions = Volatile.Read(ref answered);
            while (clock.Elapsed < TimeSpan.FromSeconds(30))
            {
                AnswerAlert();
                var text = Render();
                // The time the user took to answer a file question is not the app's: settling starts over after it.
                if (questions != Volatile.Read(ref answered)) { questions = Volatile.Read(ref answered); clock.Restart(); changed.Restart(); }
                if (text != last) { last = text; changed.Restart(); }
                // Work the app queued (a page's Task.Run refresh) and no thread has started yet is not quiet either.
                else if (changed.Elapsed >= Quiet && Volatile.Read(ref requests) == 0 && Volatile.Read(ref loadings) == 0 && ThreadPool.PendingWorkItemCount == 0) return;
                Thread.Sleep(50);
            }
        }

        void AnswerAlert()
        {
            if (alert != null && AlertAnswers.TryDequeue(out var answer)) Reply(answer);
        }

        void Message(string text)
        {
            if (text.StartsWith("loading: ")) Interlocked.Increment(ref loadings);
            else if (text.StartsWith("loading hidden: ")) Interlocked.Decrement(ref loadings);
            lock (shown) shown.Add(text);
            Show(text);
        }

        string AskFile(string prompt)
        {
            if (Files.TryDequeue(out var path)) return path;
            var answer = Ask?.Invoke(prompt + " (image file path, empty to cancel)");
            Interlocked.Increment(ref answered);
            return string.IsNullOrWhiteSpace(answer) ? null : answer.Trim();
        }

        static T MainThread<T>(Func<T> function)
        {
            T result = default;
            MainThread(() => { result = function(); });
            return result;
        }

        static void MainThread(Action action) => Android.OS.Looper.MainLooper.Invoke(action);

        Element Numbered(int number)
        {
            if (number < 1 || number > numbered.Count) throw new ArgumentException("no element " + number);
            return numbered[number - 1];
        }

        void Focus(VisualElement element)
        {
            if (focused == element) return;
            ((IElementController)focused)?.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
            focused = element;
            ((IElementController)element).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
        }

        static void TapRow(ListView listView, Cell cell)
        {
            var items = listView.TemplatedItems;
            for (int index = 0; index < items.Count; index++)
                if (!listView.IsGroupingEnabled && items[index] == cell) listView.NotifyRowTapped(index, cell);
                else if (listView.IsGroupingEnabled)
                    for (int inGroup = 0; inGroup < Group(items, index).Count; inGroup++)
                        if (Group(items, index)[inGroup] == cell) listView.NotifyRowTapped(index, inGroup, cell);
        }

        /// <summary>The rows of a grouped list's group, whose header the list's own item is.</summary>
        static ITemplatedItemsList<Cell> Group(ITemplatedItemsList<Cell> items, int index) =>
            (ITemplatedItemsList<Cell>)((System.Collections.IList)items)[index];

        Page TopPage()
        {
            var popups = PopupNavigation.Instance.PopupStack;
            if (popups.Count > 0) return popups.Last();
            var main = Application.Current?.MainPage;
            if (main == null) return null;
            if (main.Navigation.ModalStack.Count > 0) return main.Navigation.ModalStack.Last();
            return main is NavigationPage navigationPage ? navigationPage.CurrentPage : main;
        }

        string RenderPage()
        {
            var page = TopPage();
            if (page != top)
            {
                // A popup covers the page beneath without hiding it, as Rg.Plugins.Popup does on Android; that page
                // disappears when another one replaces it, even under a popup.
                if (!(page is Rg.Plugins.Popup.Pages.PopupPage) && page != beneath) { beneath?.SendDisappearing(); beneath = page; }
                top = page;
                if (page != null) { page.IsPlatformEnabled = true; page.SendAppearing(); }
            }
            if (Application.Current?.MainPage != null) Application.Current.MainPage.IsPlatformEnabled = true;
            numbered.Clear();
            var text = new StringBuilder();
            if (page != null)
            {
                text.Append("== ").Append(page.GetType().Name).Append(string.IsNullOrEmpty(page.Title) ? "" : " " + page.Title).Append('\n');
                Walk(page, 0, text);
            }
            var arguments = alert;
            if (arguments != null)
                text.Append("== alert: ").Append(OneLine(arguments.Title)).Append('\n').Append(OneLine(arguments.Message)).Append('\n')
                    .Append(arguments.Accept == null ? "answer 1 = " + arguments.Cancel : "answer 1 = " + arguments.Accept + ", 2 = " + arguments.Cancel).Append('\n');
            return text.ToString();
        }

        void Walk(Element element, int depth, StringBuilder text)
        {
            if (element is VisualElement visual && !visual.IsVisible) return;
            var line = Describe(element);
            if (line != null)
            {
                numbered.Add(element);
                if (element is VisualElement enabled && !enabled.IsEnabled) line += " (disabled)";
                text.Append(numbered.Count.ToString().PadLeft(3)).Append(' ').Append(new string(' ', 2 * depth)).Append(line).Append('\n');
                depth++;
            }
            if (element is ListView listView)
            {
                if (listView.Header is View header) Walk(header, depth, text);
                var items = listView.TemplatedItems;
                for (int index = 0; index < items.Count; index++)
                {
                    // A grouped list shows each group's header, then its rows.
                    Walk(items[index], depth, text);
                    if (listView.IsGroupingEnabled)
                        foreach (var row in Group(items, index)) Walk(row, depth, text);
                }
                if (listView.Footer is View footer) Walk(footer, depth, text);
            }
            else if (element is Cell cell && Rendered(cell) is View view) Walk(view, depth, text);
            else if (element is CarouselViewControl carousel && Slide(carousel) is View slide) Walk(slide, depth, text);
            else if (!IsCheckBox(element))
                foreach (var child in ((IElementController)element).LogicalChildren.ToList()) Walk(child, depth, text);
        }

        /// <summary>The view of a list row, built by the registered cell renderer as Android's list adapter would.</summary>
        static View Rendered(Cell cell)
        {
            var native = CellRenderer.For(cell)?.GetCell(cell, null, null, Android.App.Application.Context);
            return native is ViewCellRenderer.ViewCellContainer container ? container.Element : (cell as ViewCell)?.View;
        }

        /// <summary>The slide shown at the carousel's Position, built from its template once.</summary>
        View Slide(CarouselViewControl carousel)
        {
            var item = carousel.ItemsSource?.Cast<object>().Skip(carousel.Position).FirstOrDefault();
            if (item == null || carousel.ItemTemplate == null) return null;
            if (!slides.TryGetValue((carousel, item), out var view))
            {
                var template = carousel.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, carousel) : carousel.ItemTemplate;
                view = (View)template.CreateContent();
                view.BindingContext = item;
                view.Parent = carousel;
                slides[(carousel, item)] = view;
            }
            return view;
        }

        static int Slides(CarouselViewControl carousel) => carousel.ItemsSource?.Cast<object>().Count() ?? 0;

        static bool IsCheckBox(Element element) => element is CheckBox || element is Plugin.InputKit.Shared.Controls.CheckBox;

        string Describe(Element element)
        {
            bool tappable = element is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any();
            string line = null;
            if (element is Plugin.InputKit.Shared.Controls.CheckBox inputKitCheckBox)
                line = (inputKitCheckBox.IsChecked ? "[x] " : "[ ] ") + OneLine(inputKitCheckBox.Text);
            else if (element is CheckBox checkBox) line = checkBox.IsChecked ? "[x]" : "[ ]";
            else if (element is Label label)
                line = OneLine(label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(span => span.Text)) : label.Text);
            else if (element is InputView input)
            {
                var placeholder = (input as Entry)?.Placeholder ?? (input as Editor)?.Placeholder;
                var value = string.IsNullOrEmpty(input.Text) ? (string.IsNullOrEmpty(placeholder) ? "" : "(" + placeholder + ")") : (input as Entry)?.IsPassword == true ? new string('*', input.Text.Length) : OneLine(input.Text);
                line = (input is Editor ? "editor: " : "entry: ") + value;
            }
            else if (element is Button button) line = "[" + OneLine(button.Text) + "]";
            else if (element is Image image) line = "image " + ImageName(image.Source);
            else if (element is CachedImage cachedImage) line = "image " + ImageName(cachedImage.Source);
            else if (element is ImageButton imageButton) line = "[image " + ImageName(imageButton.Source) + "]";
            else if (element is CarouselViewControl carousel) line = "carousel " + (carousel.Position + 1) + "/" + Slides(carousel);
            else if (element is ActivityIndicator indicator && indicator.IsRunning) line = "(busy)";
            else if (element is TextCell textCell) line = OneLine(textCell.Text) + (string.IsNullOrEmpty(textCell.Detail) ? "" : " / " + OneLine(textCell.Detail));
            else if (element is Cell) line = "item:";
            else if (tappable) line = "tap:";
            if (line != null && tappable && !line.EndsWith(":")) line += " (tap)";
            return line;
        }

        static string ImageName(ImageSource source)
        {
            if (source == null) return "(none)";
            if (!(source is FileImageSource file)) return source is UriImageSource uri ? uri.Uri?.ToString() : source.GetType().Name;
            if (string.IsNullOrEmpty(file.File)) return "(none)";
            if (Path.IsPathRooted(file.File)) return file.File + (File.Exists(file.File) ? "" : " missing");
            var name = Path.GetFileNameWithoutExtension(file.File).ToLowerInvariant();
            return file.File + (Drawables.Value.Contains(name) ? "" : " missing");
        }

        /// <summary>The Android head's drawable resource names, found by walking up from where the program runs.</summary>
        static readonly Lazy<HashSet<string>> Drawables = new Lazy<HashSet<string>>(() =>
        {
            for (var folder = new DirectoryInfo(AppContext.BaseDirectory); folder != null; folder = folder.Parent)
            {
                var drawable = Path.Combine(folder.FullName, "VelriVel.Droid", "Resources", "drawable");
                if (Directory.Exists(drawable))
                    return new HashSet<string>(Directory.GetFiles(drawable).Select(path => Path.GetFileNameWithoutExtension(path).ToLowerInvariant()));
            }
            return new HashSet<string>();
        });

        static string OneLine(string text) => (text ?? "").Replace("\r", "").Replace('\n', ' ');
    }
}
