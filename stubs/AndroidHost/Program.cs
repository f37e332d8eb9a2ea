// Stands in for Android's launcher and screen: starts the app's MainActivity (create, start, resume; an argument is the
// link it is opened with), runs the main thread, prints each page the app shows and each dialog; each line typed
// answers the next dialog. Ends on Ctrl+C or at the end of input. The controllers of the settings are around the phone
// meanwhile: BluFi ones within Bluetooth reach (BLUFI_CONTROLLERS) and one in soft-AP setup mode (SOFTAP_CONTROLLER).
using System;
using System.Threading;
using Android.Host;
using Android.OS;
using Elnorex.Mobile.Droid.Blufi;
using Elnorex.SoftAp;

namespace AndroidHost
{
    static class Program
    {
        const string MainActivity = "Elnorex.Mobile.Droid.MainActivity, Elnorex.Mobile.Droid";

        static int Main(string[] args)
        {
            var activityType = Type.GetType(MainActivity);
            if (activityType == null)
            {
                Console.Error.WriteLine($"{MainActivity} is not built.");
                return 1;
            }

            using (var stop = new CancellationTokenSource())
            {
                Console.CancelKeyPress += (sender, e) =>
                {
                    e.Cancel = true;
                    stop.Cancel();
                };
                BlufiController.PlaceFromEnvironment();
                SoftApController softAp = null;
                try
                {
                    softAp = SoftApController.PlaceFromEnvironment();
                    AndroidHostRuntime.Start(activityType, args.Length > 0 ? args[0] : null);
                    var mainThread = new Handler(Looper.MainLooper);
                    new Thread(() =>
                    {
                        string line;
                        while ((line = Console.ReadLine()) != null)
                        {
                            AndroidHostRuntime.Answers.Enqueue(line);
                            mainThread.PostDelayed(() => AndroidHostRuntime.CurrentActivity?.OnUserInteraction(), 0);
                        }
                        stop.Cancel();
                    }) { IsBackground = true }.Start();
                    AndroidHostRuntime.Run(stop.Token);
                }
                catch (Exception e)
                {
                    AndroidHostRuntime.Print("[crash] " + e);
                    return 1;
                }
                finally
                {
                    softAp?.Dispose();
                }
            }
            return 0;
        }
    }
}
