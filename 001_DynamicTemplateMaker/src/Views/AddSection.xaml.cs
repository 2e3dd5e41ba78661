using DynamicTemplateMaker.Controls;
using DynamicTemplateMaker.Logic;
using DynamicTemplateMaker.Logic.Database.Entities;
using DynamicTemplateMaker.Logic.Database.Repositories;
using System;
using Xamarin.Forms;

namespace DynamicTemplateMaker.Views
{
    public partial class AddSection : ContentPage
    {
        ManageSections myParent = null;
        string mode;
        TemplateSection section { get; set; }

        public AddSection(ManageSections parent)
        {
            InitializeComponent();
            mode = "add";
            Title = "Add Section";
            // In add mode section is null, so the page relies on the text fields directly until
            // the first save builds the entity.
            BindingContext = section;
            myParent = parent;
        }

        public AddSection(int id, ManageSections parent)
        {
            InitializeComponent();
            var repo = new TemplateSectionRepository();
            section = repo.GetItem(id);
            mode = "edit";
            Title = "Edit Section";
            BindingContext = section;
            myParent = parent;
        }

        void SaveSectionClicked(object sender, EventArgs e)
        {
            if (!Validate()) return;
            // The entity is built from the fields only in add mode; in edit mode the bound section
            // is saved as is.
            if (mode == "add" && section == null)
            {
                section = new TemplateSection { Name = txtTitle.Text, Content = txtContent.Text };
            }
            section.Save();
            RefreshParent();
            GoBack();
        }

        void DeleteSection(object sender, EventArgs e)
        {
            if (section == null) { GoBack(); return; }
            section.Delete();
            RefreshParent();
            GoBack();
        }

        void CancelMe(object sender, EventArgs e)
        {
            GoBack();
        }

        bool Validate()
        {
            if (string.IsNullOrEmpty(txtTitle.Text) || string.IsNullOrEmpty(txtContent.Text))
            {
                DisplayAlert("Invalid Data", "Both Title and Content are required", "Ok");
                return false;
            }
            return true;
        }

        void RefreshParent()
        {
            if (myParent != null) myParent.RefreshList();
        }

        /// <summary>
        /// Without a parent the page is assumed to have been shown modally, so it pops the modal
        /// stack instead of the detail navigation stack.
        /// </summary>
        void GoBack()
        {
            if (myParent != null) App.Home.HomeNavigation.PopAsync();
            else App.Home.HomeNavigation.Navigation.PopModalAsync();
        }

        async void InsertProfileFieldClicked(object sender, EventArgs e)
        {
            // The flag is set on the content field before the modal opens; its effect lies in that
            // control.
            txtContent.RefreshFlag = true;
            await App.Home.HomeNavigation.Navigation.PushModalAsync(new ProfileFieldList(this));
            AppAnalytics.LogActivity(AppAnalytics.AppEvent.InserProfileFields);
        }

        /// <summary>
        /// The field name is appended at the end of the content, not at the cursor.
        /// </summary>
        public void InsertProfileFieldToContent (string fieldName)
        {
            txtContent.Text = $"{txtContent.Text}{fieldName}";
        }
    }
}
