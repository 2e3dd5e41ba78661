/*
 * Backs up and restores user data through a remote web API whose base address comes from the
 * user-api-base configuration key. Backup serializes the SyncData object to JSON and posts it.
 * Restore gets the record for a provider key and deserializes the JSON reply. Each call creates
 * and disposes its own HttpClient with a five-minute timeout. Network, status and parsing errors
 * all reach the caller, because the catch blocks rethrow them unchanged.
 */
using DynamicTemplateMaker.Interfaces;
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using DynamicTemplateMaker.Logic;
using Newtonsoft.Json;

[assembly: Xamarin.Forms.Dependency(typeof(DynamicTemplateMaker.Droid.DataSyncService))]
namespace DynamicTemplateMaker.Droid
{
    public class DataSyncService : IDataSyncService
    {
        /// <summary>
        /// This is a field initializer, so the configuration is read once when the service is
        /// constructed, not on each call.
        /// </summary>
        string baseUrl = ConfigReader.Keys["user-api-base"] + "/api/";

        public async Task Backup(SyncData data)
        {
            using HttpClient client = new HttpClient();
            client.MaxResponseContentBufferSize = 256000;
            client.Timeout = TimeSpan.FromMinutes(5);
            Uri uri = new Uri(string.Format(baseUrl + "DataSync/BackupUserData"));
            var content = new StringContent(JsonConvert.SerializeObject(data), System.Text.Encoding.UTF8, "application/json");
            HttpResponseMessage response = null;
            try
            {
                response = await client.PostAsync(uri, content);
                response.EnsureSuccessStatusCode();
            }
            catch (Exception)
            {

                throw;
            }
        }

        public async Task<SyncData> Restore(string providerKey)
        {
            SyncData data = null;
            using HttpClient client = new HttpClient();
            client.MaxResponseContentBufferSize = 256000;
            client.Timeout = TimeSpan.FromMinutes(5);
            var strUri = baseUrl + "DataSync/RestoreUserData?providerKey="+ providerKey;
            Uri uri = new Uri(string.Format(strUri));
            HttpResponseMessage response = null;
            try
            {
                response = await client.GetAsync(strUri);
                // A non-success status throws here, so data is returned only after a successful
                // response.
                response.EnsureSuccessStatusCode();
                data = JsonConvert.DeserializeObject<SyncData>(await response.Content.ReadAsStringAsync());
            }
            catch (Exception)
            {

                throw;
            }
            return data;
        }
    }
}
