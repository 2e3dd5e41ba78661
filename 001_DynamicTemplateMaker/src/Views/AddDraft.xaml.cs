/*
 * Lets the user create a draft or open an existing one. The screen has text boxes and matching
 * read-only labels in the same places, and EditOutput switches between them. In add mode the draft
 * stays null until SaveDraft first runs; the edit constructor loads the draft from DraftRepository
 * by id. Action-sheet choices call the button handlers directly with a null sender and null args.
 * Copy, email, Word export and PDF export all read txtContent.Text. After a save or delete,
 * RefreshParent asks the page that opened this one to reload its list.
 */
using System;
using DynamicTemplateMaker.Common;
using DynamicTemplateMaker.Interfaces;
using DynamicTemplateMaker.Logic.Database.Entities;
using DynamicTemplateMaker.Logic.Database.Repositories;
using Xamarin.Forms;

namespace DynamicTemplateMaker.Views
{
    public partial class AddDraft : ContentPage
    {
        /// <summary>
        /// The page that opened this one; RefreshParent casts it to learn which list to reload.
        /// </summary>
        ContentPage myParent;
        /// <summary>
        /// Either "add" or "edit"; SaveDraft only builds a new Draft when this is "add".
        /// </summary>
        string mode;
        /// <summary>
        /// Holds null in add mode until the first successful save.
        /// </summary>
        Draft draft { get; set; }
        public AddDraft(ContentPage parent)
        {
            InitializeComponent();
            mode = "add";
            Title = "Add Draft";
            myParent = parent;
            // The draft is still null here, so the page starts with an empty binding context.
            BindingContext = draft;
        }
        public AddDraft(int id, ContentPage parent)
        {
            InitializeComponent();
            DraftRepository repo = new DraftRepository();
            // Edit mode binds the stored draft, so its fields fill the controls.
            draft = repo.GetItem(id);
            mode = "edit";
            Title = "Draft";
            myParent = parent;
            BindingContext = draft;
        }
        private void SaveDraft()
        {
            // Validate shows its own alert, so a failed check just returns without saving or
            // refreshing.
            if(!Validate())
            {
                return;
            }
            // Add mode builds a new Draft from the text boxes on the first save and binds it, so
            // later saves update that draft; edit mode saves the loaded instance.
            if(mode == "add" && draft == null)
            {
                draft = new Draft
                {
                    Name = txtTitle.Text,
                    Content = txtContent.Text
                };
                BindingContext = draft;
            }
            draft.Save();
            // The parent reloads after every save, so a new or renamed draft appears there.
            RefreshParent();
        }
        void CopyDraft(object sender, EventArgs e)
        {
            CopyToClipboard();
            // Copying goes straight back to the previous page.
            App.Home.HomeNavigation.PopAsync();
        }
        private void CopyToClipboard()
        {
            IClipboardService clipboardService = DependencyService.Get<IClipboardService>();
            // DependencyService.Get returns null when no platform registered the service, and then
            // nothing is copied.
            if (clipboardService != null)
            {
                clipboardService.CopyToClipboard(txtContent.Text);
            }
        }
        private void EditOutput(object sender, EventArgs e)
        {
            // The visibility of txtContent shows which view is active. Leaving the boxes copies
            // their text into the labels and saves. Returning to the boxes copies the labels back
            // into them without saving.
            if (txtContent.IsVisible)
            {
                txtContent.IsVisible = false;
                txtTitle.IsVisible = false;
                lblContent.IsVisible = true;
                lblTitle.IsVisible = true;
                lblContent.Text = txtContent.Text;
                lblTitle.Text = txtTitle.Text;
                SaveDraft();
            }
            else
            {
                txtContent.IsVisible = true;
                txtTitle.IsVisible = true;
                lblContent.IsVisible = false;
                lblTitle.IsVisible = false;
                txtContent.Text = lblContent.Text;
                txtTitle.Text = lblTitle.Text;

            }
        }
        void SendEmail(object sender, EventArgs e)
        {
            var email = DependencyService.Get<IEmailFunction>();
            // The content goes to the clipboard first, so it can be pasted into the message that
            // opens.
            CopyToClipboard();
            email.SendEmail("", "", "", "");

        }
        void DeleteDraft(object sender, EventArgs e)
        {
            draft.Delete();

            // The parent is refreshed before the pop, so the deleted draft is gone from its list.
            RefreshParent();
            App.Home.HomeNavigation.PopAsync();
        }
        void CancelMe(object sender, EventArgs e)
        {
            App.Home.HomeNavigation.PopAsync();
        }
        private bool Validate()
        {
            // Only the title is required; an empty content box passes.
            if (string.IsNullOrEmpty(txtTitle.Text))
            {
                DisplayAlert("Invalid Data", "Draft Title is required", "Ok");
                return false;
            }
            return true;
        }
        private void RefreshParent()
        {
            if (myParent != null)
            {
                // ManageDrafts is tried first, and any other parent is treated as StartPage.
                var md = myParent as ManageDrafts;
                if (md != null)
                {
                    md.RefreshList();
                    return;
                }
                else
                {
                    (myParent as StartPage).RefreshList();

                }
            }
        }
        async void ShowActionSheet(object sender, EventArgs e)
        {
            // The result is the chosen button's text or "Cancel"; any text the switch does not
            // list does nothing.
            var result = await DisplayActionSheet("Advanced options", "Cancel", null,
                "Edit/Readonly", "Copy/Email", "Export as Word", "Export as Pdf");
            switch(result)
            {
                case "Copy/Email":
                    SendEmail(null, null);
                    break;
                case "Edit/Readonly":
                    EditOutput(null, null);
                    break;
                case "Export as Word":
                    WordButton_Clicked(null, null);
                    break;
                case "Export as Pdf":
                    PDFButton_Clicked(null, null);
                    break;
            }
        }
        private void WordButton_Clicked(object sender, EventArgs e)
        {
            ProposalFunctions.ExportAsWord(txtContent.Text);
        }
        private void PDFButton_Clicked(object sender, EventArgs e)
        {
            ProposalFunctions.ExportAsPdf(txtContent.Text);
        }
    }
}
