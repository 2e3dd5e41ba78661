/*
 * Holds template sections in the TemplateSection table, each with a Name, Content and Sequence,
 * and the constructor creates that table if it is missing. Reads return sections ordered by
 * Sequence. Insert appends a section whose Id and Sequence are both one above the last row's Id,
 * and Update rewrites name, content and position together. AddColumn extends the table at run time
 * with a raw ALTER TABLE statement. Database calls lock the inherited database object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DynamicTemplateMaker.Logic.Database.Entities;

namespace DynamicTemplateMaker.Logic.Database.Repositories
{
    internal class TemplateSectionRepository : BaseRepository
    {
        public TemplateSectionRepository()
        {
            lock (database)
            {
                if (database.GetTableInfo("TemplateSection").ToList().Count == 0)
                    CreateTable();
            }
        }

        public IEnumerable<TemplateSection> GetItems()
        {
            lock (database)
            {
                // Sections in Sequence order, ascending.
                return (from i in database.Table<TemplateSection>() select i).OrderBy(x => x.Sequence).ToList();
            }
        }

        public IEnumerable<TemplateSection> GetItemsNotDone()
        {
            lock (database)
            {

                return database.Query<TemplateSection>("SELECT * FROM [TemplateSection]");
            }
        }

        /// <summary>
        /// The catch rethrows unchanged, so errors from the lookup reach the caller as they are; an
        /// unknown Id yields null.
        /// </summary>
        public TemplateSection GetItem(int id)
        {
            try
            {
                lock (database)
                {
                    return database.Table<TemplateSection>().FirstOrDefault(x => x.Id == id);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public int DeleteItem(int id)
        {
            lock (database)
            {
                return database.Delete<TemplateSection>(id);
            }
        }

        public int Clear()
        {
            lock (database)
            {
                return database.DeleteAll<TemplateSection>();
            }
        }

        public void DropTable()
        {
            lock (database)
            {
                database.DropTable<TemplateSection>();
            }
        }

        public int AddColumn(string name, string type)
        {
            try
            {
                if (type != null && (type.Contains(";") || type.Contains("--") || type.Contains("/*")))
                    return 0;

                lock (database)
                {
                    // Each ']' in the name is doubled so the name stays inside the bracketed
                    // identifier, e.g. a]b becomes [a]]b]; type is appended as given, and a null
                    // type adds nothing after the name.
                    database.Query<TemplateSection>("ALTER TABLE TemplateSection ADD COLUMN [" + name.Replace("]", "]]") + "] " + type + ";");
                    return 1;

                }
            }
            catch (Exception)
            {
                return 0;

            }
        }

        public void CreateTable()
        {
            // Takes no lock itself; the constructor calls it while holding the lock.
            database.CreateTable<TemplateSection>();
        }


        /// <summary>
        /// Id of the last row the table query returns, or 0 for an empty table.
        /// </summary>
        public int GetMaxId()
        {
            int maxId = 0;
            lock (database)
            {
                TemplateSection section = database.Table<TemplateSection>().LastOrDefault();

                if (section != null)
                {
                    maxId = section.Id;
                }
            }

            return maxId;
        }

        public void Insert(string name, string content)
        {
            lock (database)
            {
                int newId = GetMaxId() + 1;
                // Example: after sections with Ids 1 to 3, a new section gets Id 4 and Sequence 4.
                database.Insert(new TemplateSection()
                {
                    Id = newId,
                    Content = content,
                    Name = name,
                    Sequence = newId
                });
            }
        }

        public void Update(int id, string name, string content, int sequence)
        {
            // The section must exist, otherwise GetItem returns null and the assignments throw;
            // name, content and sequence are all replaced at once.
            TemplateSection item = GetItem(id);
            item.Name = name;

            item.Content = content;
            item.Sequence = sequence;


            lock (database)
            {
                database.Update(item);
            }
        }

        /// <summary>
        /// Returns the first section with this Sequence, or null; Insert and Update do not keep
        /// Sequence values distinct.
        /// </summary>
        public TemplateSection GetItemBySequence(int sequence)
        {
            lock (database)
            {
                return database.Table<TemplateSection>().FirstOrDefault(x => x.Sequence == sequence);
            }
        }
    }
}
