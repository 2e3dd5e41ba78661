// Stand-in for Google Sign-In (Xamarin.GooglePlayServices.Auth, Android.Gms.Auth.Api.SignIn): there is no
// Google here; the device's Google account is the account of Libraries/accounts.json that has a GoogleId.
// Without one, sign-in fails with ApiException(SignInRequired), as on a phone with no Google account.
using System;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Gms.Common.Apis;

namespace Android.Gms.Auth.Api.SignIn
{
    public class GoogleSignInOptions
    {
        public static readonly GoogleSignInOptions DefaultSignIn = new GoogleSignInOptions();
        public bool RequestsEmail { get; private set; }

        public class Builder
        {
            readonly GoogleSignInOptions options = new GoogleSignInOptions();
            public Builder(GoogleSignInOptions from) { options.RequestsEmail = from.RequestsEmail; }
            public Builder RequestEmail() { options.RequestsEmail = true; return this; }
            public GoogleSignInOptions Build() => options;
        }
    }

    public static class GoogleSignIn
    {
        public static GoogleSignInClient GetClient(Activity activity, GoogleSignInOptions options) => new GoogleSignInClient(options);
    }

    public class GoogleSignInClient
    {
        readonly GoogleSignInOptions options;
        internal GoogleSignInClient(GoogleSignInOptions options) { this.options = options; }

        /// <summary>
        /// Any account with a GoogleId counts as signed in, with no earlier sign-in to the app;
        /// Google's silent sign-in fails with SignInRequired until the user has signed in
        /// interactively at least once.
        /// </summary>
        public Task<GoogleSignInAccount> SilentSignInAsync()
        {
            var account = Firebase.Auth.Account.All().FirstOrDefault(a => !string.IsNullOrEmpty(a.GoogleId));
            if (account == null)
                return Task.FromException<GoogleSignInAccount>(new ApiException(CommonStatusCodes.SignInRequired));
            return Task.FromResult(new GoogleSignInAccount
            {
                Id = account.GoogleId,
                DisplayName = account.Name,
                Email = options.RequestsEmail ? account.Email : null
            });
        }
    }

    public class GoogleSignInAccount
    {
        public string Id { get; internal set; }
        public string DisplayName { get; internal set; }
        public string Email { get; internal set; }
    }
}

namespace Android.Gms.Common.Apis
{
    public static class CommonStatusCodes
    {
        public const int SignInRequired = 4;
    }

    public class ApiException : Exception
    {
        public ApiException(int statusCode) : base(statusCode + ": ") { StatusCode = statusCode; }
        public int StatusCode { get; }
    }
}
