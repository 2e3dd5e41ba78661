/*
 * Declares a contract that supplies a SQLite connection and restores defaults.
 */
using SQLite;

namespace DynamicTemplateMaker.Interfaces
{
	public interface ISQLite
	{
		SQLiteConnection GetConnection();
		
		void RestoreDefaults();
	}
}
