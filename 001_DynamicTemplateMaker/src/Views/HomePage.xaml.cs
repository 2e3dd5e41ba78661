/*
 * Master-detail shell that exposes its detail navigation page as HomeNavigation, the stack other
 * pages push onto. Construction errors are rethrown unchanged.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DynamicTemplateMaker.Views
{
    public partial class HomePage : MasterDetailPage
    {
        public NavigationPage HomeNavigation { get; set; }

        public HomePage()
        {
            try
            {
                InitializeComponent();
                HomeNavigation = DetailNavigation;
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
