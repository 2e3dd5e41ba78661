// The start: plays Android's part for the app on this machine, and no more. It takes the device folder
// (argument, default ./device) as the app's home ($HOME), creates the head's MainApplication and
// MainActivity and runs their lifecycle as Android does, so the app shows its home page. It keeps the
// app open until standard input closes, then stops the activity and ends the application.
using System;
using System.IO;
using Android.Runtime;
using DynamicTemplateMaker.Droid;

var device = Path.GetFullPath(args.Length > 0 ? args[0] : "device");
Directory.CreateDirectory(device);
// The app keeps its files under $HOME (Environment.SpecialFolder.Personal is $HOME/Documents on .NET).
Environment.SetEnvironmentVariable("HOME", device);

var application = new MainApplication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
application.OnCreate();
var activity = new MainActivity();
activity.PerformCreate(null);
activity.PerformStart();
activity.PerformResume();

Console.In.ReadToEnd();

activity.PerformPause();
activity.PerformStop();
activity.PerformDestroy();
application.OnTerminate();
