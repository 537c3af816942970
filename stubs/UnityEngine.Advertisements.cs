// Stand-in for Unity Ads (namespace UnityEngine.Advertisements): no ad network here. A blank ad is
// always ready; showing it prints a line and reports Finished.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        public static bool IsReady()
        {
            return true;
        }

        public static void Show(ShowOptions showOptions)
        {
            Console.WriteLine("(Unity Ads showed a blank ad)");
            showOptions.resultCallback?.Invoke(ShowResult.Finished);
        }
    }
}
