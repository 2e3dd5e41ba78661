/*
 * Declares login by email and password, which returns a string task, and a Google login.
 */
using System.Threading.Tasks;

namespace DynamicTemplateMaker.Interfaces
{
    public interface IFirebaseAuthenticator
    {
        Task<string> LoginWithEmailPassword(string email, string password);

        void LoginWithGoogle();
    }
}
