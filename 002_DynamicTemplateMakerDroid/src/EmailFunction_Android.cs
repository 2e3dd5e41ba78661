/*
 * Opens the system share sheet with an email to a single recipient, using the given subject and
 * body. A null body becomes empty and newlines become HTML line breaks, to match the text/html
 * type. The from argument is not used.
 */
using DynamicTemplateMaker.Interfaces;


using System;
using System.Linq;


using Android.App;
using Android.Content;
using Android.OS;

using Xamarin.Forms;
using Android.Support.V4.App;
using Android.Support.V4.Content;

[assembly: Dependency(typeof(DynamicTemplateMaker.Droid.EmailFunction_Android))]
namespace DynamicTemplateMaker.Droid
{
    class EmailFunction_Android : IEmailFunction
    {
        public void SendEmail(string from, string to, string subject, string body)
        {

            if (body == null)
                body = "";

            body = body.Replace("\n","<br />");

            Intent i = new Intent(Android.Content.Intent.ActionSend);
           
            i.PutExtra(Android.Content.Intent.ExtraEmail, new string[] { to});
            i.PutExtra(Android.Content.Intent.ExtraSubject, subject);
            i.PutExtra(Android.Content.Intent.ExtraText, body);
            i.SetType("text/html");
            MainActivitySingleton.AppActivity.StartActivity(i);
        }
    }
}
