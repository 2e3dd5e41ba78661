/*
 * Edits a template category and the template sections that belong to it, writing each section
 * toggle to the database as it happens. Both constructors build a multi-select list of all stored
 * sections, and the edit constructor also loads the category and ticks the sections already mapped
 * to it. In add mode, toggling a section first saves the category from the title box, so the
 * mapping has a category Id to point at. Saving needs a title and at least one stored mapping,
 * then refreshes the parent list and pops the page.
 */
using DynamicTemplateMaker.Logic.Database.Entities;
using DynamicTemplateMaker.Logic.Database.Repositories;
using System;
using System.Linq;
using Xamarin.Forms;

namespace DynamicTemplateMaker.Views
{
    public partial class AddCategory : ContentPage
    {
        /// <summary>
        /// Parent list page, refreshed after a save or delete. When it is null, no refresh happens.
        /// </summary>
        ManageCategories myParent = null;
        /// <summary>
        /// Either "add" or "edit". Save creates a new category only in add mode.
        /// </summary>
        string mode;
        /// <summary>
        /// Rebuilt on every PopulateSections call. Only the current instance has the live
        /// SaveSelection handler.
        /// </summary>
        MultiSelectView<TemplateSection> multiSelectView = null;
        /// <summary>
        /// Null in add mode until the first Save. In edit mode it is loaded by Id in the
        /// constructor.
        /// </summary>
        TemplateCategory category { get; set; }


        /// <summary>
        /// Makes a single tap on the pencil icon open ManageSections, passing this page so that
        /// page has a reference back to this editor.
        /// </summary>
        void init ()
        {
            pencilIcon.GestureRecognizers.Add(
                new TapGestureRecognizer
                {
                    Command = new Command((Object o) => 
                    {
                        App.Home.HomeNavigation.PushAsync(new ManageSections (this));
                    }),
                    NumberOfTapsRequired = 1
                }
            );
        }

        public AddCategory(ManageCategories parent)
        {
            InitializeComponent();
            mode = "add";
            Title = "Add Section Type";
            myParent = parent;
            // category is still null here, so the binding context stays empty until Save sets it.
            BindingContext = category;
            PopulateSections();
            init();
        }

        public AddCategory(int id, ManageCategories parent)
        {
            InitializeComponent();
            var repo = new CategoryRepository();
            category = repo.GetItem(id);
            mode = "edit";
            Title = "Edit Section Type";
            myParent = parent;
            BindingContext = category;
            PopulateSections();
            // Must run after PopulateSections, because it ticks items in the view that call
            // creates.
            PopulateSelectedSections();
            init();
        }

        void PopulateSections()
        {
            var repo = new TemplateSectionRepository();
            var sections = repo.GetItems();
            multiSelectView = new MultiSelectView<TemplateSection>(sections.ToList(), null)
            {
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            // Section toggles are saved at once through SaveSelection, not when the Save button is
            // pressed.
            multiSelectView.SectionSelected += SaveSelection;
            // Clearing first keeps a single list on screen when Refresh rebuilds it.
            stackLayoutSections.Children.Clear();
            stackLayoutSections.Children.Add(multiSelectView);
        }

        void PopulateSelectedSections()
        {
            if (category != null)
            {
                var repo = new CategorySectionMappingRepository();
                var categorySectionMappings = repo.GetCategorySections(category.Id);
                foreach (var s in categorySectionMappings)
                {
                    // Single throws unless exactly one wrapped section has the mapped SectionId,
                    // for example when a mapping refers to a section that is no longer stored.
                    var wrappedSection = multiSelectView.WrappedItems.Single(x => x.Item.Id == s.SectionId);
                    wrappedSection.IsSelected = true;
                }
            }
        }

        /// <summary>
        /// The sender is the wrapped section item that changed, not the list view, so its Item and
        /// IsSelected describe the toggle.
        /// </summary>
        void SaveSelection(object sender, EventArgs e)
        {
            if (!Validate()) return;
            // In add mode, the first toggle creates and saves the category from the title text, so
            // its Id can be used in the mapping below.
            if (category == null)
            {
                Save();
            }
            var mapping = new CategorySectionMapping
            {
                CategoryId = category.Id,
                SectionId = ((MultiSelectView<TemplateSection>.WrappedSelection<TemplateSection>)sender).Item.Id
            };
            // A selected item writes the mapping and a deselected one deletes it.
            if (((MultiSelectView<TemplateSection>.WrappedSelection<TemplateSection>)sender).IsSelected) mapping.Save();
            else mapping.Delete();
        }

        /// <summary>
        /// The mapping check reads the database, so the category must already exist from an earlier
        /// toggle for it to pass.
        /// </summary>
        void SaveCategory(object sender, EventArgs e)
        {
            if (!Validate()) return;
            if (!ValidateAtLeastOneSectionAdded()) return;
            Save();
            RefreshParent();
            App.Home.HomeNavigation.PopAsync();
        }


        /// <summary>
        /// In edit mode, or after a toggle has already created the category, this only saves the
        /// existing entity again.
        /// </summary>
        void Save()
        {
            if (mode == "add" && category == null)
            {
                category = new TemplateCategory { Name = txtTitle.Text };
                // Binds the page to the newly created entity.
                BindingContext = category;
            }
            category.Save();
        }

        /// <summary>
        /// Deletes the category first, then its section mappings by the same Id, then refreshes the
        /// parent and leaves.
        /// </summary>
        void DeleteCategory(object sender, EventArgs e)
        {
            category.Delete();
            var repo = new CategorySectionMappingRepository();
            repo.DeleteCategorySections(category.Id);
            RefreshParent();
            App.Home.HomeNavigation.PopAsync();
        }

        void CancelMe(object sender, EventArgs e)
        {
            App.Home.HomeNavigation.PopAsync();
        }

        bool Validate()
        {
            // The alert is not awaited, so false is returned while the alert is still showing.
            if (string.IsNullOrEmpty(txtTitle.Text))
            {
                DisplayAlert("Invalid Data", "Section Type Title is required", "Ok");
                return false;
            }
            return true;
        }

        bool ValidateAtLeastOneSectionAdded()
        {
            var valid = true;
            // An Id of 0 is treated as a category that was never saved, and such a category can
            // have no mappings.
            if (category == null || category.Id == 0)
                valid = false;
            else
            {
                var repo = new CategorySectionMappingRepository();
                var categorySectionMappings = repo.GetCategorySections(category.Id);
                if (categorySectionMappings.Count() == 0) valid = false;
            }

            if (!valid)
            {
                DisplayAlert("Missing Data", "Please select one or more sections", "Ok");
                return false;
            }
            return true;
        }

        void RefreshParent()
        {
            if (myParent != null) myParent.RefreshList();
        }

        /// <summary>
        /// Rebuilds the section list from the database and ticks the saved mappings again, so
        /// changes made to sections elsewhere show up.
        /// </summary>
        public void Refresh ()
        {
            PopulateSections();
            PopulateSelectedSections();
        }
    }
}
