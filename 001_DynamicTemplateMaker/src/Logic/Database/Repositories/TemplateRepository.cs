/*
 * Keeps templates, each with an Id and a Name, in the Template table, and the constructor creates
 * that table when it is missing. Reads return rows unsorted. Insert numbers a new template one
 * above the last row's Id, and Update renames an existing template. Every database call is made
 * under a lock on the inherited database object.
 */
using System.Collections.Generic;
using System.Linq;
using DynamicTemplateMaker.Logic.Database.Entities;

namespace DynamicTemplateMaker.Logic.Database.Repositories
{
    internal class TemplateRepository : BaseRepository
    {
        public TemplateRepository()
        {
            lock (database)
            {
                // No column info means no table yet, so it is created under the lock.
                if (database.GetTableInfo("Template").ToList().Count == 0)
                    CreateTable();
            }
        }

        public IEnumerable<Template> GetItems()
        {
            lock (database)
            {
                // Unlike the category and section lists, no ordering is applied here.
                return (from i in database.Table<Template>() select i).ToList();
            }
        }

        public IEnumerable<Template> GetItemsNotDone()
        {
            lock (database)
            {
                // Raw SQL over the whole table, without a filter.
                return database.Query<Template>("SELECT * FROM [Template]");
            }
        }

        public Template GetItem(int id)
        {
            lock (database)
            {
                return database.Table<Template>().FirstOrDefault(x => x.Id == id);
            }
        }

        public int DeleteItem(int id)
        {
            lock (database)
            {
                return database.Delete<Template>(id);
            }
        }

        public void CreateTable()
        {
            database.CreateTable<Template>();
        }

        public int Clear()
        {
            lock (database)
            {
                return database.DeleteAll<Template>();
            }
        }

        public void DropTable()
        {
            lock (database)
            {
                database.DropTable<Template>();
            }
        }

        /// <summary>
        /// Id of the last row the table query returns, or 0 when there are no templates.
        /// </summary>
        public int GetMaxId()
        {
            int maxId = 0;
            lock (database)
            {
                Template template = database.Table<Template>().LastOrDefault();
                if (template != null)
                {
                    maxId = template.Id;
                }
            }

            return maxId;
        }

        public void Insert(string name)
        {
            lock (database)
            {
                // Computing the Id inside the lock keeps two simultaneous inserts from colliding on
                // the same Id.
                int newId = GetMaxId() + 1;
                // In an empty table the first template gets Id 1.
                database.Insert(new Template()
                {
                    Id = newId,
                    Name = name
                });
            }
        }

        public void Update(int id, string name)
        {
            // The template must exist: GetItem returns null for an unknown Id, and setting Name
            // would then throw.
            Template template = GetItem(id);

            template.Name = name;


            lock (database)
            {
                database.Update(template);
            }
        }
    }
}
