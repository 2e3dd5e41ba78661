/*
 * Provides Android device helpers: a progress HUD, short toasts, and saving a generated document
 * to storage and offering to open it. SaveTextAsync does the save-and-open work only if write
 * permission is already granted. Otherwise CheckPermissions shows a rationale toast when Android
 * asks for one, stores the file name, content type and stream in the shared PrintData holder, and
 * requests the permission with request code 0. The save writes the stream's bytes into a
 * PrintOutput folder, replacing any file of the same name, and then launches a chooser to view the
 * file.
 */
using System;
using System.Linq;

using DynamicTemplateMaker.Interfaces;
using Android;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidHUD;
using System.IO;
using Java.IO;
using File = Java.IO.File;

using Xamarin.Forms;
using Android.Support.V4.Content;

[assembly: Dependency(typeof(DynamicTemplateMaker.Droid.DeviceFunction_Droid))]
namespace DynamicTemplateMaker.Droid
{
    class DeviceFunction_Droid : IDeviceFunction
    {

        /// <summary>
        /// Request code for the permission request, which Android passes back with the permission
        /// result so the result can be matched to this request.
        /// </summary>
        private const int RequestWriteAccessId = 0;
       
            public void DismissHUD()
            {
                AndroidHUD.AndHUD.Shared.Dismiss();
            }

            public void ShowHUD(string message)
            {
                AndroidHUD.AndHUD.Shared.Show(MainActivitySingleton.AppActivity, message);
            }

        /// <summary>
        /// Despite the name, this runs synchronously. When permission still has to be requested, it
        /// returns without saving anything.
        /// </summary>
        public void SaveTextAsync(string fileName, string contentType, MemoryStream s)
        {
            CheckPermissions(fileName, contentType, s,()=> {

                string downloadsPath;
                // Uses the emulated external storage root when there is one, otherwise the app's
                // documents folder.
                if (Android.OS.Environment.IsExternalStorageEmulated)
                {
                    downloadsPath = Android.OS.Environment.ExternalStorageDirectory.ToString();
                }
                else
                {
                    downloadsPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments);
                }
                File directory = new File(downloadsPath + "/PrintOutput");

                // Mkdir returns false without throwing if the folder already exists, so repeated
                // saves reuse the same folder.
                directory.Mkdir();

                File file = new File(directory, fileName);
                if (file.Exists())
                    file.Delete();

                FileOutputStream outs = null;
                try
                {
                    outs = new FileOutputStream(file);
                    outs.Write(s.ToArray());
                    outs.Flush();
                }
                catch (Exception e)
                {
                    // A file that could not be written is not opened; the user is told instead.
                    MakeToast("The file could not be saved: " + e.Message);
                    return;
                }
                finally
                {
                    // Closes the stream on both the success and the failure path. The null check
                    // covers a failure inside the FileOutputStream constructor.
                    outs?.Close();
                }

                if (file.Exists())
                {
                    Android.Net.Uri path = Android.Net.Uri.FromFile(file);
                    path = FileProvider.GetUriForFile(MainActivitySingleton.AppActivity.ApplicationContext,"com.quickproposal.launcher.fileprovider",file);
                    string extension = Android.Webkit.MimeTypeMap.GetFileExtensionFromUrl(Android.Net.Uri.FromFile(file).ToString());
                    string mimeType = Android.Webkit.MimeTypeMap.Singleton.GetMimeTypeFromExtension(extension);
                    Intent intent = new Intent(Intent.ActionView);
                    intent.SetDataAndType(path, mimeType);
                    // Grants the chosen viewer read access to the content URI, which it could not
                    // open otherwise.
                    intent.AddFlags(ActivityFlags.GrantReadUriPermission);
                    Xamarin.Forms.Forms.Context.StartActivity(Intent.CreateChooser(intent, "Choose App"));
                }
            });

           
        }

        readonly string[] PermissionWriteAccess = {
            Manifest.Permission.WriteExternalStorage
        };

        void CheckPermissions(string fileName, string contentType, MemoryStream s, Action callback)
        {
            if (Android.Support.V4.Content.ContextCompat.CheckSelfPermission(MainActivitySingleton.AppActivity, Manifest.Permission.WriteExternalStorage) != Android.Content.PM.Permission.Granted)
            {
                //when permission is not granted
                if (Android.Support.V4.App.ActivityCompat.ShouldShowRequestPermissionRationale(MainActivitySingleton.AppActivity, Manifest.Permission.WriteExternalStorage))
                {
                    Android.Widget.Toast.MakeText(MainActivitySingleton.AppActivity.ApplicationContext, "Write access to external storage is required to create word or pdf file.", Android.Widget.ToastLength.Short).Show();
                  
                }
                // These values stay available after this method returns. The callback itself is
                // not stored.
                PrintData.FileName = fileName;
                PrintData.ContentType = contentType;
                PrintData.FileMemoryStream = s;
                Android.Support.V4.App.ActivityCompat.RequestPermissions(MainActivitySingleton.AppActivity, PermissionWriteAccess, RequestWriteAccessId);
            }
            else
            {
                //permission is already granted
                //call the callback
                callback();
            }

            
        }



        public void MakeToast(string message)
        {
            Android.Widget.Toast.MakeText(MainActivitySingleton.AppActivity.ApplicationContext, message, Android.Widget.ToastLength.Short).Show();
        }
    }
}
