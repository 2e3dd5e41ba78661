using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using Android;
using Android.Content.PM;
using Android.Runtime;
using Android.Support.V4.Content;
using DynamicTemplateMaker.Droid;
using DynamicTemplateMaker.Logic.Database.Entities;
using DynamicTemplateMaker.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace DynamicTemplateMaker.Tests
{
    [CollectionDefinition("App")]
    public class AppCollection : ICollectionFixture<AppFixture> { }

    /// <summary>
    /// Starts the app once for all tests, as the launcher does, on a fresh device folder, with the
    /// web services stand-in on the port that config.xml names.
    /// </summary>
    public class AppFixture : IDisposable
    {
        public static string Device { get; private set; }
        Process server;

        public AppFixture()
        {
            Device = Path.Combine(Path.GetTempPath(), "dtm-device-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Device);
            Environment.SetEnvironmentVariable("HOME", Device);
            StartServer();
            new MainApplication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer).OnCreate();
            var activity = new MainActivity();
            activity.PerformCreate(null);
            activity.PerformStart();
            activity.PerformResume();
        }

        void StartServer()
        {
            if (ServerUp()) return;
            var output = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd('/'));
            var root = output;
            while (!File.Exists(Path.Combine(root.FullName, "DynamicTemplateMaker.sln"))) root = root.Parent;
            var dll = Path.Combine(root.FullName, "stubs", "Server", "bin", output.Parent.Name, output.Name, "Server.dll");
            server = Process.Start(new ProcessStartInfo("dotnet", $"\"{dll}\" --urls http://localhost:5080") { UseShellExecute = false, RedirectStandardOutput = true });
            server.BeginOutputReadLine();
            Ui.WaitFor(ServerUp, 30, "the web services stand-in to listen");
        }

        static bool ServerUp()
        {
            try { using (new TcpClient("localhost", 5080)) return true; }
            catch (SocketException) { return false; }
        }

        public void Dispose()
        {
            if (server != null && !server.HasExited) server.Kill();
            Directory.Delete(Device, true);
        }
    }

    /// <summary>
    /// What a person does with the app: reads the current page, taps, types and answers dialogs.
    /// </summary>
    public static class Ui
    {
        public static NavigationPage Nav => App.Home.HomeNavigation;
        public static Page Current => Nav.Navigation.ModalStack.LastOrDefault() ?? Nav.CurrentPage;
        public static string Device => AppFixture.Device;
        public static string External => Path.Combine(Device, "external");

        public static void WaitFor(Func<bool> condition, int seconds = 10, string what = "the condition")
        {
            var end = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                if (DateTime.Now > end) throw new TimeoutException("Timed out waiting for " + what);
                Thread.Sleep(20);
            }
        }

        public static T WaitForPage<T>(int seconds = 10) where T : Page
        {
            WaitFor(() => Current is T, seconds, typeof(T).Name + " (now " + Current?.GetType().Name + ")");
            return (T)Current;
        }

        public static T Find<T>(Element page, string name) where T : Element => ((Element)page).FindByName<T>(name)
            ?? throw new InvalidOperationException(name + " not found");

        public static void Click(Button button) => ((IButtonController)button).SendClicked();

        public static void Tap(View view) => view.GestureRecognizers.OfType<TapGestureRecognizer>().First().SendTapped(view);

        public static void TapRow(ListView list, Func<object, bool> which)
        {
            var items = list.ItemsSource.Cast<object>().ToList();
            var index = items.FindIndex(x => which(x));
            if (index < 0) throw new InvalidOperationException("row not found");
            list.NotifyRowTapped(index, null);
        }

        public static void Activate(IEnumerable<ToolbarItem> items, string text) => ((IMenuItemController)items.First(x => x.Text == text)).Activate();

        /// <summary>Waits for an open dialog and answers it with the button.</summary>
        public static Dialog Answer(string button, int seconds = 10)
        {
            Dialog dialog = null;
            WaitFor(() => (dialog = Dialogs.Open.LastOrDefault()) != null, seconds, "a dialog");
            dialog.Answer(button);
            return dialog;
        }

        /// <summary>The lines printed from now on.</summary>
        public static Func<IEnumerable<string>> Mark()
        {
            var from = Screen.Lines.Count;
            return () => Screen.Lines.Skip(from);
        }

        /// <summary>Closes what a test left open and goes back to the home page.</summary>
        public static void Home()
        {
            foreach (var dialog in Dialogs.Open.Reverse())
                dialog.Answer(dialog.Buttons.Last());
            while (Nav.Navigation.ModalStack.Count > 0)
                Nav.Navigation.PopModalAsync(false).Wait();
            Nav.PopToRootAsync(false).Wait();
            App.Home.IsPresented = false;
        }

        /// <summary>The views of type T on the page.</summary>
        public static IEnumerable<T> All<T>(Element page) => ((IElementController)page).Descendants().OfType<T>();

        public static Button Button(Element page, string text) => All<Button>(page).First(x => x.Text == text);

        /// <summary>Taps the page's Options button and picks the choice in its action sheet.</summary>
        public static void OptionsSheet(Element page, string choice)
        {
            Click(Button(page, "Options"));
            Answer(choice);
        }

        /// <summary>Taps a template on the home page, answers "Later" if asked to register first, and gives the wizard.</summary>
        public static Wizard OpenTemplate(string name)
        {
            TapRow(Find<ListView>(Nav.RootPage, "listViewTemplates"), x => ((Template)x).Name == name);
            WaitFor(() => Current is Wizard || Dialogs.Open.Any(), 10, "the wizard");
            if (!(Current is Wizard)) Answer("Later");
            return WaitForPage<Wizard>();
        }

        /// <summary>Proposal by sections with the first section chosen, shown on the output page.</summary>
        public static Wizard OutputPage()
        {
            Home();
            Click(Button(Nav.CurrentPage, "By Sections"));
            var wizard = WaitForPage<Wizard>();
            TapRow(All<ListView>(wizard.CurrentPage).First(), x => true);
            Activate(wizard.ToolbarItems, "Next");
            return wizard;
        }

        /// <summary>Long-presses the row and taps its context menu item.</summary>
        public static void ContextAction(ListView list, Func<object, bool> which, string text)
        {
            var cell = ((ITemplatedItemsView<Cell>)list).TemplatedItems.First(c => which(c.BindingContext));
            ((IMenuItemController)cell.ContextActions.First(m => m.Text == text)).Activate();
        }

        /// <summary>
        /// Runs an export and returns its file once the viewer intent for it is shown. While the storage
        /// permission is not granted (the first export of the process), it checks the ask: Deny writes
        /// nothing, the next try's Allow writes the file.
        /// </summary>
        public static string Export(string name, Action export)
        {
            var file = Path.Combine(External, "PrintOutput", name);
            if (File.Exists(file)) File.Delete(file);
            var lines = Mark();
            if (ContextCompat.CheckSelfPermission(MainActivitySingleton.AppActivity, Manifest.Permission.WriteExternalStorage) != Permission.Granted)
            {
                export();
                Assert.Equal("Permission", Answer("Deny").Kind);
                Assert.False(File.Exists(file));
                export();
                Assert.Equal("Permission", Answer("Allow").Kind);
            }
            else export();
            WaitFor(() => lines().Any(l => l.StartsWith("Intent: android.intent.action.VIEW") && l.Contains("data=content://com.quickproposal.launcher.fileprovider/") && l.Contains(name)), 20, name + " to be opened");
            return file;
        }

        /// <summary>The newest e-mail in the device's outbox sent to the address, as its text.</summary>
        public static string Mail(string to) => Directory.CreateDirectory(Path.Combine(Device, "outbox")).GetFiles("*.eml").Select(f => f.FullName)
            .OrderBy(f => f).Select(File.ReadAllText).LastOrDefault(m => m.Split('\n').Any(x => x.StartsWith("To: ") && x.Contains(to)));

        /// <summary>Asks the e-mail page to send the code and reads the code from the mail.</summary>
        public static string SendCode(Page page, string email)
        {
            Find<Entry>(page, "txtEmail").Text = email;
            Click(Find<Button>(page, "btnOk"));
            WaitFor(() => Find<Label>(page, "lblCodeSent").IsVisible, 10, "the code to be sent");
            return System.Text.RegularExpressions.Regex.Match(Mail(email), @"code is - (\d+)").Groups[1].Value;
        }

        /// <summary>Registers the e-mail from the side menu's Register button with the code from its mail.</summary>
        public static void Register(string email)
        {
            App.Home.IsPresented = true;
            Click(Find<Button>(App.LeftNavigationRef, "btnRegister"));
            var page = WaitForPage<EnterEmail>();
            Find<Entry>(page, "txtCode").Text = SendCode(page, email);
            Click(Find<Button>(page, "btnVerify"));
            WaitFor(() => !(Current is EnterEmail), 10, "the registration");
        }

        /// <summary>Opens the side menu and taps the row with the text.</summary>
        public static void Menu(string text)
        {
            App.Home.IsPresented = true;
            TapRow(Find<ListView>(App.LeftNavigationRef, "listViewMenus"), x => (string)x == text);
        }

        /// <summary>The row's cell as the list builds it for the screen.</summary>
        public static Cell Row(ListView list, Func<object, bool> which)
        {
            var index = list.ItemsSource.Cast<object>().ToList().FindIndex(x => which(x));
            if (index < 0) throw new InvalidOperationException("row not found");
            return ((ITemplatedItemsView<Cell>)list).TemplatedItems[index];
        }

        static ListView Choices(Element page) => ((IElementController)page).Descendants().OfType<ListView>().First(l => l.Parent is ContentView);

        /// <summary>The names in the page's (only) multi-select list, or only those switched on.</summary>
        public static List<string> Options(Element page, bool on = false) =>
            Choices(page).ItemsSource.Cast<dynamic>().Where(x => !on || (bool)x.IsSelected).Select(x => (string)x.Item.Name).ToList();

        /// <summary>Flips the switch of a row in the page's (only) multi-select list.</summary>
        public static void Toggle(Element page, Func<object, bool> which)
        {
            var list = Choices(page);
            var toggle = ((RelativeLayout)((ViewCell)Row(list, x => which(((dynamic)x).Item))).View).Children.OfType<Xamarin.Forms.Switch>().First();
            toggle.IsToggled = !toggle.IsToggled;
        }

        /// <summary>Taps the page's floating add button.</summary>
        public static void Add(Page page) => Tap(Find<AbsoluteLayout>(page, "pageLayout").Children.OfType<DynamicTemplateMaker.Views.FloatingActionButtonView>().First());

        /// <summary>Adds a template from the home page's add button, with the first section type chosen.</summary>
        public static void AddTemplate(string name)
        {
            Add(WaitForPage<StartPage>());
            var add = WaitForPage<AddTemplate>();
            Find<Entry>(add, "txtTitle").Text = name;
            Toggle(add, x => true);
            Click(Button(add, "Save"));
            WaitForPage<StartPage>();
        }

        public static void Back() => Nav.PopAsync(false).Wait();

        public static List<T> Items<T>(ListView list) => list.ItemsSource.Cast<T>().ToList();
    }
}
