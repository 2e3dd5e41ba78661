/*
 * Lists template sections behind a floating add button and lets the user add, edit, reorder,
 * delete or clear them, pushing an AddSection page that is handed this page. Both constructors go
 * through Init, which loads the list before adding the button. Each change reloads the list from
 * the repository. When this page disappears and was opened by an AddCategory page, that page is
 * refreshed so it sees changed sections.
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
	public partial class ManageSections : ContentPage
	{
        TemplateSectionRepository repo;
        /// <summary>
        /// Opening page; it stays null with the parameterless constructor, and then nothing is
        /// refreshed on leaving.
        /// </summary>
        ContentPage parent;

        public ManageSections ()
		{
            Init();
        }

        void Init()
        {
            InitializeComponent();
            
            Title = "Sections";
            repo = new TemplateSectionRepository();
            RefreshList();
            FloatingActionButtonView floatingButton = new FloatingActionButtonView
            {

                ImageName = "ic_add.png",
                ColorNormal = Color.FromHex("ff3498db"),
                ColorPressed = Color.Black,
                ColorRipple = Color.FromHex("ff3498db"),
                Size = FloatingActionButtonSize.Normal,
                Clicked = AddSection

            };

            // Proportional position (1, 1) with auto size places the button in the bottom-right
            // corner at its natural size.
            AbsoluteLayout.SetLayoutFlags(floatingButton, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(floatingButton, new Rectangle(1, 1, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            pageLayout.Children.Add(floatingButton);
        }

        public ManageSections(ContentPage parent)
        {
            Init();
            this.parent = parent;
            
        }

        public void RefreshList()
        {
            // The repository is queried twice; when the second result is empty, the list keeps the
            // first, empty result while hidden.
            listViewSections.ItemsSource = repo.GetItems();
            IEnumerable<TemplateSection> recent = repo.GetItems();
            
            if (recent.Count() > 0)
            {
                listViewSections.ItemsSource = recent;
                listViewSections.IsVisible = true;
                lblNoSections.IsVisible = false;
            }
            else
            {
                lblNoSections.IsVisible = true;
                listViewSections.IsVisible = false;
            }
        }

        void AddSection(object sender, EventArgs e)
        {
            App.Home.HomeNavigation.PushAsync(new AddSection(this));
            AppAnalytics.LogActivity(AppAnalytics.AppEvent.NewSection);
        }

        void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e == null)
                return;
            TemplateSection item = (TemplateSection)((ListView)sender).SelectedItem;
            // With the tapped section's Id, AddSection edits that section instead of creating one.
            App.Home.HomeNavigation.PushAsync(new AddSection(item.Id, this));
            
            ((ListView)sender).SelectedItem = null;
        }

        void ClearAll(object sender, EventArgs e)
        {
            // A fresh repository is used here instead of the page's field; sections and the
            // category–section mappings are both emptied, then the list is rebound directly.
            TemplateSectionRepository r = new TemplateSectionRepository();
            r.Clear();
            new CategorySectionMappingRepository().Clear();
            listViewSections.ItemsSource = r.GetItems();
        }

        public void OnMoveUp(object sender, EventArgs e)
        {
            // The context-menu item's CommandParameter is the bound TemplateSection, which changes
            // its own position; the reload shows the new order.
            MenuItem mi = ((MenuItem)sender);
            ((TemplateSection)mi.CommandParameter).MoveUp();
            RefreshList();
        }

        public void OnMoveDown(object sender, EventArgs e)
        {
            MenuItem mi = ((MenuItem)sender);
            ((TemplateSection)mi.CommandParameter).MoveDown();
            RefreshList();
        }

        public void OnDelete(object sender, EventArgs e)
        {
            // The section deletes itself, and the reload swaps in the empty label if none remain.
            MenuItem mi = ((MenuItem)sender);
            ((TemplateSection)mi.CommandParameter).Delete();
            RefreshList();
        }

        private void RefreshParent()
        {
            if (parent != null)
            {
                // Only an AddCategory parent is refreshed; any other page type is ignored.
                AddCategory t = parent as AddCategory;
                if (t != null)
                    t.Refresh();
            }
        }

        /// <summary>
        /// Also runs when AddSection is pushed over this page, so the parent may be refreshed more
        /// than once.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            RefreshParent();
        }
        
    }
}
