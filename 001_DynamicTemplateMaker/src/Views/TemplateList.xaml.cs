/*
 * Lists the stored templates so the user can pick one, then starts the wizard on the chosen
 * template. Loading runs in the constructor, and any exception there is shown as an alert through
 * the app's main page on the UI thread instead of being thrown on. RefreshList switches between
 * the list and a no-templates label.
 */
using DynamicTemplateMaker.Logic;
using DynamicTemplateMaker.Logic.Database.Entities;
using DynamicTemplateMaker.Logic.Database.Repositories;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Linq;

namespace DynamicTemplateMaker.Views
{
    public partial class TemplateList : ContentPage
    {
        TemplateRepository repo = null;

        public TemplateList()
        {
            // A failure during setup is shown in an alert.
            try
            {
                InitializeComponent();
                repo = new TemplateRepository();
                Title = "Choose Template";
                RefreshList();
            }
            catch (Exception e)
            {
                Device.BeginInvokeOnMainThread(() => Application.Current.MainPage.DisplayAlert("Error", "The templates could not be loaded: " + e.Message, "Ok"));
            }
        }

        public void RefreshList()
        {
            var templates = repo.GetItems();
            // Count() enumerates the results. When there are none, the list is hidden and the
            // label is shown.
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

        void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e == null) return; // has been set to null, do not 'process' tapped event
            // Reads the list's SelectedItem, not e.Item.
            var template = (Template)((ListView)sender).SelectedItem;
            // Closes this modal list before pushing the wizard onto the home stack in Template
            // mode with the template's Id.
            App.Home.HomeNavigation.Navigation.PopModalAsync();
            App.Home.HomeNavigation.PushAsync(new Wizard(WizardMode.Template, template.Id, null));
            ((ListView)sender).SelectedItem = null; // de-select the row
        }
    }
}
