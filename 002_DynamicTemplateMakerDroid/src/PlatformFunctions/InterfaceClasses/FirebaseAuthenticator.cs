/*
 * Provides Firebase sign-in to shared Xamarin.Forms code through the dependency service. Email
 * login returns a user UID, and Google login hands off to the main activity's sign-in handler.
 */
using DynamicTemplateMaker.Interfaces;
using Firebase.Auth;
using System;
using System.Threading.Tasks;

[assembly: Xamarin.Forms.Dependency(typeof(DynamicTemplateMaker.Droid.PlatformFunctions.InterfaceClasses.FirebaseAuthenticator))]
namespace DynamicTemplateMaker.Droid.PlatformFunctions.InterfaceClasses
{
    public class FirebaseAuthenticator : IFirebaseAuthenticator
    {
        public FirebaseAuthenticator()
        {
        }

        public async Task<string> LoginWithEmailPassword(string email, string password)
        {
            try
            {
                var auth = await FirebaseAuth.Instance.SignInWithEmailAndPasswordAsync(email, password);
                return auth.User.Uid;
            }
            catch (Exception ex)
            {
                // Failures are not thrown, so callers must tell this "error: " prefixed text apart
                // from a UID.
                return "error: " + ex.Message;

            }
        }

        public void LoginWithGoogle()
        {
            MainActivitySingleton.AppActivity.GoogleSigninClick();
        }
    }
}
