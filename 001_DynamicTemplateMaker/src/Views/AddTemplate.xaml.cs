/*
 * Lets the user create or edit a Template and link it to categories. The categories load from
 * CategoryRepository into a MultiSelectView. Each toggle saves the template and then saves or
 * deletes one TemplateCategoryMapping, so links are written at once and not held until
 * SaveTemplate. SaveTemplate needs a title and at least one stored link; it then saves, refreshes
 * the parent list and the start page list, and pops. The pencil icon pushes ManageCategories with
 * this page. Refresh rebuilds the category view and marks the stored links again.
 */
using DynamicTemplateMaker.Logic.Database.Entities;
using DynamicTemplateMaker.Logic.Database.Repositories;
using System;
using System.Linq;
using Xamarin.Forms;

namespace DynamicTemplateMaker.Views
{
    public partial class AddTemplate : ContentPage
    {
        ContentPage myParent;
        string mode;
        Template template { get; set; }

        /// <summary>
        /// A new instance is made on every PopulateCategories call, and SaveSelection is attached
        /// to each one.
        /// </summary>
        MultiSelectView<TemplateCategory> multiSelectView;

        /// <summary>
        /// Both constructors call this. In add mode it binds a null template. It then builds the
        /// category view and wires the pencil tap.
        /// </summary>
        void Init()
        {
            BindingContext = template;
            PopulateCategories();
            pencilIcon.GestureRecognizers.Add(
                new TapGestureRecognizer
                {
                    Command = new Command(o => App.Home.HomeNavigation.PushAsync(new ManageCategories(this))),
                    NumberOfTapsRequired = 1
                });
        }
        public AddTemplate(ContentPage parent)
        {
            InitializeComponent();
            mode = "add";
            Title = "Add Template";
            myParent = parent;
            Init();
        }
        /// <summary>
        /// PopulateSelectedCategories has to run after Init, because Init creates multiSelectView.
        /// </summary>
        public AddTemplate(int id, ManageTemplates parent)
        {
            InitializeComponent();
            TemplateRepository repo = new TemplateRepository();
            template = repo.GetItem(id);
            mode = "edit";
            Title = "Edit Template";
            myParent = parent;
            Init();
            PopulateSelectedCategories();
        }
        private void PopulateCategories()
        {
            CategoryRepository catRepo = new CategoryRepository();
            var cats = catRepo.GetItems();
            multiSelectView = new MultiSelectView<TemplateCategory>(cats.ToList(), null);
            multiSelectView.VerticalOptions = LayoutOptions.FillAndExpand;
            multiSelectView.SectionSelected += SaveSelection;
            // The layout is cleared first, so Refresh leaves a single category view and not a
            // stack of them.
            stackLayoutCategories.Children.Clear();
            stackLayoutCategories.Children.Add(multiSelectView);
        }
        void PopulateSelectedCategories()
        {
            if (template != null)
            {
                TemplateCategoryMappingRepository repo = new TemplateCategoryMappingRepository();
                foreach (var c in repo.GetTemplateCategories(template.Id))
                {
                    // Single needs exactly one listed category with the mapped id, or it throws.
                    multiSelectView.WrappedItems.Single(x=>x.Item.Id == c.CategoryId).IsSelected = true;
                }
            }
        }
        /// <summary>
        /// The sender is the wrapped category that was toggled, not the view.
        /// </summary>
        void SaveSelection(object sender, EventArgs e)
        {
            if(!Validate())
            {
                return;
            }
            // The mapping needs template.Id, so in add mode the first toggle creates and stores
            // the template.
            Save();
            TemplateCategoryMapping mapping = new TemplateCategoryMapping
            {
                TemplateId = template.Id,
                CategoryId = ((MultiSelectView<TemplateCategory>.WrappedSelection<TemplateCategory>)sender).Item.Id
            };
            // The toggled state decides it: a selected item stores the link, and a cleared item
            // deletes it.
            if (((MultiSelectView<TemplateCategory>.WrappedSelection<TemplateCategory>)sender).IsSelected)
            {
                mapping.Save();
            }
            else
            {
                mapping.Delete();
            }
        }
        void SaveTemplate(object sender, EventArgs e)
        {
            // Validate runs first, so a missing title shows only its alert and not the category
            // alert.
            if (!Validate() || !ValidateAtLeastOneCategoryAdded())
            {
                return;
            }

            Save();

            RefreshParent();
            App.Home.HomeNavigation.PopAsync();
        }
        void Save()
        {
            // Only the name is taken from the form; later saves reuse the same template.
            if (mode == "add" && template == null)
            {
                template = new Template
                                {
                                    Name = txtTitle.Text,
                                };
                BindingContext = template;

            }
            template.Save();
        }

        void DeleteTemplate(object sender, EventArgs e)
        {
            template.Delete();
            TemplateCategoryMappingRepository repo = new TemplateCategoryMappingRepository();
            // Links are removed by the Id the template still holds after its own delete.
            repo.DeleteTemplateCategories(template.Id);
            RefreshParent();
            App.Home.HomeNavigation.PopAsync();
        }
        void CancelMe(object sender, EventArgs e)
        {
            App.Home.HomeNavigation.PopAsync();
        }
        private bool Validate()
        {
            if (string.IsNullOrEmpty(txtTitle.Text))
            {
                DisplayAlert("Invalid Data", "Template Title is required", "Ok");
                return false;
            }
            return true;
        }
        private bool ValidateAtLeastOneCategoryAdded()
        {
            bool anyCategoryAdded = true;
            // A null template or an Id of 0 means nothing is stored yet. In add mode this is the
            // case until a category is toggled, so the alert appears.
            if (template == null || template.Id == 0)
            {
                anyCategoryAdded = false;
            }
            else
            {
                TemplateCategoryMappingRepository repo = new TemplateCategoryMappingRepository();
                if (repo.GetTemplateCategories(template.Id).Count() == 0)
                {
                    anyCategoryAdded = false;
                }
            }
            if (!anyCategoryAdded)
            {
                DisplayAlert("Missing Data", "Please select one or more category", "Ok");
                return false;
            }
            return true;
        }
        private void RefreshParent()
        {
            if (myParent != null)
            {
                // The ManageTemplates list reloads only when that is the parent. The start page
                // list reloads whenever there is a parent.
                var mt = myParent as ManageTemplates;
                if (mt != null)
                {
                    mt.RefreshList();

                }
                App.StartPageRef.RefreshList();
            }
        }
        /// <summary>
        /// Categories are rebuilt from the repository, so new or removed categories appear, and the
        /// template's stored links are marked again.
        /// </summary>
        public void Refresh()
        {
            PopulateCategories();
            PopulateSelectedCategories();
        }
    }
}
