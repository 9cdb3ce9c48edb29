// Stand-in for Unity Ads (UnityEngine.Advertisements), which can't be had here: always initialized and ready;
// a show prints what it would show and reports Finished, unless a test has set another result for the next show.
using System;

namespace UnityEngine.Advertisements;

public enum ShowResult { Failed, Skipped, Finished }

public class ShowOptions
{
    public Action<ShowResult> resultCallback;
}

public static class Advertisement
{
    // Set by a test only.
    public static ShowResult NextResult = ShowResult.Finished;

    public static bool isInitialized => true;

    public static bool IsReady(string placementId = null) => true;

    public static void Show() => Show("video", null);

    public static void Show(string placementId, ShowOptions options)
    {
        Debug.Log("Ad shown: " + placementId);
        var result = NextResult;
        NextResult = ShowResult.Finished;
        options?.resultCallback(result);
    }
}
