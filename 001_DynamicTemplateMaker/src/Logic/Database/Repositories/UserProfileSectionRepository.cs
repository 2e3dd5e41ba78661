/*
 * Keeps UserProfileSection rows, each a field name and a value, in the shared SQLite connection,
 * creating the table on first construction. Rows are looked up by Id or by FieldName under the
 * connection lock. Insert computes GetMaxId plus one inside the same lock as the write and stores
 * a new object built from the section. Update loads the row by Id and overwrites its field name
 * and value.
 */
using System.Collections.Generic;
using System.Linq;
using SQLite;
using DynamicTemplateMaker.Logic.Database.Entities;


namespace DynamicTemplateMaker.Logic.Database.Repositories
{
    /// <summary>
    /// With no access modifier, the class is internal to its assembly.
    /// </summary>
    class UserProfileSectionRepository : BaseRepository
    {
        public UserProfileSectionRepository()
        {
            lock (database)
            {
                // Empty column info means the table is missing, so it is created under the lock.
                if (database.GetTableInfo("UserProfileSection").ToList().Count == 0)
                {
                    CreateTable();
                }
            }
        }

        public IEnumerable<UserProfileSection> GetItems()
        {
            lock (database)
            {
                return
                    (from i in database.Table<UserProfileSection>() select i).ToList();
            }
        }

        public IEnumerable<UserProfileSection> GetItemsNotDone()
        {
            lock (database)
            {
                // Returns every row, because the SQL has no condition.
                return
                    database.Query<UserProfileSection>(
                        "SELECT * FROM [UserProfileSection]");
            }
        }

        public UserProfileSection GetItem(int id)
        {
            lock (database)
            {
                return
                    database.Table<UserProfileSection>().FirstOrDefault(x => x.Id == id);
            }
        }

        /// <summary>
        /// Returns the first row whose FieldName equals name, or null. Insert allows duplicate
        /// names, so any other rows with that name are ignored.
        /// </summary>
        public UserProfileSection GetItemByFieldName(string name)
        {
            lock (database)
            {
                return
                    database.Table<UserProfileSection>().FirstOrDefault(x => x.FieldName == name);
            }
        }


        public int DeleteItem(int id)
        {
            lock (database)
            {
                return database.Delete<UserProfileSection>(id);
            }
        }

        public void CreateTable()
        {
            database.CreateTable<UserProfileSection>();
        }

        public void DropTable()
        {
            lock (database)
            {
                database.DropTable<UserProfileSection>();
            }
        }

        public int Clear()
        {
            lock (database)
            {
                return database.DeleteAll<UserProfileSection>();
            }
        }

        public int GetMaxId()
        {
            var maxId = 0;
            lock (database)
            {
                UserProfileSection data = (from i in database.Table<UserProfileSection>() select i).LastOrDefault();
                if (data != null)
                {
                    maxId = data.Id;
                }
            }

            return maxId;
        }

        public void Insert(UserProfileSection section)
        {
            lock (database)
            {
                // Re-entering the lock inside GetMaxId is allowed, because C# locks are reentrant
                // for the thread that holds them.
                var maxId = this.GetMaxId();
                var id = maxId + 1;
                // The section's own Id is ignored. For example, a section passed with Id 0 is
                // stored as 8 when the last row has 7.
                database.Insert(new UserProfileSection() 
                { 
                    Id = id, 
                    FieldName = section.FieldName,
                    Value = section.Value });
            }
        }

        public void Update(UserProfileSection section)
        {
            // For an Id with no row, GetItem returns null and the next assignment throws.
            var data = this.GetItem(section.Id);
            data.FieldName = section.FieldName;
            data.Value = section.Value;

            lock (database)
            {
                database.Update(data);
            }
        }
    }

}
