/*
 * Loads the app's settings once from an XML file embedded in the assembly and exposes them as two
 * string dictionaries. One holds the Google OAuth values, the other general keys such as API
 * bases, site addresses and version info. The static constructor runs on first access to either
 * property, so every lookup sees fully filled dictionaries or the type fails to initialize.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml.Linq;
using Xamarin.Forms;

namespace DynamicTemplateMaker
{
    public static class ConfigReader
    {
        static ConfigReader()
        {
            try
            {                
                Keys = new Dictionary<string, string>();
                GoogleApiKeys = new Dictionary<string, string>();
                string embeddedResource = "DynamicTemplateMaker.config.xml";

                // The assembly is found through a type it contains. The resource name must match
                // the assembly's default namespace plus the file name, or
                // GetManifestResourceStream returns null and StreamReader throws.
                var assembly = typeof(DynamicTemplateMaker.Logic.Content).GetTypeInfo().Assembly;

                using (Stream stream = assembly.GetManifestResourceStream(embeddedResource))
                {
                    using (StreamReader reader = new StreamReader(stream))
                    {
                        // Each read below takes the text of a direct child of the root config
                        // element. A missing element makes Element return null and .Value throw.
                        XDocument xdoc = XDocument.Parse(reader.ReadToEnd());

                        // These keys are camelCase names that differ from the XML element names,
                        // so callers must look values up by these keys.
                        GoogleApiKeys.Add("clientId", xdoc.Element("config").Element("google-client-id").Value);
                        GoogleApiKeys.Add("clientSecret", xdoc.Element("config").Element("google-client-secret").Value);
                        GoogleApiKeys.Add("scope", xdoc.Element("config").Element("google-scope").Value);
                        GoogleApiKeys.Add("authorizeUrl", xdoc.Element("config").Element("google-authorize-url").Value);
                        GoogleApiKeys.Add("redirectUrl", xdoc.Element("config").Element("google-redirect-url").Value);
                        GoogleApiKeys.Add("accessTokenUrl", xdoc.Element("config").Element("google-access-token-url").Value);

                        Keys.Add("registrationCount", xdoc.Element("config").Element("registration-count").Value);
                        Keys.Add("logging-enabled", xdoc.Element("config").Element("logging-enabled").Value);
                        Keys.Add("appversion", xdoc.Element("config").Element("appversion").Value);
                        Keys.Add("appversiondate", xdoc.Element("config").Element("appversiondate").Value);
                        Keys.Add("nodejs-api-base", xdoc.Element("config").Element("nodejs-api-base").Value);
                        Keys.Add("user-api-base", xdoc.Element("config").Element("user-api-base").Value);
                        Keys.Add("product-site", xdoc.Element("config").Element("product-site").Value);
                        Keys.Add("product-site-demo", xdoc.Element("config").Element("product-site-demo").Value);
                        Keys.Add("web-signup-page", xdoc.Element("config").Element("web-signup-page").Value);
                        Keys.Add("company-site", xdoc.Element("config").Element("company-site").Value);
                    }
                }
            }
            catch (Exception)
            {
                // Because the failure happens in a static constructor, callers get a
                // TypeInitializationException, and the class stays unusable for the rest of the
                // process.
                throw;
            }
        }

        public static Dictionary<string, string> GoogleApiKeys { get; set; }

        public static Dictionary<string, string> Keys { get; set; }
    }
}
