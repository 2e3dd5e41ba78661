/*
 * Stores application usage statistics (proposal count, last usage date, profile completeness) in
 * the AppStatistics table, and the constructor creates that table if it does not exist. Every call
 * locks the inherited database object around its database work. New rows get an Id one above the
 * Id that GetMaxId reports. GetProposalCount reads the row that GetMaxId picks, so statistics are
 * read from that single row.
 */
using System.Collections.Generic;
using System.Linq;
using DynamicTemplateMaker.Logic.Database.Entities;

namespace DynamicTemplateMaker.Logic.Database.Repositories
{
    internal class AppStatisticsRepository : BaseRepository
    {
        public AppStatisticsRepository()
        {
            lock (database)
            {
                // An empty column list from GetTableInfo means the table is absent, so it is
                // created once; an existing table is left unchanged.
                if (database.GetTableInfo("AppStatistics").ToList().Count == 0)
                    CreateTable();
            }
        }

        public IEnumerable<AppStatistics> GetItems()
        {
            lock (database)
            {
                return (from i in database.Table<AppStatistics>() select i).ToList();
            }
        }

        /// <summary>
        /// Returns every row through raw SQL, without a filter and without sorting.
        /// </summary>
        public IEnumerable<AppStatistics> GetItemsNotDone()
        {
            lock (database)
            {
                return database.Query<AppStatistics>("SELECT * FROM [AppStatistics]");
            }
        }

        public AppStatistics GetItem(int id)
        {
            lock (database)
            {
                return database.Table<AppStatistics>().FirstOrDefault(x => x.Id == id);
            }
        }

        public int DeleteItem(int id)
        {
            lock (database)
            {
                // Deletes the row whose primary key equals id and returns the number of rows the
                // library reports removed, 0 when none matched.
                return database.Delete<AppStatistics>(id);
            }
        }

        public void CreateTable()
        {
            database.CreateTable<AppStatistics>();
        }

        public int Clear()
        {
            lock (database)
            {
                return database.DeleteAll<AppStatistics>();
            }
        }

        public void DropTable()
        {
            lock (database)
            {
                database.DropTable<AppStatistics>();
            }
        }

        /// <summary>
        /// Takes the Id of the last row the table query yields, or 0 when the table is empty;
        /// Insert adds 1, so the first row gets Id 1.
        /// </summary>
        public int GetMaxId()
        {
            int maxId = 0;
            lock (database)
            {
                AppStatistics item = database.Table<AppStatistics>().LastOrDefault();
                if (item != null)
                {
                    maxId = item.Id;
                }
            }

            return maxId;
        }

        public void Insert(AppStatistics appStats)
        {
            int newId = GetMaxId() + 1;
            lock (database)
            {
                // Only the three statistic fields are copied into a fresh object, so any Id on the
                // caller's object is replaced by newId.
                database.Insert(new AppStatistics()
                {
                    Id = newId,
                    ProposalCount = appStats.ProposalCount,
                    LastUsageDate = appStats.LastUsageDate,
                    ProfileCompleteness = appStats.ProfileCompleteness
                });
            }
        }

        public void Update(AppStatistics appStats)
        {
            // The row must already exist: for an unknown Id GetItem returns null and the
            // assignments below throw.
            AppStatistics item = GetItem(appStats.Id);
            item.ProposalCount = appStats.ProposalCount;
            item.LastUsageDate = appStats.LastUsageDate;
            item.ProfileCompleteness = appStats.ProfileCompleteness;


            lock (database)
            {
                database.Update(item);
            }
        }

        /// <summary>
        /// Example: with rows Id 1 and 2, GetMaxId gives 2 and that row's ProposalCount is
        /// returned; an empty table gives 0 without looking up Id 0.
        /// </summary>
        public int GetProposalCount()
        {
            int id = GetMaxId();
            if (id == 0)
                return 0;
            else
                return GetItem(id).ProposalCount;
        }
    }
}
