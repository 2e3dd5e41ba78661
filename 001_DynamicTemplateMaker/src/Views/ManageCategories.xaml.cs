/*
 * Lists section types behind a floating add button and lets the user add, edit, reorder, delete or
 * clear them, reloading the list from the repository after each change. Adding and editing push an
 * AddCategory page that is handed this page. Both constructors go through init, which loads the
 * list and then adds the button. When this page disappears and was opened by an AddTemplate page,
 * that page is told to refresh, so it sees changed section types.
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
	public partial class ManageCategories : ContentPage
	{
        CategoryRepository repo;
        /// <summary>
        /// Opening page; it stays null with the parameterless constructor, and then nothing is
        /// refreshed on leaving.
        /// </summary>
        ContentPage parent;

        void init()
        {
            InitializeComponent();
            repo = new CategoryRepository();
            Title = "Section Types";
            RefreshList();

            FloatingActionButtonView floatingButton = new FloatingActionButtonView
            {

                ImageName = "ic_add.png",
                ColorNormal = Color.FromHex("ff3498db"),
                ColorPressed = Color.Black,
                ColorRipple = Color.FromHex("ff3498db"),
                Size = FloatingActionButtonSize.Normal,
                Clicked = AddCategory

            };

            // Proportional position (1, 1) with auto size pins the button to the bottom-right
            // corner at its natural size.
            AbsoluteLayout.SetLayoutFlags(floatingButton, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(floatingButton, new Rectangle(1, 1, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            // Added after the XAML content, so the button is drawn on top of the list.
            pageLayout.Children.Add(floatingButton);
        }

        public ManageCategories ()
		{
            init();
            
        }

        public ManageCategories(ContentPage parent)
        {
            init();
            // Set after init, which is fine because the parent is only read when the page
            // disappears.
            this.parent = parent;

        }

        public void RefreshList()
        {
            IEnumerable<TemplateCategory> recent = repo.GetItems();
            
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

        void AddCategory(object sender, EventArgs e)
        {
            // Without an Id, AddCategory is opened for a new section type; the analytics event is
            // logged right after the push starts.
            App.Home.HomeNavigation.PushAsync(new AddCategory(this));
            AppAnalytics.LogActivity(AppAnalytics.AppEvent.NewSectionType);
        }

        void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e == null)
                return;
            TemplateCategory item = (TemplateCategory)((ListView)sender).SelectedItem;
            // With the tapped item's Id, AddCategory edits that existing section type.
            App.Home.HomeNavigation.PushAsync(new AddCategory(item.Id, this));
            
            ((ListView)sender).SelectedItem = null;
        }

        void ClearAll(object sender, EventArgs e)
        {
            // Every section type is removed before its mappings are cleared, then the list reloads
            // and shows the empty label.
            repo.Clear();
            // Their links go too, so a new section type reusing an old Id starts with none.
            new TemplateCategoryMappingRepository().Clear();
            new CategorySectionMappingRepository().Clear();
            RefreshList();
        }

        public void OnMoveUp(object sender, EventArgs e)
        {
            // The context-menu item carries the bound TemplateCategory as its CommandParameter;
            // the entity changes its own position and the whole list is reloaded so the new order
            // shows.
            MenuItem mi = ((MenuItem)sender);
            ((TemplateCategory)mi.CommandParameter).MoveUp();
            RefreshList();
        }

        public void OnMoveDown(object sender, EventArgs e)
        {
            MenuItem mi = ((MenuItem)sender);
            ((TemplateCategory)mi.CommandParameter).MoveDown();
            RefreshList();
        }

        public void OnDelete(object sender, EventArgs e)
        {
            // Deletion goes through the entity itself, then the list reloads; removing the last
            // one swaps in the empty label.
            MenuItem mi = ((MenuItem)sender);
            ((TemplateCategory)mi.CommandParameter).Delete();
            RefreshList();
        }

        private void RefreshParent()
        {
            if (parent != null)
            {
                // Only an AddTemplate parent is refreshed; any other page type is ignored.
                AddTemplate t = parent as AddTemplate;
                if (t != null)
                    t.Refresh();
            }
        }

        /// <summary>
        /// Also runs when a page such as AddCategory is pushed over this one, so the parent can be
        /// refreshed more than once.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            RefreshParent();
        }
    }
}
