/*
 * Manages template categories in the TemplateCategory table, and the constructor creates that
 * table when it is missing. Reads return categories ordered by Sequence. Insert places a new
 * category using one number for both Id and Sequence: one above the last row's Id. Update can move
 * a category by writing a new Sequence, and GetItemBySequence finds the category at a given
 * position. Each database call runs under a lock on the inherited database object.
 */
using System.Collections.Generic;
using System.Linq;
using DynamicTemplateMaker.Logic.Database.Entities;

namespace DynamicTemplateMaker.Logic.Database.Repositories
{
    internal class CategoryRepository : BaseRepository
    {
        public CategoryRepository()
        {
            lock (database)
            {
                // No column info means the table does not exist yet, so it is created here while
                // the lock is held.
                if (database.GetTableInfo("TemplateCategory").ToList().Count == 0)
                    CreateTable();
            }
        }

        public IEnumerable<TemplateCategory> GetItems()
        {
            lock (database)
            {
                // Ordered by Sequence ascending; ToList runs the query before the lock is
                // released.
                return (from i in database.Table<TemplateCategory>() select i).OrderBy(x => x.Sequence).ToList();
            }
        }

        public IEnumerable<TemplateCategory> GetItemsNotDone()
        {
            lock (database)
            {
                return database.Query<TemplateCategory>("SELECT * FROM [TemplateCategory]");
            }
        }

        public TemplateCategory GetItem(int id)
        {
            lock (database)
            {
                return database.Table<TemplateCategory>().FirstOrDefault(x => x.Id == id);
            }
        }

        public int DeleteItem(int id)
        {
            lock (database)
            {
                return database.Delete<TemplateCategory>(id);
            }
        }

        /// <summary>
        /// Takes no lock itself; the constructor calls it while already holding the lock.
        /// </summary>
        public void CreateTable()
        {
            database.CreateTable<TemplateCategory>();
        }

        public int Clear()
        {
            lock (database)
            {
                return database.DeleteAll<TemplateCategory>();
            }
        }

        public void DropTable()
        {
            lock (database)
            {
                database.DropTable<TemplateCategory>();
            }
        }

        /// <summary>
        /// Id of the last row the table query returns, or 0 for an empty table.
        /// </summary>
        public int GetMaxId()
        {
            int maxId = 0;
            lock (database)
            {
                TemplateCategory category = database.Table<TemplateCategory>().LastOrDefault();
                if (category != null)
                {
                    maxId = category.Id;
                }
            }

            return maxId;
        }

        public void Insert(string name)
        {
            int newId = GetMaxId() + 1;
            lock (database)
            {
                // Sequence starts equal to the Id: with last Id 4, a new category gets Id 5 and
                // Sequence 5, and so sorts after categories whose Sequence is below 5.
                database.Insert(new TemplateCategory()
                {
                    Id = newId,
                    Name = name,
                    Sequence = newId
                });
            }
        }

        public void Update(int id, string name, int sequence)
        {
            // The category must exist, since GetItem returns null for an unknown Id and the
            // assignments would then throw; the new Sequence is written as given, with no check
            // against other categories.
            TemplateCategory category = GetItem(id);

            category.Name = name;
            category.Sequence = sequence;

            lock (database)
            {
                database.Update(category);
            }
        }

        /// <summary>
        /// Returns the first category with this Sequence, or null; if several share it, the one the
        /// query returns first is used.
        /// </summary>
        public TemplateCategory GetItemBySequence(int sequence)
        {
            lock (database)
            {
                return database.Table<TemplateCategory>().FirstOrDefault(x => x.Sequence == sequence);
            }
        }
    }
}
