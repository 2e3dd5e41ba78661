/*
 * Lists templates behind a floating add button, opens AddTemplate to create a template or edit a
 * tapped one, and deletes templates from a context menu. The list or the empty-list label is shown
 * depending on whether the repository returns any templates. A deletion also reloads the start
 * page's list through App.StartPageRef. There is no clear-all action and no opening page to
 * refresh.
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
	public partial class ManageTemplates : ContentPage
	{
        TemplateRepository repo;
		public ManageTemplates ()
		{
			InitializeComponent ();
            repo = new TemplateRepository();
            Title = "Templates";
            RefreshList();

            FloatingActionButtonView floatingButton = new FloatingActionButtonView
            {

                ImageName = "ic_add.png",
                ColorNormal = Color.FromHex("ff3498db"),
                ColorPressed = Color.Black,
                ColorRipple = Color.FromHex("ff3498db"),
                Size = FloatingActionButtonSize.Normal,
                Clicked = AddTemplate

            };

            // Proportional position (1, 1) with auto size pins the button to the bottom-right
            // corner.
            AbsoluteLayout.SetLayoutFlags(floatingButton, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(floatingButton, new Rectangle(1, 1, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            pageLayout.Children.Add(floatingButton);
        }

        public void RefreshList()
        {
            IEnumerable<Template> recent = repo.GetItems();
            
            // Zero templates hides the list and shows the label; otherwise the result is bound as
            // the list's items.
            if (recent.Count() > 0)
            {
                listViewTemplates.ItemsSource = recent;
                listViewTemplates.IsVisible = true;
                lblNoTemplates.IsVisible = false;
            }
            else
            {
                lblNoTemplates.IsVisible = true;
                listViewTemplates.IsVisible = false;
            }
        }

        void AddTemplate(object sender, EventArgs e)
        {
            // Without an Id, AddTemplate opens for a new template; the analytics event is logged
            // once the push starts.
            App.Home.HomeNavigation.PushAsync(new AddTemplate(this));
            AppAnalytics.LogActivity(AppAnalytics.AppEvent.NewTemplate);
        }

        void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e == null)
                return;
            Template item = (Template)((ListView)sender).SelectedItem;
            // The tapped template's Id opens AddTemplate on that template; passing this page lets
            // the editor reach back to it.
            App.Home.HomeNavigation.PushAsync(new AddTemplate(item.Id, this));
            
            ((ListView)sender).SelectedItem = null;
        }

        public void OnDelete(object sender, EventArgs e)
        {
            MenuItem mi = ((MenuItem)sender);
            ((Template)mi.CommandParameter).Delete();
            RefreshList();
            // The start page keeps its own template list, so it is reloaded too and the deleted
            // template disappears there as well.
            App.StartPageRef.RefreshList();
        }

    }
}
