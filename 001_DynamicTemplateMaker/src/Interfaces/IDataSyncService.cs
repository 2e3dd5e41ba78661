/*
 * Declares a contract that backs up SyncData asynchronously and restores it by provider key.
 */
using DynamicTemplateMaker.Logic;
using System.Threading.Tasks;

namespace DynamicTemplateMaker.Interfaces
{
    public interface IDataSyncService
    {
        Task Backup(SyncData data);

        Task<SyncData> Restore(string providerKey);
    }
}
