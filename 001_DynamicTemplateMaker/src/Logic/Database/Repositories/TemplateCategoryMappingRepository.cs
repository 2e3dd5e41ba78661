/*
 * Records which categories a template belongs to, as rows of CategoryId, TemplateId and Sequence
 * in the TemplateCategoryMapping table, and the constructor creates that table when it is missing.
 * GetTemplateCategories lists a template's links. DeleteTemplateCategories removes them by
 * deleting each listed row by Id. GetItem can find a single link either by its Id or by the
 * category–template pair. New links get an Id one above the last row's Id, and that Id doubles as
 * the position when the caller passes 0. Each database step locks the inherited database object.
 */
using System.Collections.Generic;
using System.Linq;
using DynamicTemplateMaker.Logic.Database.Entities;

namespace DynamicTemplateMaker.Logic.Database.Repositories
{
    internal class TemplateCategoryMappingRepository : BaseRepository
    {
        public TemplateCategoryMappingRepository()
        {
            lock (database)
            {
                // An empty column list means the table is missing, so it is created once, inside
                // the lock.
                if (database.GetTableInfo("TemplateCategoryMapping").ToList().Count == 0)
                    CreateTable();
            }
        }

        public IEnumerable<TemplateCategoryMapping> GetItems()
        {
            lock (database)
            {
                // Every link for every template, sorted by Sequence ascending.
                return (from i in database.Table<TemplateCategoryMapping>() select i).OrderBy(x => x.Sequence).ToList();
            }
        }

        public IEnumerable<TemplateCategoryMapping> GetItemsNotDone()
        {
            lock (database)
            {
                // Returns the full table through raw SQL, unsorted and unfiltered.
                return database.Query<TemplateCategoryMapping>("SELECT * FROM [TemplateCategoryMapping]");
            }
        }

        public IEnumerable<TemplateCategoryMapping> GetTemplateCategories(int templateId)
        {
            lock (database)
            {
                // The query runs here, inside the lock, not when the caller enumerates it.
                return database.Table<TemplateCategoryMapping>().Where(x => x.TemplateId == templateId).ToList();
            }
        }

        public TemplateCategoryMapping GetItem(int id)
        {
            lock (database)
            {
                return database.Table<TemplateCategoryMapping>().FirstOrDefault(x => x.Id == id);
            }
        }

        /// <summary>
        /// Arguments come category first, then template, matching the test below; returns the first
        /// matching link, or null when the template is not in that category.
        /// </summary>
        public TemplateCategoryMapping GetItem(int categoryId, int templateId)
        {
            lock (database)
            {
                return database.Table<TemplateCategoryMapping>().FirstOrDefault(x => x.CategoryId == categoryId && x.TemplateId == templateId);
            }
        }

        public int DeleteItem(int id)
        {
            lock (database)
            {
                return database.Delete<TemplateCategoryMapping>(id);
            }
        }

        /// <summary>
        /// Gives 0 when the template has no category links; the list is read once before any row is
        /// deleted.
        /// </summary>
        public int DeleteTemplateCategories(int templateId)
        {
            // Each delete takes the lock separately, so other threads can interleave between
            // deletions; the result is the number of rows removed.
            int count = 0;
            foreach (TemplateCategoryMapping i in GetTemplateCategories(templateId))
            {
                lock (database)
                {
                    count += database.Delete<TemplateCategoryMapping>(i.Id);
                }
            }

            return count;
        }

        public int Clear()
        {
            lock (database)
            {
                return database.DeleteAll<TemplateCategoryMapping>();
            }
        }

        public void DropTable()
        {
            lock (database)
            {
                database.DropTable<TemplateCategoryMapping>();
            }
        }

        public void CreateTable()
        {
            // Takes no lock itself; the constructor calls it with the lock already held.
            database.CreateTable<TemplateCategoryMapping>();
        }

        /// <summary>
        /// Id of the last row the table query yields, or 0 for an empty table, which makes the
        /// first inserted link Id 1.
        /// </summary>
        public int GetMaxId()
        {
            int maxId = 0;
            lock (database)
            {
                TemplateCategoryMapping mapping = database.Table<TemplateCategoryMapping>().LastOrDefault();
                if (mapping != null)
                {
                    maxId = mapping.Id;
                }
            }

            return maxId;
        }

        /// <summary>
        /// The match is over the whole table, not one template's links, so this returns the first
        /// row with this Sequence, or null.
        /// </summary>
        public TemplateCategoryMapping GetItemBySequence(int sequence)
        {
            lock (database)
            {
                return database.Table<TemplateCategoryMapping>().FirstOrDefault(x => x.Sequence == sequence);
            }
        }

        /// <summary>
        /// Example: with last Id 10, Insert(3, 8, 0) stores Id 11 and Sequence 11, while Insert(3,
        /// 8, 2) keeps Sequence 2.
        /// </summary>
        public void Insert(int categoryId, int templateId, int sequence)
        {
            lock (database)
            {
                // The new Id is read under the insert lock, so two concurrent inserts get
                // different Ids.
                int newId = GetMaxId() + 1;
                database.Insert(new TemplateCategoryMapping()
                {
                    Id = newId,
                    CategoryId = categoryId,
                    TemplateId = templateId,
                    Sequence = sequence == 0 ? newId : sequence
                });
            }
        }

        public void Update(int id, int categoryId, int templateId, int sequence)
        {
            // The link must exist, since a null from GetItem makes the assignments throw;
            // category, template and sequence are all replaced, so unchanged values must be passed
            // back in.
            TemplateCategoryMapping item = GetItem(id);
            item.CategoryId = categoryId;
            item.TemplateId = templateId;
            item.Sequence = sequence;

            lock (database)
            {
                database.Update(item);
            }
        }
    }
}
