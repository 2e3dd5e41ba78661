/*
 * Empty content page that the side menu pushes modally when a feature needs sign-in.
 */
using Xamarin.Forms;
using DynamicTemplateMaker.Logic;
using Newtonsoft.Json;
using DynamicTemplateMaker.Interfaces;
using DynamicTemplateMaker.Logic.Database.Entities;

namespace DynamicTemplateMaker.Views
{
    public class LoginPage : ContentPage
    {
        public LoginPage()
        {
        }
    }
}
