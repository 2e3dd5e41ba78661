/*
 * Forwards subscription purchases to the main activity, which runs the ad-free purchase flow for
 * the given email. Init and the constructor do nothing, so no setup call is needed first.
 */
using Plugin.InAppBilling;
using DynamicTemplateMaker.Interfaces;
using Android.Gms.Common;

[assembly: Xamarin.Forms.Dependency(typeof(DynamicTemplateMaker.Droid.InAppBilling_Droid))]
namespace DynamicTemplateMaker.Droid
{
    public class InAppBilling_Droid: IInAppBilling
    {
        public InAppBilling_Droid()
        {
          
        }

        public void Init()
        {
           
            

        }

        public void Purchase(string email)
        {
            MainActivitySingleton.AppActivity.PurchaseAdFreeSubscription(email);
        }
    }
}
