/*
 * Keeps the user profile fields in a static list shared across the app. The static constructor
 * loads them from the database; when the table is empty, it seeds the table from UserProfile.xml
 * through ISaveAndLoadFile. UpdateField saves a field and reloads the whole list, and
 * GetFieldValue reads from that cached list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DynamicTemplateMaker.Interfaces;
using DynamicTemplateMaker.Logic.Database.Entities;
using DynamicTemplateMaker.Logic.Database.Repositories;
using Models = DynamicTemplateMaker.Logic.Database.Entities;
using Xamarin.Forms;

namespace DynamicTemplateMaker.Logic
{
    public class UserProfileManager
    {
        static UserProfileSectionRepository repo;
        public static List<UserProfileSection> Fields { get; set; }
        /// <summary>
        /// Runs once, on first use of the class; an exception escaping it makes that use and every
        /// later one throw a TypeInitializationException.
        /// </summary>
        static UserProfileManager()
        {
            try
            {
                repo = new UserProfileSectionRepository();
                Fields = repo.GetItems().ToList();
                // Seeding happens only for an empty table; without a file service, Fields stays an
                // empty list.
                if (Fields == null || Fields.Count() == 0)
                {
                    var fileService = DependencyService.Get<ISaveAndLoadFile>();
                    if (fileService != null)
                    {
                        var theFileName = "UserProfile.xml";
                        Fields = fileService.LoadUserProfileFields(theFileName);
                        SaveFields();
                    }
                }
            }
            catch (Exception e)
            {

                throw e;
            }
        }

        private static void SaveFields()
        {
            foreach (var item in Fields)
            {
                item.Save();
            }
        }

        public static void RefreshFields()
        {
            Fields = repo.GetItems().ToList();
        }

        public static void UpdateField(Models.UserProfileSection profileSection)
        {
            profileSection.Save();
            RefreshFields();
        }

        public static string GetFieldValue(string fieldName)
        {
            var retValue = string.Empty;
            // Lookup is case-sensitive. An unknown name returns an empty string, and two fields
            // with the same name make SingleOrDefault throw.
            var row = Fields.SingleOrDefault(x => x.FieldName.Equals(fieldName));
            if (row != null)
            {
                retValue = row.Value;
            }

            return retValue;
        }
    }

    internal class TemplateItem
    {
        public string Title { get; set; }
        public string Path { get; set; }
        public string FileName { get; set; }
        public bool Selected { get; set; }
    }
}
