/*
 * Handles account verification and purchase notifications through email and a web API.
 * EmailVerificationCode and EmailPurchaseAction run their blocking send helpers inside a started
 * task and return "success" or "error" rather than throwing. A successful code email also replaces
 * the stored AppData with one row holding the code and the address. SaveMobileUser posts the
 * user's details to the user API while showing a progress HUD, and returns the response body on
 * success or "error" otherwise. Failures are written through a log repository that each instance
 * creates.
 */
using System.Net.Http;
using System.Threading.Tasks;
using DynamicTemplateMaker.Interfaces;

using ElasticEmailClient.Api;
using ElasticEmailClient.ApiTypes;

using System;
using DynamicTemplateMaker.Logic.Database.Entities;
using System.Linq;
using AndroidHUD;
using Newtonsoft.Json;

using DynamicTemplateMaker.Logic.Database.Repositories;
[assembly: Xamarin.Forms.Dependency(typeof(DynamicTemplateMaker.Droid.EmailVerification_Android))]
namespace DynamicTemplateMaker.Droid
{
    class EmailVerification_Android : IEmailVerification
    {
        LogItemRepository logRepo;
        public EmailVerification_Android()
        {
            logRepo = new LogItemRepository(); 
        }
        public async Task<string> EmailVerificationCode(string to, string code)
        {
            // The blocking send runs inside the started task, and this method awaits that task's
            // string result.
            return await Task.Factory.StartNew(() =>
            {
                return EmailCode(to, code);


            });

        }

        public async Task<string> SaveMobileUser(AppData appData)
        {
            AndHUD.Shared.Show(MainActivitySingleton.AppActivity, "Verifying user. It may take longer than usual. Please wait...");

            // Fixed markers replace a missing name, provider or provider key before sending. Code
            // and email are sent as they are, null included.
            var userInfo = new userInfo
            {
                code = appData.Code,
                email = appData.Email,
                name = appData.Name ?? "noname",
                provider = appData.Provider ?? "noprovider",
                providerkey = appData.ProviderKey ?? "noproviderkey"

            };


            using HttpClient client = new HttpClient();
            client.MaxResponseContentBufferSize = 256000;
            // Unlike the backup service, this client sets no timeout, so the HttpClient default
            // applies.
            Uri uri = new Uri(string.Format(ConfigReader.Keys["user-api-base"]+ "/MobileUsers/CreateMobileUser"));
            var content = new StringContent(JsonConvert.SerializeObject(userInfo), System.Text.Encoding.UTF8, "application/json");
            HttpResponseMessage response = null;
            try
            {
                response = await client.PostAsync(uri, content);
            }
            catch (Exception ex)
            {
                logRepo.Insert("Something unexpected happened: " + ex.ToString());
                // The HUD is dismissed on this exception path as well as on the normal path below,
                // before any result is returned.
                AndHUD.Shared.Dismiss();
                return "error";
            }
            AndHUD.Shared.Dismiss();
            // A non-success status does not throw. It is logged and reported as "error", the same
            // as a network failure.
            if (response.IsSuccessStatusCode)
            {
                AndHUD.Shared.ShowSuccess(MainActivitySingleton.AppActivity, "Verification successful.", maskType: MaskType.Black, timeout: TimeSpan.FromSeconds(2));
                return await response.Content.ReadAsStringAsync();
            }
            logRepo.Insert("Something unexpected happened in CreateMobileUser api call");
            return "error";

        }

        public async Task<string> EmailPurchaseAction(string email,string status)
        {
            return await Task.Factory.StartNew(() =>
            {
                return SendEmailPurchaseAction(email,status);


            });

        }

        private string EmailCode(string to, string code)
        {
            var recipients = new string[] { to };
            var subject = "Verification code";
            var from = "info@mailer.example";
            var fromName = "Example Technologies";
            var textBody = "Your verification code is - " + code;
            var htmlBody = "<p>Your verification code is - <h5>" + code + "</h5></p>";
            

            try
            {
                // The long positional argument list is the email library's send signature. Only
                // the subject, sender, sender name, recipients, HTML and text bodies, the encoding
                // and the final flag are set.
                ElasticEmailClient.Api.Email.Send(subject, from, fromName, null, null, null, null, null, null, recipients, null, null, null, null, null, null, null, htmlBody, textBody, null, null, null, ElasticEmailClient.ApiTypes.EncodingType.None, null, null, null, null, null, null, null, false);

                // Reached only when the send returned without an exception. Clear runs before
                // Insert, so the new code and address replace whatever was stored.
                AppDataRepository appDataRepos = new AppDataRepository();
                appDataRepos.Clear();
                appDataRepos.Insert(new AppData { Code = code, Email = to });

                return "success";
            }
            catch (Exception ex)
            {
                // An ApplicationException is logged as a rejected request and any other exception
                // as unexpected. Both return "error".
                if (ex is ApplicationException)
                {
                    logRepo.Insert("Server didn't accept the request: " + ex.ToString());
                }
                else
                {
                    logRepo.Insert("Something unexpected happened: " + ex.ToString());
                }

                return "error";
            }

        }

        private string SendEmailPurchaseAction(string email,string status)
        {
            // Purchase notices go to fixed owner addresses, not to the buyer, whose address
            // appears only in the body.
            var recipients = new string[] { "owner@mailer.example", "owner.alt@mailer.example" };
            var subject = "QuickProposal purchase took place";
            var from = "info@mailer.example";
            var fromName = "Example Technologies";
            var textBody = "User Email -  " + email + ". Status - " + status;
            var htmlBody = "<p>User Email -  <h5>" + email + "</h5>. Status - <h5>" + status + "</h5></p>";


            try
            {

                ElasticEmailClient.Api.Email.Send(subject, from, fromName, null, null, null, null, null, null, recipients, null, null, null, null, null, null, null, htmlBody, textBody, null, null, null, ElasticEmailClient.ApiTypes.EncodingType.None, null, null, null, null, null, null, null, false);

                return "success";
            }
            catch (Exception ex)
            {
                if (ex is ApplicationException)
                {
                    logRepo.Insert("Server didn't accept the request: " + ex.ToString());
                }
                else
                {
                    logRepo.Insert("Something unexpected happened: " + ex.ToString());
                }

                return "error";
            }

        }

        /// <summary>
        /// Json.NET serializes these lower-case property names as they stand, and they become the
        /// JSON field names the API receives.
        /// </summary>
        protected class userInfo
        {
            public string provider { get; set; }
            public string providerkey { get; set; }
            public string name { get; set; }
            public string email { get; set; }
            public string code { get; set; }

        }
    }
}
