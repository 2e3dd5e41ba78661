/*
 * Fetches the signed-in user's Facebook profile by sending the access token to the Graph API me
 * endpoint and turning the returned JSON into a FacebookProfile; request and parsing failures
 * reach the caller.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using FacebookLogin.Models;
using Newtonsoft.Json;

namespace FacebookLogin.Services
{
    public class FacebookServices
    {
        public async Task<FacebookProfile> GetFacebookProfileAsync(string accessToken)
        {
            try
            {
                var requestUrl = "https://graph.facebook.com/v2.5/me?fields=id,name,email&access_token=" +
                          accessToken;
                using var httpClient = new HttpClient();
                var userJson = await httpClient.GetStringAsync(requestUrl);
                return JsonConvert.DeserializeObject<FacebookProfile>(userJson);
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
