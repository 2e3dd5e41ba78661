/*
 * Appends timestamped lines as LogItem rows in the shared SQLite connection, but only when the
 * "logging-enabled" config key converts to true; otherwise Insert does nothing. The constructor
 * creates the table if needed and reads that flag once, so each instance keeps the value it saw at
 * construction. Insert works out the Id as GetMaxId plus one inside the same lock as the write.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SQLite;
using DynamicTemplateMaker.Logic.Database.Entities;

namespace DynamicTemplateMaker.Logic.Database.Repositories
{
    public class LogItemRepository : BaseRepository
    {
        /// <summary>
        /// Set once in the constructor and checked on every Insert call.
        /// </summary>
        bool logEnabled = false;
        public LogItemRepository()
        {
            lock (database)
            {
                if(database.GetTableInfo("LogItem").ToList().Count == 0)
                {
                    CreateTable();
                }
            }
            // If the value is a string, Convert.ToBoolean accepts "true" or "false" in any case
            // and throws FormatException for any other text.
            logEnabled = Convert.ToBoolean(ConfigReader.Keys["logging-enabled"]);
        }

        public IEnumerable<LogItem> GetItems()
        {
            lock (database)
            {
                return
                    (from i in database.Table<LogItem>() select i).ToList();
            }
        }

        public IEnumerable<LogItem> GetItemsNotDone()
        {
            lock (database)
            {                
                // The SQL is unfiltered, so every log row is returned.
                return 
                    database.Query<LogItem>(
                        "SELECT * FROM [LogItem]");
            }
        }

        public LogItem GetItem(int id)
        {
            lock (database)
            {                
                return 
                    database.Table<LogItem>().FirstOrDefault(x => x.Id == id);
            }
        }

        public int DeleteItem(int id)
        {
            lock (database)
            {
                return database.Delete<LogItem>(id);
            }
        }

        public void CreateTable()
        {
            database.CreateTable<LogItem>();
        }

        public void DropTable()
        {
            lock (database)
            {
                database.DropTable<LogItem>();
            }
        }

        public int Clear()
        {
            lock (database)
            {
                return database.DeleteAll<LogItem>();
            }
        }

        public int GetMaxId()
        {            
            var maxId = 0;
            lock (database)
            {
                LogItem item = (from i in database.Table<LogItem>() select i).LastOrDefault();
                if (item != null)
                {
                    maxId = item.Id;
                }
            }

            return maxId;
        }

        public void Insert(string content)
        {
            if (this.logEnabled)
            {
                lock (database)
                {
                    // Monitor locks are reentrant, so GetMaxId taking the same lock again doesn't
                    // block here.
                    var maxId = this.GetMaxId();
                    var id = maxId + 1;

                    database.Insert(new LogItem()
                    {
                        Id = id,
                        Content = string.Format("{0:ddd, MMM d, yyyy} ", DateTime.Now) + string.Format("{0:T} - ", DateTime.Now) + content
                    });
                }
            }
        }

        public void Update(int id, string content)
        {
            var item = this.GetItem(id);
            // The content is stored as given, without the timestamp prefix that Insert adds. An
            // unknown Id makes GetItem return null, and this line then throws.
            item.Content = content;

            lock (database)
            {
                database.Update(item);
            }
        }
    }
}
