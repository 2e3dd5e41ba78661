/*
 * Reports whether the user is logged in by reading the AppData row with the highest Id and
 * checking IsVerified.
 */
using DynamicTemplateMaker.Logic.Database.Entities;
using DynamicTemplateMaker.Logic.Database.Repositories;

namespace DynamicTemplateMaker.Logic
{
    public class AppAuth
    {
        public static bool IsLoggedIn
        {
            get
            {
                var appData = Get();
                if (appData != null && appData.IsVerified)
                {
                    return true;
                }
                return false;
            }
        }
        public static AppData Get()
        {
            var repo = new AppDataRepository();
            // The newest row stands for the current state; older rows are ignored.
            var maxId = repo.GetMaxId();
            return repo.GetItem(maxId);
        }
    }
}
