/*
 * Links template categories to sections using rows of CategoryId, SectionId and Sequence in the
 * CategorySectionMapping table, and the constructor creates that table when it is missing. Callers
 * read a category's links with GetCategorySections, or look up one link by its Id or by its
 * category–section pair. DeleteCategorySections removes all links of a category: it first reads
 * them through GetCategorySections, then deletes each one by Id. Insert numbers each link one
 * above the last row's Id and uses that Id as the position when no sequence is given. All database
 * work runs under a lock on the inherited database object.
 */
using System.Collections.Generic;
using System.Linq;
using DynamicTemplateMaker.Logic.Database.Entities;

namespace DynamicTemplateMaker.Logic.Database.Repositories
{
    internal class CategorySectionMappingRepository : BaseRepository
    {
        public CategorySectionMappingRepository()
        {
            lock (database)
            {
                // A table with no column info is absent, so it is created here under the same
                // lock.
                if (database.GetTableInfo("CategorySectionMapping").ToList().Count == 0)
                    CreateTable();
            }
        }

        public IEnumerable<CategorySectionMapping> GetItems()
        {
            lock (database)
            {
                // All links across every category, ordered by Sequence ascending.
                return (from i in database.Table<CategorySectionMapping>() select i).OrderBy(x => x.Sequence).ToList();
            }
        }

        public IEnumerable<CategorySectionMapping> GetItemsNotDone()
        {
            lock (database)
            {
                // Raw SQL over the whole table, with no filter and no ordering.
                return database.Query<CategorySectionMapping>("SELECT * FROM [CategorySectionMapping]");
            }
        }

        public IEnumerable<CategorySectionMapping> GetCategorySections(int categoryId)
        {
            lock (database)
            {
                // The query runs here, inside the lock, not when the caller enumerates it.
                return database.Table<CategorySectionMapping>().Where(x => x.CategoryId == categoryId).ToList();
            }
        }

        public CategorySectionMapping GetItem(int id)
        {
            lock (database)
            {
                return database.Table<CategorySectionMapping>().FirstOrDefault(x => x.Id == id);
            }
        }

        /// <summary>
        /// Insert does not check for an existing pair, so if duplicate pairs exist, the first one
        /// the query returns is used; null when there is none.
        /// </summary>
        public CategorySectionMapping GetItem(int categoryId, int sectionId)
        {
            lock (database)
            {
                return database.Table<CategorySectionMapping>().FirstOrDefault(x => x.CategoryId == categoryId && x.SectionId == sectionId);
            }
        }

        public int DeleteItem(int id)
        {
            lock (database)
            {
                return database.Delete<CategorySectionMapping>(id);
            }
        }

        /// <summary>
        /// Returns 0 when the category has no links, because the loop then never runs.
        /// </summary>
        public int DeleteCategorySections(int categoryId)
        {
            // Each row is deleted under its own lock; the return value is the number deleted.
            int count = 0;
            foreach (CategorySectionMapping i in GetCategorySections(categoryId))
            {
                lock (database)
                {
                    count += database.Delete<CategorySectionMapping>(i.Id);
                }
            }


            return count;
        }

        public int Clear()
        {
            lock (database)
            {
                return database.DeleteAll<CategorySectionMapping>();
            }
        }

        public void DropTable()
        {
            lock (database)
            {
                database.DropTable<CategorySectionMapping>();
            }
        }

        /// <summary>
        /// Takes no lock of its own; the constructor calls it while holding the lock.
        /// </summary>
        public void CreateTable()
        {
            database.CreateTable<CategorySectionMapping>();
        }

        /// <summary>
        /// Id of the last row the table query returns, or 0 when the table is empty.
        /// </summary>
        public int GetMaxId()
        {
            int maxId = 0;
            lock (database)
            {
                CategorySectionMapping mapping = database.Table<CategorySectionMapping>().LastOrDefault();
                if (mapping != null)
                {
                    maxId = mapping.Id;
                }
            }

            return maxId;
        }

        /// <summary>
        /// Sequence is matched across all categories, not within one, so this returns the first row
        /// with that value anywhere, or null.
        /// </summary>
        public CategorySectionMapping GetItemBySequence(int sequence)
        {
            lock (database)
            {
                return database.Table<CategorySectionMapping>().FirstOrDefault(x => x.Sequence == sequence);
            }
        }

        /// <summary>
        /// A sequence of 0 means none was given: with last Id 6, Insert(2, 9, 0) stores Id 7 with
        /// Sequence 7, while Insert(2, 9, 3) stores Sequence 3.
        /// </summary>
        public void Insert(int categoryId, int sectionId, int sequence)
        {
            lock (database)
            {
                // Reading the max Id inside the lock keeps concurrent inserts from sharing an Id.
                int newId = GetMaxId() + 1;
                database.Insert(new CategorySectionMapping()
                {
                    Id = newId,
                    CategoryId = categoryId,
                    SectionId = sectionId,
                    Sequence = sequence == 0 ? newId : sequence
                });
            }
        }

        public void Update(int id, int categoryId, int sectionId, int sequence)
        {
            // The link must exist, otherwise GetItem returns null and the assignments throw; all
            // three fields are overwritten, so callers must pass the current values of any fields
            // they keep.
            CategorySectionMapping item = GetItem(id);
            item.CategoryId = categoryId;
            item.SectionId = sectionId;
            item.Sequence = sequence;

            lock (database)
            {
                database.Update(item);
            }
        }
    }
}
