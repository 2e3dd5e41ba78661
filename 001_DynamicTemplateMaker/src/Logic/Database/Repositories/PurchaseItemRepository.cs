/*
 * Persists PurchaseItem rows in the shared SQLite connection, creating the table on first
 * construction. Each query or write locks the connection object. Insert stamps the caller's object
 * with GetMaxId plus one and stores that same object. Update copies six fields from the argument
 * onto the stored row that has the same Id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SQLite;
using DynamicTemplateMaker.Logic.Database.Entities;

namespace DynamicTemplateMaker.Logic.Database.Repositories
{
    public class PurchaseItemRepository : BaseRepository
    {
        public PurchaseItemRepository()
        {
            lock (database)
            {
                if(database.GetTableInfo("PurchaseItem").ToList().Count == 0)
                {
                    CreateTable();
                }
            }
        }

        public IEnumerable<PurchaseItem> GetItems()
        {
            lock (database)
            {
                // Exceptions still reach the caller, and the lock statement releases the
                // connection lock either way.
                try
                {
                    return
                       (from i in database.Table<PurchaseItem>() select i).ToList();
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }

        public IEnumerable<PurchaseItem> GetItemsNotDone()
        {
            lock (database)
            {
                // There is no WHERE clause, so all purchase rows are returned.
                return
                    database.Query<PurchaseItem>(
                        "SELECT * FROM [PurchaseItem]");
            }
        }

        public PurchaseItem GetItem(int id)
        {
            lock (database)
            {
                return
                    database.Table<PurchaseItem>().FirstOrDefault(x => x.Id == id);
            }
        }

        public int DeleteItem(int id)
        {
            lock (database)
            {
                return database.Delete<PurchaseItem>(id);
            }
        }

        /// <summary>
        /// The constructor calls this under its lock; it takes none of its own.
        /// </summary>
        public void CreateTable()
        {
            database.CreateTable<PurchaseItem>();
        }

        public void DropTable()
        {
            lock (database)
            {
                database.DropTable<PurchaseItem>();
            }
        }

        public int Clear()
        {
            lock (database)
            {
                return database.DeleteAll<PurchaseItem>();
            }
        }

        public int GetMaxId()
        {         
            var maxId = 0;
            lock (database)
            {
                // Uses the Id of the last row the unordered query yields, or 0 when there are no
                // rows.
                PurchaseItem item = (from i in database.Table<PurchaseItem>() select i).LastOrDefault();
                if (item != null)
                {
                    maxId = item.Id;
                }
            }

            return maxId;
        }

        public void Insert(PurchaseItem item)
        {
            var maxId = this.GetMaxId();
            var id = maxId + 1;
            // This changes the caller's object: after the call its Id holds the new value, for
            // example 6 when the last row had Id 5.
            item.Id = id;
            lock (database)
            {
                database.Insert(item);
            }
        }

        public void Update(PurchaseItem item)
        {
            // An unknown Id gives null here, and the copying below throws NullReferenceException.
            // Any field not copied keeps its stored value.
            var dbItem = this.GetItem(item.Id);
            dbItem.OrderId =item.OrderId;
            dbItem.PackageName=item.PackageName;
            dbItem.ProductId=item.ProductId;
            dbItem.PurchaseState=item.PurchaseState;
            dbItem.PurchaseTime=item.PurchaseTime;
            dbItem.PurchaseToken=item.PurchaseToken;
            lock (database)
            {
                database.Update(dbItem);
            }
        }
    }
}
