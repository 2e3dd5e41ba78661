/*
 * Shows the stored section types as a list and, when one is tapped, closes the modal this page is
 * shown in and opens the wizard for that type on the home navigation stack. Either the list or the
 * empty-list label is visible, never both. A failure while building the page is caught and
 * reported in an alert instead of being thrown to the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DynamicTemplateMaker.Logic;
using DynamicTemplateMaker.Logic.Database.Repositories;
using DynamicTemplateMaker.Logic.Database.Entities;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DynamicTemplateMaker.Views
{
	public partial class CategoriesList : ContentPage
	{
        CategoryRepository repo;

		public CategoriesList ()
		{
            try
            {
                InitializeComponent();
                repo = new CategoryRepository();
                Title = "Choose Section Type";
                RefreshList();
            }
            catch (Exception e)
            {
                // The alert is posted to the main thread and raised on the application's main
                // page, not on this page; the page object still exists with whatever setup
                // finished before the exception.
                Device.BeginInvokeOnMainThread(() => Application.Current.MainPage.DisplayAlert("Error", "The section types could not be loaded: " + e.Message, "Ok"));
            }
		}

        public void RefreshList()
        {
            IEnumerable<TemplateCategory> recent = repo.GetItems();
            
            // Count() enumerates the repository result; zero items hides the list and shows the
            // label instead.
            if (recent.Count() > 0)
            {
                listViewCategories.ItemsSource = recent;
                listViewCategories.IsVisible = true;
                lblNoCategories.IsVisible = false;
            }
            else
            {
                lblNoCategories.IsVisible = true;
                listViewCategories.IsVisible = false;
            }
        }

        void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e == null)
                return;
            TemplateCategory item = (TemplateCategory)((ListView)sender).SelectedItem;
            // The modal pop is not awaited, so pushing the wizard starts right after it.
            App.Home.HomeNavigation.Navigation.PopModalAsync();
            App.Home.HomeNavigation.PushAsync(new Wizard(WizardMode.Categories, item.Id, null));
            
            ((ListView)sender).SelectedItem = null;
        }
	}
}
