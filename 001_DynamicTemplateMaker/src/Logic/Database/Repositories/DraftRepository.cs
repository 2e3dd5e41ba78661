/*
 * Keeps Draft rows, each a name and content, in the shared SQLite connection, creating the table
 * when the repository is first constructed. Reads, deletes and writes each lock the connection
 * object. Insert picks its Id as GetMaxId plus one. Update loads the row by Id before overwriting
 * its name and content.
 */
using DynamicTemplateMaker.Logic.Database.Entities;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DynamicTemplateMaker.Logic.Database.Repositories
{
    public class DraftRepository : BaseRepository
    {
        public DraftRepository()
        {
            lock (database)
            {
                // An empty column list from GetTableInfo means the Draft table doesn't exist yet.
                if (database.GetTableInfo("Draft").ToList().Count == 0)
                {
                    CreateTable();
                }

            }
        }

        public IEnumerable<Draft> GetItems()
        {
            lock (database)
            {                
                return
                    (from i in database.Table<Draft>() select i).ToList();
            }
        }

        public IEnumerable<Draft> GetItemsNotDone()
        {
            lock (database)
            {                
                // There is no filter in this SQL, so all drafts come back, as they do from
                // GetItems.
                return
                    database.Query<Draft>(
                        "SELECT * FROM [Draft]");
            }
        }

        public Draft GetItem(int id)
        {
            lock (database)
            {                
                return
                    database.Table<Draft>().FirstOrDefault(x => x.Id == id);
            }
        }

        public int DeleteItem(int id)
        {
            lock (database)
            {
                return database.Delete<Draft>(id);
            }
        }

        /// <summary>
        /// No lock here; the constructor already holds it when it calls this.
        /// </summary>
        public void CreateTable()
        {
            database.CreateTable<Draft>();
        }

        public void DropTable()
        {
            lock (database)
            {
                database.DropTable<Draft>();
            }
        }

        public int Clear()
        {
            lock (database)
            {
                return database.DeleteAll<Draft>();
            }
        }

        public int GetMaxId()
        {
            var maxId = 0;
            lock (database)
            {                
                // Takes the Id of whichever row the unordered query returns last; it stays 0 for
                // an empty table.
                Draft item = (from i in database.Table<Draft>() select i).LastOrDefault();
                if (item != null)
                {
                    maxId = item.Id;
                }
            }

            return maxId;
        }

        public void Insert(String name, String content)
        {
            // For example, a last Id of 9 gives the new draft Id 10.
            var maxId = GetMaxId();
            var id = maxId + 1;

            lock (database)
            {
                database.Insert(new Draft() { Id = id, Name = name, Content = content });
            }
        }

        public void Update(int id, String name, String content)
        {
            // A missing Id makes GetItem return null, and setting Name then throws
            // NullReferenceException.
            var item = this.GetItem(id);
            item.Name = name;
            item.Content = content;

            lock (database)
            {
                database.Update(item);
            }
        }
    }
}
