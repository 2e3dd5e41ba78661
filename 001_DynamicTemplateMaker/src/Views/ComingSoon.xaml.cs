/*
 * Code-behind for the coming-soon page: a single tap on iconVisitAdminSite opens, through
 * Device.OpenUri, the address stored under the user-api-base configuration key.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DynamicTemplateMaker.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ComingSoon : ContentPage
    {
        public ComingSoon()
        {
            InitializeComponent();

            iconVisitAdminSite.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command((o) =>
                {
                    Device.OpenUri(new System.Uri(ConfigReader.Keys["user-api-base"]));
                }),
                NumberOfTapsRequired = 1

            });

        }
    }
}
