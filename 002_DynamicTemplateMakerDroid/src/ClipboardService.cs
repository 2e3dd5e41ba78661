/*
 * Copies text to the Android system clipboard as a plain-text clip with a fixed label, replacing
 * whatever was on the primary clipboard. It then confirms with a short toast, shown through the
 * main activity's application context.
 */
using Android.Content;
using Xamarin.Forms;
using DynamicTemplateMaker.Interfaces;
using Plugin.CurrentActivity;
using Android.App;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using AndroidHUD;

[assembly: Dependency(typeof(DynamicTemplateMaker.Droid.ClipboardService))]
namespace DynamicTemplateMaker.Droid
{
    class ClipboardService : IClipboardService
    {
        public void CopyToClipboard(string text)
        {
            ClipboardManager clipboard = (ClipboardManager)Forms.Context.GetSystemService("clipboard");
            ClipData clip = ClipData.NewPlainText("dtmOutput", text);
            clipboard.PrimaryClip = clip;
            Android.Widget.Toast.MakeText(MainActivitySingleton.AppActivity.ApplicationContext, "Content copied to clipboard.",Android.Widget.ToastLength.Short).Show();
        }
    }
}
