// Plain stand-in for the ad SDK (not its code): ads are always ready, a video ends at once with the
// result that videoResult sets, an interstitial is only logged, and there is no SDK exit.
using System;
using UnityEngine;

public class ASCSDKInterface
{
    public static readonly ASCSDKInterface Instance = new ASCSDKInterface();

    public Action<CallBackStatus> OnVideoCallBack;

    /// <summary>What each video reports through OnVideoCallBack.</summary>
    public CallBackStatus videoResult = CallBackStatus.SUCCEED;

    public void Init()
    {
    }

    public bool GetVideoFlag()
    {
        return true;
    }

    public bool GetIntersFlag()
    {
        return true;
    }

    public void ShowVideo()
    {
        OnVideoCallBack?.Invoke(videoResult);
    }

    public void ShowInters(string placement)
    {
        Debug.Log("Interstitial shown: " + placement);
    }

    public bool IsSupportExit()
    {
        return false;
    }

    public void SDKExit()
    {
        Application.Quit();
    }
}
