/*
 * Declares a contract for sending an email given sender, recipient, subject and body.
 */
namespace DynamicTemplateMaker.Interfaces
{
    public interface IEmailFunction
    {
        void SendEmail(string from, string to, string subject, string body);
    }
}
