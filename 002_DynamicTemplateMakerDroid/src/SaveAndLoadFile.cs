/*
 * Handles file reading and writing for shared code through the dependency service. Plain text is
 * written to and read from the app's personal folder. Profile field names and system proposals
 * come from bundled assets. Profile fields come from the children of an XML asset's last node.
 * Proposals come from walking a three-level asset folder tree into nested dictionaries keyed by
 * folder and file names.
 */
using Android;
using Android.App;
using Android.Content.Res;
using DynamicTemplateMaker.Interfaces;
using DynamicTemplateMaker.Logic.Database;
using DynamicTemplateMaker.Logic.Database.Entities;
using Plugin.CurrentActivity;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;

[assembly: Xamarin.Forms.Dependency(typeof(DynamicTemplateMaker.Droid.SaveAndLoadFile))]
namespace DynamicTemplateMaker.Droid
{
    class SaveAndLoadFile : ISaveAndLoadFile
    {
        public SaveAndLoadFile()
        {

        }

        /// <summary>
        /// Overwrites any existing file of the same name, and filename is taken relative to the
        /// personal folder.
        /// </summary>
        public void SaveText(string filename, string text)
        {
            var documentsPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            var filePath = Path.Combine(documentsPath, filename);
            File.WriteAllText(filePath, text);
        }

        /// <summary>
        /// Reads from the same personal folder that SaveText writes to, so a name saved there loads
        /// back here.
        /// </summary>
        public string LoadText(string filename, string path)
        {
            var documentsPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            var filePath = Path.Combine(documentsPath, filename); 
            return File.ReadAllText(filePath);
        }

        public List<UserProfileSection> LoadUserProfileFields(string filename)
        {
            var fields = new List<UserProfileSection>();
            var assets = MainActivity.AppAssets;
            // With XmlResolver cleared, loading the asset XML does not fetch external entities or
            // DTDs.
            XmlDocument xmlDoc = new XmlDocument { XmlResolver = null };
            using (var sr = new StreamReader(assets.Open(filename)))
            {
                xmlDoc.LoadXml(sr.ReadToEnd());
            }
            // LastChild is used as the root element, so a declaration before it is skipped, and
            // each child node yields one section.
            var profileSectionsList = xmlDoc.LastChild.ChildNodes;
            foreach (XmlNode profileSection in profileSectionsList)
            {
                CreateProfileSection(profileSection, fields);
            }
            return fields;
        }

        private void CreateProfileSection(XmlNode current, List<UserProfileSection> fields)
        {
            // Each child must carry a Name attribute. A missing one, or a non-element child such
            // as a comment, makes this line throw.
            var name = current.Attributes["Name"].Value;

            var field = new UserProfileSection
            {
                FieldName = name
            };
            fields.Add(field);
        }

        /// <summary>
        /// Builds template -&gt; section type -&gt; file name -&gt; file text from the asset tree under
        /// content/{type}. For example, content/{type}/A/1_B/x.txt ends up in
        /// result["A"]["1_B"]["x.txt"].
        /// </summary>
        public Dictionary<string, Dictionary<string, Dictionary<string, string>>> GetSystemProposals(string type)
        {
            try
            {
                var assets = MainActivity.AppAssets;
                var assetRoot = "content/" + type;
                var result = new Dictionary<string, Dictionary<string, Dictionary<string, string>>>();
                // Each name listed directly under content/{type} is treated as a template folder.
                var templates = assets.List(assetRoot).ToList();
                ReadProposals(assets, assetRoot, result, templates);

                return result;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Fills result in place, one dictionary level per asset folder level, listing the assets
        /// again for every template and every section type.
        /// </summary>
        private static void ReadProposals(AssetManager assets, string assetRoot, Dictionary<string, Dictionary<string, Dictionary<string, string>>> result, List<string> templates)
        {
            foreach (var template in templates)
            {
                var proposal = new Dictionary<string, Dictionary<string, string>>();
                var sectionTypes = assets.List(assetRoot + "/" + template);
                foreach (var sectionType in sectionTypes)
                {
                    var sections = new Dictionary<string, string>();
                    var files = assets.List(assetRoot + "/" + template + "/" + sectionType);
                    foreach (var fileName in files)
                    {
                        using (StreamReader sr = new StreamReader(assets.Open(assetRoot + "/" + template + "/" + sectionType + "/" + fileName)))
                        {
                            // The whole file text is stored under its bare file name within its
                            // section-type folder.
                            sections.Add(fileName, sr.ReadToEnd());
                        }
                    }
                    proposal.Add(sectionType, sections);
                }
                // If any read throws, the exception leaves GetSystemProposals unchanged and no
                // partial result is returned.
                result.Add(template, proposal);
            }
        }
    }
}
