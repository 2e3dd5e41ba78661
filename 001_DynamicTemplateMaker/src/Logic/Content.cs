/*
 * Builds, restores and backs up the local template data. The constructor loads built-in proposal
 * text through ISaveAndLoadFile into a three-level dictionary. After DropAndCreateTables,
 * RestoreContent walks that dictionary to create templates, categories and sections with their
 * mapping rows inside a transaction. Backup gathers the tables into a SyncData and sends it to
 * IDataSyncService. RestoreFromServer fetches one by the stored ProviderKey and reloads the tables
 * from it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DynamicTemplateMaker.Logic
{
    using System.Threading.Tasks;
    using Database.Entities;
    using Database.Repositories;
    using Interfaces;

    public class Content
    {
        /// <summary>
        /// Keyed by template name, then by category key, then by section key, with the section text
        /// as the innermost value; empty when no file service is registered.
        /// </summary>
        public Dictionary<string, Dictionary<string, Dictionary<string, string>>> Templates { get; set; }

        public Content()
        {
            Templates = new Dictionary<string, Dictionary<string, Dictionary<string, string>>>();

            var fileService = Xamarin.Forms.DependencyService.Get<ISaveAndLoadFile>();
            if (fileService != null)
            {
                var theFileName = "proposal";
                Templates = fileService.GetSystemProposals(theFileName);
            }
        }

        #region utilities

        /// <summary>
        /// Upper-cases only the first character: "introduction" becomes "Introduction", and null or
        /// empty is returned as given.
        /// </summary>
        public static string FirstCharToUpper(string s)
        {
            if (string.IsNullOrEmpty(s))
                return s;

            if (s.Length == 1)
                return s.ToUpper();

            return s.Remove(1).ToUpper() + s.Substring(1);
        }

        #endregion

        #region save default contents

        private static void CreateSection(string title, string content, int catId, int sequence)
        {
            var templateSection = new TemplateSection
            {
                Name = title,
                Content = content,
                Sequence = sequence
            };
            templateSection.Save();

            // This mapping gets no Sequence; the order lives on the section row itself.
            var catSecMapping = new CategorySectionMapping
            {
                CategoryId = catId,
                SectionId = templateSection.Id
            };
            catSecMapping.Save();
        }

        /// <summary>
        /// The same sequence is written to the category and to its template mapping, and the new
        /// category's Id is returned for its sections.
        /// </summary>
        private static int CreateCategory(string name, int sequence, int templateId)
        {
            var tempCat = new TemplateCategory
            {
                Name = name,
                Sequence = sequence
            };
            tempCat.Save();

            var templateCategoryMapping = new TemplateCategoryMapping()
            {
                TemplateId = templateId,
                CategoryId = tempCat.Id,
                Sequence = sequence
            };
            templateCategoryMapping.Save();
            return tempCat.Id;
        }

        private static int CreateTemplate(string name)
        {
            var template = new Template { Name = name };
            template.Save();
            return template.Id;
        }

        public static void RestoreContent()
        {
            var catrepo = new CategoryRepository();
            var content = new Content();
            try
            {

                // The tables are dropped and recreated before the transaction opens, so only the
                // inserts below run inside it. This also empties AppData and AppStatistics, which
                // AppAuth.Get reads.
                DropAndCreateTables();
                catrepo.BeginTransaction();

                foreach (var item in content.Templates)
                {
                    // A template key such as "Sales_Proposal" gives the title "Sales Proposal" and
                    // the template name "Sales Proposal Cover Letter".
                    var title = item.Key.Replace("_", " ");
                    var tempId = CreateTemplate(title + " Cover Letter");
                    foreach (var categoryMap in item.Value)
                    {
                        // A category key splits at its first underscore: "2_Company_Background"
                        // gives sequence 2 and the name "Company Background". A key with no
                        // underscore makes IndexOf return -1 and Substring throw, and a prefix
                        // that isn't a number throws from Convert.ToInt16; either rolls back the
                        // transaction.
                        var pos = categoryMap.Key.IndexOf("_");
                        var id = Convert.ToInt16(categoryMap.Key.Substring(0, pos));
                        var catName = categoryMap.Key.Substring(pos + 1).Replace("_", " ");
                        var catId = CreateCategory(title + " - " + catName, id, tempId);

                        foreach (var sectionMap in categoryMap.Value)
                        {
                            // Section keys follow the same pattern with ".txt" removed:
                            // "1_introduction.txt" gives sequence 1 and, under that category, the
                            // title "Company Background - Introduction".
                            pos = sectionMap.Key.IndexOf("_");
                            var sequence = Convert.ToInt16(sectionMap.Key.Substring(0, pos));
                            var sectionName = sectionMap.Key.Substring(pos + 1).Replace(".txt", "").Replace("_", " ");
                            CreateSection(catName + " - " + FirstCharToUpper(sectionName), sectionMap.Value, catId, sequence);
                        }
                    }
                }
                catrepo.CommitTransaction();
            }
            catch (Exception)
            {
                // On any failure the inserts are rolled back and the exception is passed on to the
                // caller.
                catrepo.RollbackTransaction();
                throw;
            }

        }

        /// <summary>
        /// Each of the seven tables is dropped and created empty, in this fixed order.
        /// </summary>
        private static void DropAndCreateTables()
        {
            var templateRepo = new TemplateRepository();
            templateRepo.DropTable();
            templateRepo.CreateTable();

            var templateCatMapRepo = new TemplateCategoryMappingRepository();
            templateCatMapRepo.DropTable();
            templateCatMapRepo.CreateTable();

            var catrepo = new CategoryRepository();
            catrepo.DropTable();
            catrepo.CreateTable();

            var catSecMappingRepo = new CategorySectionMappingRepository();
            catSecMappingRepo.DropTable();
            catSecMappingRepo.CreateTable();

            var sectionRepo = new TemplateSectionRepository();
            sectionRepo.DropTable();
            sectionRepo.CreateTable();

            var appDataRepo = new AppDataRepository();
            appDataRepo.DropTable();
            appDataRepo.CreateTable();

            var appStatRepo = new AppStatisticsRepository();
            appStatRepo.DropTable();
            appStatRepo.CreateTable();
        }

        #endregion

        #region back up

        /// <summary>
        /// Sections, categories, templates and both mapping tables go in whole. Of AppData and
        /// AppStatistics only the last row returned is kept, and either stays null when its table
        /// is empty.
        /// </summary>
        public static async Task Backup()
        {
            var sync = new SyncData();

            var appDataRepo = new AppDataRepository();
            var appData = appDataRepo.GetItems();
            if (appData != null && appData.Count() > 0)
            {
                sync.AppData = appData.Last();
            }

            var appStatRepo = new AppStatisticsRepository();
            var appStatData = appStatRepo.GetItems();
            if (appStatData != null && appStatData.Count() > 0)
            {
                sync.AppStatistics = appStatData.Last();
            }

            var sectionRepo = new TemplateSectionRepository();
            sync.Sections = sectionRepo.GetItems();

            var catRepo = new CategoryRepository();
            sync.Categories = catRepo.GetItems();

            var templateRepo = new TemplateRepository();
            sync.Templates = templateRepo.GetItems();

            var catSecRepo = new CategorySectionMappingRepository();
            sync.CategorySectionMappings = catSecRepo.GetItems();

            var templatecatRepo = new TemplateCategoryMappingRepository();
            sync.TemplateCategoryMappings = templatecatRepo.GetItems();


            var dataSyncService = Xamarin.Forms.DependencyService.Get<IDataSyncService>();
            // With no sync service registered, the snapshot is built but never sent.
            if (dataSyncService != null)
            {
                await dataSyncService.Backup(sync);
            }
        }

        public static async Task RestoreFromServer()
        {
            // The local AppData row is read only for its ProviderKey, which selects the backup to
            // fetch.
            var sync = new SyncData();

            var appDataRepo = new AppDataRepository();
            var appData = appDataRepo.GetItems();
            if (appData != null && appData.Count() > 0)
            {
                sync.AppData = appData.Last();
            }

            var dataSyncService = Xamarin.Forms.DependencyService.Get<IDataSyncService>();
            if (dataSyncService != null)
            {
                sync = await dataSyncService.Restore(sync.AppData.ProviderKey);
            }
            // Without a sync service or a stored backup the tables stay as they are.
            if (dataSyncService == null || sync == null) return;

            // The tables are emptied and refilled in one transaction, each row with its own Id, so
            // the mappings still point at their rows and a failure keeps the old data.
            var catrepo = new CategoryRepository();
            // The rows are inserted through the shared connection rather than through each
            // entity's Save.
            var db = BaseRepository.connection;
            try
            {
                // Unlike RestoreContent, the transaction opens before the tables are dropped.
                catrepo.BeginTransaction();
                DropAndCreateTables();
                db.InsertAll(sync.Sections, false);
                db.InsertAll(sync.Categories, false);
                db.InsertAll(sync.Templates, false);
                db.InsertAll(sync.CategorySectionMappings, false);
                db.InsertAll(sync.TemplateCategoryMappings, false);
                db.Insert(sync.AppData);
                db.Insert(sync.AppStatistics);
                catrepo.CommitTransaction();
            }
            catch (Exception)
            {
                catrepo.RollbackTransaction();
                throw;
            }
        }

        #endregion

    }
}
