// Stand-ins for the outside packages the game uses: the on-screen joystick, the rate-us dialog and the two ad services.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityStandardAssets.CrossPlatformInput
{
    // The on-screen joystick (Standard Assets' mobile control rig): only whether the stick shows.
    public class MobileControlRig : MonoBehaviour
    {
        public bool StickShown = true;
        public void ShowStick(bool show) { StickShown = show; }
    }

    // Standard Assets' cross-platform input: the axes the host holds (the joystick).
    public static class CrossPlatformInputManager
    {
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        public static float GetAxis(string name) { return axes.TryGetValue(name, out float v) ? v : 0f; }
        public static void SetAxis(string name, float value) { axes[name] = value; }
    }
}

namespace AppAdvisory.VSRATE
{
    // AppAdvisory's rate-us dialog: prints that it was shown.
    public static class RateUsManager
    {
        public static void ShowRateUsMessage() { Console.WriteLine("[rate-us] shown"); }
    }
}

// The interstitial ad service: prints that an ad was shown.
public class GMHZ_Show
{
    static GMHZ_Show instance;
    public static GMHZ_Show Instance { get { return instance ?? (instance = new GMHZ_Show()); } }
    public bool show_on_timer;
    public void ShowNow() { Console.WriteLine("[ad] interstitial shown"); }
}

// The rewarded ad service: prints that an ad was shown, then reports it watched to the end.
public class MIBEVO_Show
{
    static MIBEVO_Show instance;
    public static MIBEVO_Show Instance { get { return instance ?? (instance = new MIBEVO_Show()); } }
    public static bool IncentivizedAvailable = true;
    public static event Action IncentivizedComplited;

    public void ShowIncentivized()
    {
        Console.WriteLine("[ad] rewarded shown");
        IncentivizedComplited?.Invoke();
    }
}
