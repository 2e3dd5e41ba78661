// Stand-in for the page platform of Xamarin.Forms' Android platform (FormsAppCompatActivity, Platform): it
// enables the app's elements, gives each the head's renderer, moves focus, shows and leaves pages (pushes,
// pops, modals, the flyout) with Appearing/Disappearing, and runs the app's start, sleep and resume.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>
    /// Derives from Activity here, whereas Xamarin.Forms' FormsAppCompatActivity derives from
    /// AndroidX's AppCompatActivity.
    /// </summary>
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        Application application;
        Platform platform;
        bool started, stopped;

        protected void LoadApplication(Application app)
        {
            application = app ?? throw new ArgumentNullException(nameof(app));
            Dialogs.Subscribe();
            platform = new Platform(app);
        }

        protected override void OnStart()
        {
            base.OnStart();
            if (application == null) return;
            if (!started) application.SendStart();
            else if (stopped) application.SendResume();
            started = true;
            stopped = false;
        }

        protected override void OnResume()
        {
            base.OnResume();
            platform?.Show();
        }

        protected override void OnStop()
        {
            base.OnStop();
            stopped = true;
            application?.SendSleep();
        }

        protected override void OnDestroy()
        {
            platform?.Hide();
            base.OnDestroy();
        }
    }

    public class Platform : INavigation
    {
        static readonly ConditionalWeakTable<VisualElement, IVisualElementRenderer> renderers = new ConditionalWeakTable<VisualElement, IVisualElementRenderer>();
        readonly ConditionalWeakTable<VisualElement, object> attached = new ConditionalWeakTable<VisualElement, object>();
        readonly HashSet<Page> shown = new HashSet<Page>();
        readonly List<Page> modals = new List<Page>();
        readonly Application app;
        VisualElement focused;

        public static IVisualElementRenderer GetRenderer(VisualElement element) => renderers.TryGetValue(element, out var renderer) ? renderer : null;

        internal Platform(Application app)
        {
            this.app = app;
            app.NavigationProxy.Inner = this;
            app.DescendantAdded += (s, e) => Attach(e.Element);
            Attach(app.MainPage);
        }

        Page Top => modals.Count > 0 ? modals[modals.Count - 1] : app.MainPage;
        internal void Show() => Show(Top);
        internal void Hide() => Hide(Top);

        void Attach(Element root)
        {
            if (root == null) return;
            foreach (var element in new[] { root }.Concat(((IElementController)root).Descendants()).OfType<VisualElement>())
            {
                if (attached.TryGetValue(element, out _)) continue;
                attached.Add(element, this);
                ((IVisualElementController)element).FocusChangeRequested += OnFocusChangeRequested;
                if (element is Page page) Watch(page);
                ((IVisualElementController)element).IsPlatformEnabled = true;
                // When no renderer is registered for an element, it is left without one and
                // GetRenderer returns null for it; Xamarin.Forms' Android platform falls back to a
                // default renderer instead.
                var renderer = Registrar.Registered.GetHandlerForObject<IVisualElementRenderer>(element);
                if (renderer == null) continue;
                renderers.AddOrUpdate(element, renderer);
                renderer.SetElement(element);
            }
        }

        void Watch(Page page)
        {
            page.Appearing += (s, e) =>
            {
                shown.Add(page);
                if (!(page is NavigationPage || page is FlyoutPage))
                    global::Android.Screen.Print("Page: " + (string.IsNullOrEmpty(page.Title) ? page.GetType().Name : page.Title));
            };
            page.Disappearing += (s, e) =>
            {
                shown.Remove(page);
                // A view that leaves the screen loses the focus.
                for (Element e2 = focused; e2 != null; e2 = e2.Parent)
                    if (e2 == page) { focused.Unfocus(); break; }
            };
            if (page is NavigationPage nav)
            {
                nav.Pushed += (s, e) =>
                {
                    if (!shown.Contains(nav)) return;
                    var stack = nav.Navigation.NavigationStack;
                    if (stack.Count > 1) Hide(stack[stack.Count - 2]);
                    Show(e.Page);
                };
                nav.Popped += (s, e) => { if (shown.Contains(nav)) { Hide(e.Page); Show(nav.CurrentPage); } };
                nav.PoppedToRoot += (s, e) =>
                {
                    if (!shown.Contains(nav)) return;
                    foreach (var popped in ((PoppedToRootEventArgs)e).PoppedPages) Hide(popped);
                    Show(nav.CurrentPage);
                };
            }
            if (page is FlyoutPage flyout)
            {
                flyout.PropertyChanging += (s, e) => { if (e.PropertyName == nameof(FlyoutPage.Detail) && shown.Contains(flyout)) Hide(flyout.Detail); };
                flyout.PropertyChanged += (s, e) =>
                {
                    if (!shown.Contains(flyout)) return;
                    if (e.PropertyName == nameof(FlyoutPage.Detail)) Show(flyout.Detail);
                    else if (e.PropertyName == nameof(FlyoutPage.IsPresented)) { if (flyout.IsPresented) Show(flyout.Flyout); else Hide(flyout.Flyout); }
                };
            }
            if (page is CarouselPage carousel)
                carousel.CurrentPageChanged += (s, e) =>
                {
                    if (!shown.Contains(carousel)) return;
                    foreach (var child in carousel.Children.Where(c => c != carousel.CurrentPage)) Hide(child);
                    Show(carousel.CurrentPage);
                };
        }

        // A navigation page and a carousel show their current page themselves; a flyout page shows its
        // detail, and its flyout while presented.
        void Show(Page page)
        {
            if (page == null) return;
            page.SendAppearing();
            if (page is FlyoutPage flyout)
            {
                Show(flyout.Detail);
                if (flyout.IsPresented) Show(flyout.Flyout);
            }
        }

        void Hide(Page page)
        {
            if (page == null) return;
            if (page is FlyoutPage flyout)
            {
                Hide(flyout.Flyout);
                Hide(flyout.Detail);
            }
            page.SendDisappearing();
        }

        // Android has one focused view: focusing one unfocuses the other.
        void OnFocusChangeRequested(object sender, VisualElement.FocusRequestArgs e)
        {
            var element = (VisualElement)sender;
            if (e.Focus && focused != null && focused != element) focused.Unfocus();
            if (e.Focus) focused = element;
            else if (focused == element) focused = null;
            ((IElementController)element).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, e.Focus);
            e.Result = true;
        }

        // The application's modal pages.
        public IReadOnlyList<Page> ModalStack => modals.ToList();

        public Task PushModalAsync(Page modal) => PushModalAsync(modal, true);
        /// <summary>
        /// The animated flag is ignored and the modal is shown at once; Xamarin.Forms animates the
        /// modal in when animated is true.
        /// </summary>
        public Task PushModalAsync(Page modal, bool animated)
        {
            Hide(Top);
            modals.Add(modal);
            Attach(modal);
            Show(modal);
            return Task.CompletedTask;
        }

        public Task<Page> PopModalAsync() => PopModalAsync(true);
        /// <summary>
        /// The animated flag is ignored here as well; Xamarin.Forms animates the modal out when it
        /// is true.
        /// </summary>
        public Task<Page> PopModalAsync(bool animated)
        {
            var modal = modals[modals.Count - 1];
            modals.RemoveAt(modals.Count - 1);
            Hide(modal);
            Show(Top);
            return Task.FromResult(modal);
        }

        // Like Android's, the platform has no page stack of its own.
        IReadOnlyList<Page> INavigation.NavigationStack => new Page[0];
        static Exception NoStack(string call) => new InvalidOperationException(call + " is not supported globally on Android, please use a NavigationPage.");
        void INavigation.InsertPageBefore(Page page, Page before) => throw NoStack("InsertPageBefore");
        void INavigation.RemovePage(Page page) => throw NoStack("RemovePage");
        Task<Page> INavigation.PopAsync() => throw NoStack("PopAsync");
        Task<Page> INavigation.PopAsync(bool animated) => throw NoStack("PopAsync");
        Task INavigation.PopToRootAsync() => throw NoStack("PopToRootAsync");
        Task INavigation.PopToRootAsync(bool animated) => throw NoStack("PopToRootAsync");
        Task INavigation.PushAsync(Page page) => throw NoStack("PushAsync");
        Task INavigation.PushAsync(Page page, bool animated) => throw NoStack("PushAsync");
    }
}
