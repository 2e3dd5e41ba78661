using Android.App;
using Android.Content.Res;
using Android.Widget;
using DynamicTemplateMaker.Interfaces;
using SQLite;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using DynamicTemplateMaker.Logic.Database.Entities;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms;

[assembly: Dependency(typeof(DynamicTemplateMaker.Droid.SQLite_Android))]
namespace DynamicTemplateMaker.Droid
{
    /// <summary>
    /// Assets are read-only, so the bundled DTMSQLite.db3 is copied into the Personal folder before
    /// SQLite opens it for writing.
    /// </summary>
    public class SQLite_Android : ISQLite
    {
        public SQLite_Android() { }
        public SQLiteConnection GetConnection()
        {
            var sqliteFilename = "DTMSQLite.db3";
            var documentsPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            var path = System.IO.Path.Combine(documentsPath, sqliteFilename);
            // Copies only when no copy exists, so user changes survive later connections.
            if (!System.IO.File.Exists(path))
            {
                using var s = Android.App.Application.Context.Assets.Open(sqliteFilename);
                // writes the asset stream out to the private directory
                using (System.IO.FileStream dest = System.IO.File.Create(path))
                    s.CopyTo(dest);
            }
            // opens connection
            return new SQLiteConnection(path, storeDateTimeAsTicks: false);
        }
        /// <summary>
        /// Writes the bundled database over the user's, which discards all saved changes. The file
        /// is kept, so the open connection reads the bundled content and can still write.
        /// </summary>
        public void RestoreDefaults()
        {
            var sqliteFilename = "DTMSQLite.db3";
            var documentsPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            var path = System.IO.Path.Combine(documentsPath, sqliteFilename);
            using var s = Android.App.Application.Context.Assets.Open(sqliteFilename);
            using (System.IO.FileStream dest = System.IO.File.Create(path))
                s.CopyTo(dest);

        }
    }
}
