/*
 * Modal list of the user profile fields held by UserProfileManager. The user picks an existing
 * field or adds a new one, enters a value and confirms. OK stores the field through
 * UserProfileManager.UpdateField, closes the modal, and sends the field name wrapped in << >> to
 * the parent AddSection for insertion. RefreshList and row taps load a field into the boxes and
 * lock its name. Deleting from a row's menu removes the field, reloads the manager's fields and
 * rebuilds the list.
 */
using System;
using System.Linq;
using DynamicTemplateMaker.Logic;
using DynamicTemplateMaker.Logic.Database;
using DynamicTemplateMaker.Logic.Database.Entities;

using Xamarin.Forms;

namespace DynamicTemplateMaker.Views
{
    public partial class ProfileFieldList : ContentPage
    {
        AddSection myParent;
        /// <summary>
        /// Becomes true after Add New Field, so OK builds a new field instead of changing
        /// selectedItem.
        /// </summary>
        bool isNewMode;
        UserProfileSection selectedItem;
        public ProfileFieldList(AddSection parent)
        {
            // Exceptions during setup are caught and ignored.
            try
            {
                InitializeComponent();
                Title = "Profile Fields";
                RefreshList();
                myParent = parent;
                isNewMode = false;
            }
            catch(Exception)
            {
                
            }
        }
        public void RefreshList()
        {
            var items = UserProfileManager.Fields;
            if (items.Count() > 0)
            {                
                listViewFields.ItemsSource = items;
                listViewFields.SelectedItem = items.First();
                selectedItem = items.First();
                // The first field is preselected, so the boxes always show a field whenever the
                // list has any.
                txtNewFieldName.Text = selectedItem.FieldName;
                txtNewFieldValue.Text = selectedItem.Value;
                // An existing field's name is locked, so only its value can change.
                txtNewFieldName.IsEnabled = false;
                listViewFields.IsVisible = true;
                lblNoFields.IsVisible = false;
            }
            else
            {
                lblNoFields.IsVisible = true;
                listViewFields.IsVisible = false;
            }
        }
        private void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e == null)
            {
                return;
            }
            selectedItem = (UserProfileSection)((ListView)sender).SelectedItem;
            txtNewFieldName.Text = selectedItem.FieldName;
            txtNewFieldName.IsEnabled = false;
            txtNewFieldValue.Text = selectedItem.Value;
            isNewMode = false;
        }
        private void btnOk_Clicked(object sender, EventArgs e)
        {
            if (isNewMode || selectedItem == null)
            {
                // New mode, or a list with no field to select, builds a fresh field from the
                // trimmed text instead of touching selectedItem.
                UserProfileManager.UpdateField(new UserProfileSection { FieldName = txtNewFieldName.Text.Trim(), Value = txtNewFieldValue.Text.Trim() });
            }
            else
            {
                // An existing field takes the value untrimmed; only new fields are trimmed.
                selectedItem.Value = txtNewFieldValue.Text;
                UserProfileManager.UpdateField(selectedItem);
            }
            App.Home.HomeNavigation.Navigation.PopModalAsync();
            // The name is trimmed and wrapped, so " Phone " is inserted as "<<Phone>>".
            myParent.InsertProfileFieldToContent("<<" + txtNewFieldName.Text.Trim() + ">>");
        }
        private void btnAddNewField_Clicked(object sender, EventArgs e)
        {
            isNewMode = true;
            // A new field needs its name box unlocked and both boxes emptied.
            txtNewFieldName.IsEnabled = true;
            txtNewFieldName.Text = "";
            txtNewFieldValue.Text = "";
        }
        public void OnDelete(object sender, EventArgs e)
        {

            var mi = ((MenuItem)sender);
            // The field to delete comes from the menu item's CommandParameter, not from the
            // current selection.
            var field = (UserProfileSection)mi.CommandParameter;
            field.Delete();
            // The manager's fields are reloaded before RefreshList reads them, so the deleted
            // field disappears.
            UserProfileManager.RefreshFields();
            RefreshList();
        }

    }
}
