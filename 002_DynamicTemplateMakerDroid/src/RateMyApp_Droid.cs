using AuditApp.Android;
using DynamicTemplateMaker.Interfaces;

[assembly: Xamarin.Forms.Dependency(typeof(DynamicTemplateMaker.Droid.RateMyApp_Droid))]
namespace DynamicTemplateMaker.Droid
{
    /// <summary>
    /// Shows the AuditApp rating prompt that MainApplication configures.
    /// </summary>
    public class RateMyApp_Droid : IRateMyApp
    {
        public void ShowDialog()
        {
            AndroidInterceptAudit.Instance.ShowRatingPrompt(MainActivitySingleton.AppActivity);
        }
    }
}
