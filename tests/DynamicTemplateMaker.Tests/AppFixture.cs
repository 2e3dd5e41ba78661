using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using Android;
using Android.Runtime;
using DynamicTemplateMaker.Droid;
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

        /// <summary>Opens the side menu and taps its row.</summary>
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

        /// <summary>Long-presses the row and picks its context menu item.</summary>
        public static void RowAction(ListView list, Func<object, bool> which, string text) =>
            ((IMenuItemController)Row(list, which).ContextActions.First(x => x.Text == text)).Activate();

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

        public static void Click(Element page, string text) => Click(((IElementController)page).Descendants().OfType<Button>().First(b => b.Text == text));

        public static void Back() => Nav.PopAsync(false).Wait();

        public static List<T> Items<T>(ListView list) => list.ItemsSource.Cast<T>().ToList();

        /// <summary>Taps the home template; answers "Later" if the register prompt comes first.</summary>
        public static DynamicTemplateMaker.Views.Wizard OpenTemplate(string name)
        {
            TapRow(Find<ListView>(App.StartPageRef, "listViewTemplates"), x => ((DynamicTemplateMaker.Logic.Database.Entities.Template)x).Name == name);
            WaitFor(() => Current is DynamicTemplateMaker.Views.Wizard || Dialogs.Open.Any(d => d.Message == "Register with us using your Email."), 10, "the wizard or the register prompt");
            if (Dialogs.Open.Any(d => d.Message == "Register with us using your Email.")) Answer("Later");
            return WaitForPage<DynamicTemplateMaker.Views.Wizard>();
        }
    }
}
