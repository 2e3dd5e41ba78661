/*
 * Declares three async calls that each return a string: sending an email verification code, saving
 * AppData as a mobile user, and reporting a purchase status.
 */
using DynamicTemplateMaker.Logic.Database.Entities;
using System.Threading.Tasks;

namespace DynamicTemplateMaker.Interfaces
{
    public interface IEmailVerification
    {
		Task<string> EmailVerificationCode(string email, string code);

        Task<string> SaveMobileUser(AppData data);

        Task<string> EmailPurchaseAction(string email, string status);
    }
}
