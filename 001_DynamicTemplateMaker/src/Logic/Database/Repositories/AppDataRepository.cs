/*
 * Stores AppData rows in the SQLite connection that all repositories share, creating the table on
 * first construction. Every query and write locks that connection object, so calls from any
 * repository run one at a time. Insert builds a new row whose Id is one above what GetMaxId
 * reports. Update fetches the stored row by Id and copies the fields onto it.
 */
using System.Collections.Generic;
using System.Linq;
using SQLite;
using DynamicTemplateMaker.Logic.Database.Entities;

namespace DynamicTemplateMaker.Logic.Database.Repositories
{
    public class AppDataRepository : BaseRepository
    {
        public AppDataRepository()
        {
            lock (database)
            {
                // GetTableInfo lists the table's columns. An empty list means no AppData table
                // exists yet, so it is created while the lock is held.
                if (database.GetTableInfo("AppData").ToList().Count == 0)
                {
                    CreateTable();
                }
            }
        }

        public IEnumerable<AppData> GetItems()
        {
            lock (database)
            {
                return
                    (from i in database.Table<AppData>() select i).ToList();
            }
        }

        /// <summary>
        /// The SQL has no WHERE clause, so this returns every row, the same set as GetItems.
        /// </summary>
        public IEnumerable<AppData> GetItemsNotDone()
        {
            lock (database)
            {
                return
                    database.Query<AppData>(
                        "SELECT * FROM [AppData]");
            }
        }

        public AppData GetItem(int id)
        {
            lock (database)
            {
                return
                    database.Table<AppData>().FirstOrDefault(x => x.Id == id);
            }
        }

        /// <summary>
        /// Deletes by primary key and returns the number of rows removed, which is 0 if the Id
        /// isn't present.
        /// </summary>
        public int DeleteItem(int id)
        {
            lock (database)
            {
                return database.Delete<AppData>(id);
            }
        }

        /// <summary>
        /// Takes no lock of its own; the constructor calls it while already holding the connection
        /// lock.
        /// </summary>
        public void CreateTable()
        {
            database.CreateTable<AppData>();
        }

        public int Clear()
        {
            lock (database)
            {
                return database.DeleteAll<AppData>();
            }
        }

        public void DropTable()
        {
            lock (database)
            {
                database.DropTable<AppData>();
            }
        }

        public int GetMaxId()
        {
            lock (database)
            {
                // The table query has no ordering, so this takes whichever row it yields last. An
                // empty table gives 0.
                var item = (from i in database.Table<AppData>() select i).LastOrDefault();
                if (item != null)
                {
                    return item.Id;
                }
                else
                {
                    return 0;
                }
            }
        }

        public void Insert(AppData data)
        {
            // For example, if GetMaxId returns 4 the new row gets Id 5, and on an empty table it
            // gets 1. The Id on the passed object is ignored and is not written back to it.
            var maxId = this.GetMaxId();
            var id = maxId + 1;
            lock (database)
            {
                database.Insert(new AppData()
                {
                    Id = id,
                    Provider = data.Provider,
                    ProviderKey = data.ProviderKey,
                    Name = data.Name,
                    Email = data.Email,
                    AuthToken = data.AuthToken,
                    Code = data.Code,
                    IsVerified = data.IsVerified
                });
            }
        }

        public void Update(AppData data)
        {
            // If no row has data.Id, GetItem returns null and the assignments below throw
            // NullReferenceException.
            var dbData = this.GetItem(data.Id);
            dbData.AuthToken = data.AuthToken;
            dbData.Provider = data.Provider;
            dbData.ProviderKey = data.ProviderKey;
            dbData.Name = data.Name;
            dbData.Email = data.Email;
            dbData.Code = data.Code;
            dbData.IsVerified = data.IsVerified;
            lock (database)
            {
                database.Update(dbData);
            }
        }
    }
}
