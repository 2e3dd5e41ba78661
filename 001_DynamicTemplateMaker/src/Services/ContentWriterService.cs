/*
 * Reads template data from a web API whose base address comes from the "nodejs-api-base" config
 * key, sending the user id in a UserId header on every GET. Each method builds its own HttpClient,
 * disposed when the method ends, and parses the JSON body with Newtonsoft.Json. The methods are
 * async void, so callers can't await them and learn the outcome only through the callback.
 */
using System;
using System.Net.Http;
using DynamicTemplateMaker.Logic.Dtos;
using Newtonsoft.Json;
using DynamicTemplateMaker.Logic;
using System.Collections.Generic;

namespace DynamicTemplateMaker.Services
{
    /// <summary>
    /// Static helpers that call the template web service and hand the parsed result to a callback
    /// rather than returning it; on a failed request the callback gets null.
    /// </summary>
    public class ContentWriterService
    {
        public async static void GetTemplatesAsync(string userId, Action<IEnumerable<TemplateDetail>> callback)
        {
            try
            {
                // With a base value B, the request goes to B/templates.
                var uri = string.Concat(ConfigReader.Keys["nodejs-api-base"], "/templates");
                using var httpClient = new HttpClient();
                httpClient.DefaultRequestHeaders.Add("UserId", userId);
                var content = await httpClient.GetStringAsync(uri);
                // An empty JSON array yields an empty list, not null, which the list page shows as
                // its no-templates message. A non-success status or malformed JSON ends in the
                // catch.
                var templates = JsonConvert.DeserializeObject<List<TemplateDetail>>(content);
                callback(templates);
            }
            catch (Exception)
            {
                callback(null);
            }
        }
        public async static void GetTemplateDataAsync(string userId, int templateId, Action<TemplatePackage> callback)
        {
            try
            {
                // Template 42 is fetched from B/templates/42/package as one TemplatePackage
                // holding its section types, sections and mappings.
                var uri = string.Concat(ConfigReader.Keys["nodejs-api-base"], "/templates/" + templateId + "/package");
                using var httpClient = new HttpClient();
                httpClient.DefaultRequestHeaders.Add("UserId", userId);
                var content = await httpClient.GetStringAsync(uri);
                var templatePackage = JsonConvert.DeserializeObject<TemplatePackage>(content);
                callback(templatePackage);
            }
            catch (Exception)
            {
                callback(null);
            }
        }
        public async static void GetTemplatesByUserId(string userId, Action<List<TemplatePackageNodeJs>> callback)
        {
            try
            {
                // Requests B/templates/user/all/templates and parses a list of
                // TemplatePackageNodeJs.
                var uri = string.Concat(ConfigReader.Keys["nodejs-api-base"], "/templates/user/all/templates");
                using var httpClient = new HttpClient();
                httpClient.DefaultRequestHeaders.Add("UserId", userId);
                var content = await httpClient.GetStringAsync(uri);
                var templates = JsonConvert.DeserializeObject<List<TemplatePackageNodeJs>>(content);
                callback(templates);
            }
            catch (Exception)
            {
                callback(null);
            }
        }
        /// <summary>
        /// Same request and result type as GetTemplatesAsync.
        /// </summary>
        public async static void GetTemplateNamesByUserId(string userId, Action<List<TemplateDetail>> callback)
        {
            try
            {
                var uri = string.Concat(ConfigReader.Keys["nodejs-api-base"], "/templates");
                using var httpClient = new HttpClient();
                httpClient.DefaultRequestHeaders.Add("UserId", userId);
                var content = await httpClient.GetStringAsync(uri);
                var templates = JsonConvert.DeserializeObject<List<TemplateDetail>>(content);
                callback(templates);
            }
            catch (Exception)
            {
                callback(null);
            }
        }

    }
}
