/*
 * Carousel page for editing the user profile fields held in UserProfileManager.Fields. Building
 * the page adds a titled entry for each field and records each Entry in fieldEntries under its
 * field name. Save copies every entry's text back into the matching field, saves that field, and
 * pops the page. The Next and Previous toolbar items are added and removed according to the
 * current carousel index and according to whether this wizard is the page on top of
 * HomeNavigation. Both are tracked through the Pushed and Popped events that Initialize subscribes
 * to.
 */
using DynamicTemplateMaker.Logic;
using DynamicTemplateMaker.Logic.Database.Entities;
using DynamicTemplateMaker.Logic.Database.Repositories;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DynamicTemplateMaker.Views
{
    public partial class UserProfileWizard : CarouselPage
    {
        /// <summary>
        /// Holds the same pages as Children, in the same order; the index arithmetic in the toolbar
        /// logic relies on that.
        /// </summary>
        List<ContentPage> contentPages;
        ToolbarItem nextLink;
        ToolbarItem previousLink;

        /// <summary>
        /// Keyed by FieldName, so a duplicate field name makes Add throw while the page is being
        /// built.
        /// </summary>
        Dictionary<string, Entry> fieldEntries;

        StartPage parent;

        public UserProfileWizard(StartPage parent)
        {
            try { 
            this.Initialize();
            this.parent = parent;
            }
            catch (Exception e)
            {
                // Parent is assigned only if Initialize completes; the error is shown in an alert.
                Device.BeginInvokeOnMainThread(() => Application.Current.MainPage.DisplayAlert("Error", "The user profile could not be opened: " + e.Message, "Ok"));
            }
        }

        private void Initialize()
        {
            InitializeComponent();
            this.Title = "User Profile";

            contentPages = new List<ContentPage>();
            fieldEntries = new Dictionary<string, Entry>();

            // CreatePages calls CreatePage once, so the carousel holds a single page with every
            // field on it.
            CreatePages();
            nextLink = new ToolbarItem("Next", null, GoToNextPage, ToolbarItemOrder.Primary);
            previousLink = new ToolbarItem("Previous", null, GoToPreviousPage, ToolbarItemOrder.Primary);
            
            // These events belong to the shared navigation page; DetailNavigation_LayoutChanged
            // removes the subscription again.
            App.Home.HomeNavigation.Pushed += DetailNavigation_LayoutChanged;
            App.Home.HomeNavigation.Popped += DetailNavigation_LayoutChanged;
            this.CurrentPageChanged += Wizard_CurrentPageChanged;
        }

        private void BtnSave_Clicked(object sender, EventArgs e)
        {
            foreach (KeyValuePair<string, Entry> item in fieldEntries)
            {
                // Single throws if no field, or more than one field, has this name.
                var userProfileSection = UserProfileManager.Fields.Single(x => x.FieldName == item.Key);
                userProfileSection.Value = item.Value.Text;
                userProfileSection.Save();
            }

            App.Home.HomeNavigation.PopAsync();
        }

        private void Wizard_CurrentPageChanged(object sender, EventArgs e)
        {
            // Moving to index 0 removes Previous.
            int index = Children.IndexOf(CurrentPage);

            if (index == 0)
                this.ToolbarItems.Remove(previousLink);

            if (index == 1 && !ToolbarItems.Contains(previousLink))
            {
                // When only Next is present, Previous is inserted in front of it so the toolbar
                // order stays Previous, Next.
                if (ToolbarItems.Count() == 1)
                    this.ToolbarItems.Insert(0, previousLink);
                else
                    this.ToolbarItems.Add(previousLink);
            }

            // Example with three pages: moving back from index 2 to index 1 equals Count - 2, so
            // Next is added back when the toolbar holds at most one item.
            if (index ==  contentPages.Count() - 2 && ToolbarItems.Count() <= 1)
                this.ToolbarItems.Add(nextLink);

            if (index == contentPages.Count() - 1)
                this.ToolbarItems.Remove(nextLink);
        }

        private void DetailNavigation_LayoutChanged(object sender, EventArgs e)
        {
            // Once this wizard has left the navigation stack it is never shown again, so it stops
            // listening.
            if (!App.Home.HomeNavigation.Navigation.NavigationStack.Contains(this))
            {
                App.Home.HomeNavigation.Pushed -= DetailNavigation_LayoutChanged;
                App.Home.HomeNavigation.Popped -= DetailNavigation_LayoutChanged;
            }
            // Any UserProfileWizard on top of the stack counts here, not only this instance.
            if (App.Home.HomeNavigation.CurrentPage is UserProfileWizard)
            {
                // Next is added only when the toolbar is empty, so returning to the wizard does
                // not duplicate items, and only when there is a next page.
                if (ToolbarItems.Count() == 0 && contentPages.Count() > 1)
                        this.ToolbarItems.Add(nextLink);
            }
            else
            {
                this.ToolbarItems.Remove(previousLink);
                this.ToolbarItems.Remove(nextLink);
            }
        }

        private void GoToPreviousPage()
        {
            int index = Children.IndexOf(CurrentPage);
            // Previous is only present when the index is 1 or more, so this does not go below 0
            // through the toolbar.
            CurrentPage = Children[index - 1];
        }

        private void GoToNextPage()
        {
            int index = Children.IndexOf(CurrentPage);
            // Next is removed on the last page, so index + 1 stays within Children when this is
            // reached through the toolbar.
            CurrentPage = Children[index + 1];
        }

        private void CreatePages()
        {
            CreatePage(UserProfileManager.Fields, "User Profile");
            foreach (var page in contentPages)
                Children.Add(page);
        }

        private void CreatePage(IEnumerable<UserProfileSection> sections, string title)
        {
            var scrollview = new ScrollView();

            var stackLayout = new StackLayout();
            stackLayout.Children.Add(new Label
            {
                Text = title,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.Center
            });
            CreateControls(sections, stackLayout);
            
            // Each page this method builds gets its own Save button, as a view has only one parent.
            var btnSave = new Button
            {
                Text = "Save",
                HorizontalOptions = LayoutOptions.Center
            };

            btnSave.Clicked += BtnSave_Clicked;
            stackLayout.Children.Add(btnSave);
            stackLayout.Margin = new Thickness(10);

            scrollview.Content = stackLayout;

            contentPages.Add(new ContentPage
            {
                Content = scrollview
            });
        }

        private void CreateControls(IEnumerable<UserProfileSection> sections, Xamarin.Forms.StackLayout stackLayout)
        {
            foreach (var section in sections)
                CreateInputControl(section, stackLayout);
        }

        private void CreateInputControl(UserProfileSection section, StackLayout stackLayout)
        {
            CreateHeading(section.FieldName, stackLayout);
            // Each entry starts with the field's current value.
            var entry = new Entry { Text = section.Value };
            fieldEntries.Add(section.FieldName, entry);
            stackLayout.Children.Add(entry);
      }

        private void CreateHeading(string fieldName, StackLayout stackLayout)
        {
             
      // The fixed-height BoxView adds space above each field, and the one-pixel black BoxView
      // below the label acts as a rule line.
      stackLayout.Children.Add(new BoxView { HeightRequest = 10, WidthRequest = 20 });

      stackLayout.Children.Add(new Label
            {
                Text =  fieldName,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.Center
    
            });

            stackLayout.Children.Add(new BoxView { HeightRequest = 1, WidthRequest = 20, BackgroundColor = Color.Black  });

        }
    }
}
