/*
 * Shows stored log items newest first, ordered by descending Id. Tapping a row shows its content
 * in an alert. Clear empties the repository and reloads. RefreshList switches between the list
 * with its Clear button and a "no logs" label.
 */
using System;
using DynamicTemplateMaker.Logic.Database.Repositories;
using System.Linq;
using Xamarin.Forms;
using System.Threading.Tasks;

namespace DynamicTemplateMaker.Views
{
    public partial class LogView : ContentPage
    {
        LogItemRepository repo;
        public LogView()
        {
            InitializeComponent();
            repo = new LogItemRepository();
            Title = "Log View";
            RefreshList();
        }
        public void RefreshList()
        {
            // The ordered query is deferred, so both Count() and the ListView enumerate it.
            var logs = repo.GetItems().OrderByDescending(x=>x.Id);
            if(logs.Count() > 0)
            {
                listViewLogs.ItemsSource = logs;
                listViewLogs.IsVisible = true;
                btnClear.IsVisible = true;
                lblNoLogs.IsVisible = false;
            }
            else
            {
                lblNoLogs.IsVisible = true;
                btnClear.IsVisible = false;
                listViewLogs.IsVisible = false;
            }
        }
        private async void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            if(e == null)
            {
                return;
            }
            Logic.Database.Entities.LogItem item = (Logic.Database.Entities.LogItem)((ListView)sender).SelectedItem;
            ((ListView)sender).SelectedItem = null;
            await DisplayAlert("Error",
                                item.Content,
                                "OK","Cancel").ConfigureAwait(false);
        }

        private void btnClear_Clicked(object sender, EventArgs e)
        {
            repo.Clear();
            // The reload after clearing hides the list and Clear button and shows the "no logs"
            // label.
            RefreshList();
        }
    }
}
