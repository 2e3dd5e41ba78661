/*
 * Lists saved drafts, opens the draft editor for a tapped draft, and deletes one draft or all of
 * them. Whether the list or the empty label is shown depends on whether the repository returns any
 * drafts. The editor is handed this page, so it can refer back to it.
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
	public partial class ManageDrafts : ContentPage
	{
        DraftRepository repo;
        public ManageDrafts ()
		{
			InitializeComponent ();
            repo = new DraftRepository();
            Title = "Drafts";
            RefreshList();
		}

        public void RefreshList()
        {
            // Zero drafts hides the list and shows the label; otherwise the result becomes the
            // list's items.
            IEnumerable<Draft> recent = repo.GetItems();
            
            if (recent.Count() > 0)
            {
                listViewDrafts.ItemsSource = recent;
                listViewDrafts.IsVisible = true;
                lblNoDrafts.IsVisible = false;
            }
            else
            {
                lblNoDrafts.IsVisible = true;
                listViewDrafts.IsVisible = false;
            }
        }

        void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e == null)
                return;
            Draft item = (Draft)((ListView)sender).SelectedItem;
            // The selected draft's Id puts AddDraft in edit mode for that draft.
            App.Home.HomeNavigation.PushAsync(new AddDraft(item.Id, this));
            
            ((ListView)sender).SelectedItem = null;
        }

        void ClearAll(object sender, EventArgs e)
        {
            repo.Clear();
            // The list is rebound straight from the repository after clearing, without going
            // through RefreshList.
            listViewDrafts.ItemsSource = repo.GetItems();
        }

        public void OnDelete(object sender, EventArgs e)
        {
            // The context-menu item's CommandParameter is the bound Draft; it deletes itself
            // before the list reloads.
            MenuItem mi = ((MenuItem)sender);
            ((Draft)mi.CommandParameter).Delete();
            RefreshList();
        }
    }
}
