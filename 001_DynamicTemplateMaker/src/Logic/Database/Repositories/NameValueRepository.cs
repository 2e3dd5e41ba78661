/*
 * Stores field-name and value pairs as NameValueData rows in the shared SQLite connection,
 * creating the table on first construction. Rows are looked up by Id or by FieldName, and every
 * call locks the connection object. Insert assigns GetMaxId plus one as the Id. Update loads the
 * row by Id and overwrites both fields.
 */
using System.Collections.Generic;
using System.Linq;
using SQLite;
using DynamicTemplateMaker.Logic.Database.Entities;

namespace DynamicTemplateMaker.Logic.Database.Repositories
{
    public class NameValueRepository : BaseRepository
    {
        public NameValueRepository()
        {
            lock (database)
            {
                // When GetTableInfo reports no columns, the NameValueData table is missing, so it
                // is created.
                if (database.GetTableInfo("NameValueData").ToList().Count == 0)
                {
                    CreateTable();
                }
            }
        }

        public IEnumerable<NameValueData> GetItems()
        {
            lock (database)
            {
                return (from i in database.Table<NameValueData>() select i).ToList();
            }
        }

        public NameValueData GetItem(int id)
        {
            lock (database)
            {
                return database.Table<NameValueData>().FirstOrDefault(x => x.Id == id);
            }
        }

        /// <summary>
        /// Insert doesn't check for an existing FieldName, so several rows can share one. This
        /// returns whichever match the query yields first, or null when none match.
        /// </summary>
        public NameValueData GetItemByFieldName(string fieldName)
        {
            lock (database)
            {
                return database.Table<NameValueData>().FirstOrDefault(x => x.FieldName == fieldName);
            }
        }

        public int DeleteItem(int id)
        {
            lock (database)
            {
                return database.Delete<NameValueData>(id);
            }
        }

        public void CreateTable()
        {
            database.CreateTable<NameValueData>();
        }

        public void DropTable()
        {
            lock (database)
            {
                database.DropTable<NameValueData>();
            }
        }

        public int Clear()
        {
            lock (database)
            {
                return database.DeleteAll<NameValueData>();
            }
        }

        public int GetMaxId()
        {
            var maxId = 0;
            lock (database)
            {
                // Takes the last row of an unordered query, or leaves 0 if the table is empty.
                NameValueData data = (from i in database.Table<NameValueData>() select i).LastOrDefault();
                if (data != null)
                {
                    maxId = data.Id;
                }
            }

            return maxId;
        }

        public void Insert(string fieldName, string fieldValue)
        {
            // For example, with the last row at Id 3, the new pair gets Id 4.
            var maxId = this.GetMaxId();
            var id = maxId + 1;
            lock (database)
            {
                database.Insert(new NameValueData() { Id = id, FieldName = fieldName, FieldValue = fieldValue });
            }
        }

        public void Update(int id, string fieldName, string fieldValue)
        {
            // GetItem returns null for an unknown Id, so the next line would throw
            // NullReferenceException.
            var data = this.GetItem(id);
            data.FieldName = fieldName;
            data.FieldValue = fieldValue;

            lock (database)
            {
                database.Update(data);
            }
        }
    }
}
