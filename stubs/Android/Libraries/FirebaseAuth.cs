// Stand-in for Firebase Authentication (Xamarin.Firebase.Auth, Firebase.Auth): e-mail/password sign-in
// against the accounts in Libraries/accounts.json (beside the program), which the Google sign-in
// stand-in reads too.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;

namespace Firebase.Auth
{
    public class FirebaseAuth
    {
        public static FirebaseAuth Instance { get; } = new FirebaseAuth();

        /// <summary>
        /// Held only in memory on this instance, so it is null again after the app restarts,
        /// whereas Firebase keeps the signed-in user across launches.
        /// </summary>
        public FirebaseUser CurrentUser { get; private set; }

        public Task<IAuthResult> SignInWithEmailAndPasswordAsync(string email, string password)
        {
            var account = Account.Find(email);
            if (account == null)
                return Task.FromException<IAuthResult>(new FirebaseAuthInvalidUserException("ERROR_USER_NOT_FOUND",
                    "There is no user record corresponding to this identifier. The user may have been deleted."));
            if (account.Password != password)
                return Task.FromException<IAuthResult>(new FirebaseAuthInvalidCredentialsException("ERROR_WRONG_PASSWORD",
                    "The password is invalid or the user does not have a password."));
            CurrentUser = new FirebaseUser(account.Uid, account.Email, account.Name);
            return Task.FromResult<IAuthResult>(new AuthResult { User = CurrentUser });
        }

        class AuthResult : IAuthResult { public FirebaseUser User { get; set; } }
    }

    public interface IAuthResult
    {
        FirebaseUser User { get; }
    }

    public class FirebaseUser
    {
        public FirebaseUser(string uid, string email, string displayName) { Uid = uid; Email = email; DisplayName = displayName; }
        public string Uid { get; }
        public string Email { get; }
        public string DisplayName { get; }
    }

    public class FirebaseAuthException : Exception
    {
        public FirebaseAuthException(string errorCode, string message) : base(message) { ErrorCode = errorCode; }
        public string ErrorCode { get; }
    }

    public class FirebaseAuthInvalidUserException : FirebaseAuthException
    {
        public FirebaseAuthInvalidUserException(string errorCode, string message) : base(errorCode, message) { }
    }

    public class FirebaseAuthInvalidCredentialsException : FirebaseAuthException
    {
        public FirebaseAuthInvalidCredentialsException(string errorCode, string message) : base(errorCode, message) { }
    }

    // One account of accounts.json.
    internal class Account
    {
        public string Email { get; set; }
        public string Password { get; set; }
        public string Uid { get; set; }
        public string Name { get; set; }
        public string GoogleId { get; set; }

        internal static List<Account> All()
        {
            var path = Path.Combine(AppContext.BaseDirectory, "Libraries", "accounts.json");
            var options = new JsonSerializerOptions { ReadCommentHandling = JsonCommentHandling.Skip };
            return JsonSerializer.Deserialize<List<Account>>(File.ReadAllText(path), options);
        }

        internal static Account Find(string email) =>
            All().FirstOrDefault(a => string.Equals(a.Email, email?.Trim(), StringComparison.OrdinalIgnoreCase));
    }
}
