/*
 * Home screen that lists the stored templates and sends the user on to other pages by pushing them
 * onto App.Home.HomeNavigation. Taps on the icons, the template rows, the draft rows and the
 * floating add button each open a different page. Once the stored proposal count reaches the
 * configured registration threshold, a user who is not logged in is asked to register before the
 * Wizard opens. The page registers itself as App.StartPageRef. When it appears, it shows an
 * interstitial ad once per setting of showInterstetialAd, unless a saved promo code has not yet
 * expired.
 */
using DynamicTemplateMaker.Controls;
using DynamicTemplateMaker.Interfaces;
using DynamicTemplateMaker.Logic;
using DynamicTemplateMaker.Logic.Database.Entities;
using DynamicTemplateMaker.Logic.Database.Repositories;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DynamicTemplateMaker.Views
{
	public partial class StartPage : ContentPage
	{
        /// <summary>
        /// Template store read by RefreshList; it must exist before RefreshList is first called in
        /// the constructor.
        /// </summary>
        TemplateRepository repo;
        NameValueRepository repoNameValueRepository;
        DraftRepository repoDraftRepository;
        IAdInterstitial adInterstitial;
        /// <summary>
        /// Set by other code; OnAppearing shows the ad and then clears the flag, so each setting
        /// yields at most one ad.
        /// </summary>
        public bool showInterstetialAd { get; set; }
        ICrypto crypto;

        public StartPage ()
		{
            try { 
			InitializeComponent();
            repo = new TemplateRepository();
            repoNameValueRepository = new NameValueRepository();
            repoDraftRepository = new DraftRepository();
            this.Title = "Quick Proposal Home";

            // Exposes this instance through App so other code can reach the same page.
            App.StartPageRef = this;
            RefreshList();

            adView.HeightRequest = 50;
            adView.WidthRequest = 320;
            
            // Platform implementations are resolved at run time; these fields stay null if no
            // implementation is registered.
            adInterstitial = DependencyService.Get<IAdInterstitial>();
            crypto = DependencyService.Get<ICrypto>();

                imgSydaVexlogo.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    Command = new Command((o) =>
                    {
                        // The URL comes from the "company-site" config key; a missing key makes
                        // the lookup fail at tap time, not at construction.
                        Device.OpenUri(new Uri(ConfigReader.Keys["company-site"]));
                    }),
                    NumberOfTapsRequired = 1

                });

                // The icon commands reuse the click handlers with null arguments; those handlers
                // never read sender or e.
                iconEdit.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command((o) => ManageTempaltes_Clicked(null, null)),
                NumberOfTapsRequired = 1
            });

                iconDraft.GestureRecognizers.Add(new TapGestureRecognizer
            { Command = new Command( (o)=> ManageDrafts_Clicked(null, null) ),
                NumberOfTapsRequired = 1
            });


                iconImportTemplate.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    Command = new Command( (o)=> Sync_Clicked(null,null)),
                    NumberOfTapsRequired = 1
                });

                var fabInsert = new FloatingActionButtonView
                {
                    ImageName = "ic_add.png",
                    ColorNormal = Color.FromHex("ff3498db"),
                    ColorPressed = Color.Black,
                    ColorRipple = Color.FromHex("ff3498db"),
                    Size = FloatingActionButtonSize.Mini,
                    Clicked = InsertTemplate,
                    HorizontalOptions = LayoutOptions.End
                };

                // With proportional X and Y of 1 and auto size, the button is placed at the
                // bottom-right corner of pageLayout, sized to its content.
                AbsoluteLayout.SetLayoutFlags(fabInsert, (AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.YProportional));
                AbsoluteLayout.SetLayoutBounds(fabInsert, new Rectangle(1, 1, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
                pageLayout.Children.Add(fabInsert);

                pageLayout.Children.Add(new BoxView { HeightRequest = 1,Margin = new Thickness(0,0,10,0), Color = Color.LightGray });
            }
            catch(Exception ex)
            {
                throw ex;
            }
        }

        private void InsertTemplate(object sender, EventArgs e)
        {
            // The push is not awaited, so the analytics event is logged while navigation is still
            // running.
            App.Home.HomeNavigation.PushAsync(new AddTemplate(this));
            AppAnalytics.LogActivity(AppAnalytics.AppEvent.NewTemplate);
        }

        public void RefreshList()
        {
            var templates = repo.GetItems();

            // An empty repository hides the list and shows the "no templates" label instead.
            if (templates.Count() > 0)
            {
                listViewTemplates.ItemsSource = templates;
                listViewTemplates.IsVisible = true;
                lblNoTemplates.IsVisible = false;
            }
            else
            {
                lblNoTemplates.IsVisible = true;
                listViewTemplates.IsVisible = false;
            }
        }

        private void ManageTempaltes_Clicked(object sender, EventArgs e)
        {
          App.Home.HomeNavigation.PushAsync(new ManageTemplates());
        }

        async void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e == null) return;

            var item = (Template)((ListView)sender).SelectedItem;
            // A row with Id -1 opens the master menu instead of starting a proposal.
            if(item.Id == -1)
            {
                App.Home.IsPresented = true;
                return;
            }

            var appStatisticsRepository = new AppStatisticsRepository();
            // Example: if registrationCount is "5" and 5 proposals are stored, a user who is not
            // logged in is prompted. The config value must parse as Int16.
            if (appStatisticsRepository.GetProposalCount() >= Convert.ToInt16(ConfigReader.Keys["registrationCount"]) 
                && !AppAuth.IsLoggedIn)
            {
                // Because of ConfigureAwait(false), the code after the alert may run off the UI
                // thread, which is why the navigation below is marshalled with
                // BeginInvokeOnMainThread.
                bool response = await DisplayAlert("Info", "Register with us using your Email.", "Register", "Later").ConfigureAwait(false);

                if (response == true)
                {
                    AppAnalytics.LogActivity(AppAnalytics.AppEvent.RegisterWithUs);
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        App.Home.HomeNavigation.Navigation.PushModalAsync(new EnterEmail(App.LeftNavigationRef));
                    });
                    // Choosing Register opens the email page and skips the Wizard for this tap.
                    return;
                }
                else
                {
                    AppAnalytics.LogActivity(AppAnalytics.AppEvent.RegisterLater);
                }
            }
            // Reached when the user is below the threshold, is logged in, or chose "Later".
            Device.BeginInvokeOnMainThread(() =>
            {
                App.Home.HomeNavigation.Navigation.PopModalAsync(); 
                App.Home.HomeNavigation.PushAsync(new Wizard(WizardMode.Template, item.Id, this));
                ((ListView)sender).SelectedItem = null;
            });

        }

        private void ProposalBySections(object sender, EventArgs e)
        {
            // Sections mode starts at id 0 and has no owning page.
            App.Home.HomeNavigation.PushAsync(new Wizard(WizardMode.Sections, 0, null));
        }
        private async void ProposalByCategory(object sender, EventArgs e)
        {
            await App.Home.HomeNavigation.Navigation.PushModalAsync(new CategoriesList());
        }

        async private void OnProfileClicked(object sender, EventArgs e)
        {
            await App.Home.HomeNavigation.PushAsync(new UserProfileWizard(this));
        }

        void ShowMasterPage(object sender, EventArgs e)
        {
            App.Home.IsPresented = true;
            AppAnalytics.LogActivity(AppAnalytics.AppEvent.AddMoreContent);
        }

        protected override void OnAppearing()
        {
            // The promo code is stored as JSON in a name-value row.
            var nv = repoNameValueRepository.GetItemByFieldName("PromoCode");

            if (nv != null)
            {
                var promoCodeObj = JsonConvert.DeserializeObject<JsonPromoCode>(nv.FieldValue);

                // Example: with an expiry of yesterday 10:00 and a current time of today 09:00,
                // now minus one day is yesterday 09:00, which is earlier. The method returns
                // early, skipping both the ad and the selection reset.
                if (promoCodeObj.ExpiryDate > DateTime.Now.AddDays(-1))
                {
                    return;
                }
            }
            
                if (showInterstetialAd)
                {
                    adInterstitial.ShowAd();
                    showInterstetialAd = false;
                }
                listViewTemplates.SelectedItem = null;
        }

        int backPressedCount = 0;
        /// <summary>
        /// The first back press is consumed. backPressedCount is changed only here, so every later
        /// press goes to the base behaviour.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            if(backPressedCount >= 1)
            return base.OnBackButtonPressed();
            backPressedCount = backPressedCount + 1;
            return true;
        }

        private void OnShowMoreContent(object sender, EventArgs e)
        {
        }

        void OnItemTappedDrafts(object sender, ItemTappedEventArgs e)
        {
            if (e == null) return;

            // The tapped row's bound object is read from SelectedItem and must be a Draft.
            var item = (Draft)((ListView)sender).SelectedItem;

            AppAnalytics.LogActivity(AppAnalytics.AppEvent.StartPageDraftItemSelected);
            App.Home.HomeNavigation.PushAsync(new AddDraft(item.Id, this));
            ((ListView)sender).SelectedItem = null;
        }

        public void OnDeleteDrafts(object sender, EventArgs e)
        {
            // The context menu item carries the Draft as its CommandParameter.
            var item = (Draft)((MenuItem)sender).CommandParameter;
            item.Delete();
        }

        private void ManageDrafts_Clicked(object sender, EventArgs e)
        {
            App.Home.HomeNavigation.PushAsync(new ManageDrafts());
        }

        async void Sync_Clicked(object sender, EventArgs e)
        {
           // FirebaseLogin receives a callback that is invoked with the signed-in user id, and
           // that callback opens the global template list for that user.
           await App.Home.HomeNavigation.PushAsync(new FirebaseLogin(async (userId) => {
                await App.Home.HomeNavigation.PushAsync(new ContentProviders.Views.TemplateListGlobal(userId));
            }));
        }
	}
}
