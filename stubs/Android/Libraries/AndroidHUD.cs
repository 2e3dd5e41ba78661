// Stand-in for AndroidHUD (the progress/status overlay): nothing is drawn; showing a HUD prints
// "HUD: <message>", taking it away prints "HUD: dismissed". A timeout takes it away after that time.
using System;
using System.Threading.Tasks;
using Android;
using Android.Content;

namespace AndroidHUD
{
    public enum MaskType { None, Clear, Black }

    public class AndHUD
    {
        public static AndHUD Shared { get; } = new AndHUD();

        readonly object gate = new object();
        int count, shown; // HUDs shown so far; number of the one on screen, 0 when none

        public void Show(Context context, string status = null, int progress = -1, MaskType maskType = MaskType.Black, TimeSpan? timeout = null)
            => Open(status, timeout);

        public void ShowSuccess(Context context, string status = null, MaskType maskType = MaskType.Black, TimeSpan? timeout = null)
            => Open(status, timeout);

        public void Dismiss(Context context = null) => Close(0);

        void Open(string status, TimeSpan? timeout)
        {
            int number;
            lock (gate)
            {
                shown = number = ++count;
                Screen.Print("HUD: " + status);
            }
            if (timeout.HasValue)
                Task.Delay(timeout.Value).ContinueWith(_ => Close(number));
        }

        // Takes the HUD away: any HUD when number is 0, else only that one if it is still shown.
        void Close(int number)
        {
            lock (gate)
            {
                if (shown == 0 || (number != 0 && number != shown)) return;
                shown = 0;
                Screen.Print("HUD: dismissed");
            }
        }
    }
}
