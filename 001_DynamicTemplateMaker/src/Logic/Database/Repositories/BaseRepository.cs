/*
 * Gives every repository the same SQLite connection, fetched once from the platform's ISQLite
 * dependency service and cached in a static field. The transaction methods run on that shared
 * connection, so a transaction spans work from any repository that uses it.
 */
using DynamicTemplateMaker.Interfaces;
using SQLite;
using Xamarin.Forms;

namespace DynamicTemplateMaker.Logic.Database.Repositories
{
    public class BaseRepository
    {
        /// <summary>
        /// Instance reference to the shared connection; derived repositories lock on this object.
        /// </summary>
        protected SQLiteConnection database;
        private static SQLiteConnection _connection;

        public BaseRepository()
        {
            this.database = connection;
        }

        public static SQLiteConnection connection
        {
            get
            {
                if (_connection == null)
                {
                    _connection = DependencyService.Get<ISQLite>().GetConnection();
                }
                return _connection;
            }
        }

        public void BeginTransaction()
        {
            this.database.BeginTransaction();
        }

        public void CommitTransaction()
        {
            this.database.Commit();
        }

        public void RollbackTransaction()
        {
            this.database.Rollback();
        }
    }
}
