/*
 * Sets up the application shell. The constructor registers a white ContentPage style, makes a new
 * HomePage the main page and merges the light theme resources. OnStart seeds an AppStatistics
 * record on first run and starts App Center analytics and crash reporting. Other pages reach the
 * home navigation stack through the static Home reference, and SuccessfulLoginAction depends on
 * the constructor having set it.
 */
using System;
using DynamicTemplateMaker.Views;
using Xamarin.Forms;
using DynamicTemplateMaker.Logic.Database.Repositories;
using DynamicTemplateMaker.Logic;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using DynamicTemplateMaker.Logic.Database;
using DynamicTemplateMaker.Logic.Database.Entities;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

namespace DynamicTemplateMaker
{
    public class App : Application
    {
        /// <summary>
        /// Assigned in the constructor just before it becomes MainPage, so it is non-null once the
        /// app object exists.
        /// </summary>
        public static HomePage Home;
        public static LeftNavigation LeftNavigationRef;
        public static StartPage StartPageRef;

        public  App()
        {
            Style contentPageStyle = new Style(typeof(ContentPage));
            contentPageStyle.Setters.Add(new Setter
            {
                Property = ContentPage.BackgroundColorProperty,
                Value = Color.White
            });

            this.Resources = new ResourceDictionary();
            this.Resources.Add("contentPageStyle", contentPageStyle);

            Home = new HomePage();
            MainPage = Home;

            ////load Global Theme
            if (Application.Current.Resources == null)
                Application.Current.Resources = new Xamarin.Forms.Themes.LightThemeResources();
            else
            {
                // When a resource dictionary already exists, theme entries are added into it one
                // by one instead of replacing it, so entries already there are kept.
                foreach (var resource in new Xamarin.Forms.Themes.LightThemeResources())
                    Application.Current.Resources.Add(resource.Key, resource.Value);
            }
        }

        protected override void OnStart()
        {
            var appStatisticsRepository = new AppStatisticsRepository();
            var maxId = appStatisticsRepository.GetMaxId();

            // A maximum id of 0 is taken to mean that no statistics row exists yet, so one is
            // created with the current time and a proposal count of zero; later starts skip this.
            if (maxId == 0)
            {
                var appStat = new AppStatistics { LastUsageDate = DateTime.Now.ToString(), ProposalCount = 0 };
                appStat.Save();
            }

            AppCenter.Start("android=YOUR_APPCENTER_APP_SECRET;", typeof(Analytics), typeof(Crashes));
        }

        protected override void OnSleep()
        {
            // Handle when your app sleeps
        }

        protected override void OnResume()
        {
            // Handle when your app resumes
        }

        public static Action SuccessfulLoginAction
        {
            get
            {
                // Each read of the property builds a new delegate, and invoking it pops the top
                // modal page off Home's navigation.
                return new Action(() =>
                {
                    Home.HomeNavigation.Navigation.PopModalAsync();
                });
            }
        }
    }
}
