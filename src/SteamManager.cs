using System;
using System.IO;
using Steamworks;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Declared here so the hook below can carry this attribute.
/// </summary>
class MonoPInvokeCallbackAttribute : Attribute { }

public class SteamManager : MonoBehaviour
{
    private const uint SteamAppId = 0u;

    private bool m_bInitialized = false;

    private static SteamManager m_SteamManager = null;

    #region Debug text

    [MonoPInvokeCallback]
    private static void SteamAPIDebugTextHook(int nSeverity, System.Text.StringBuilder pchDebugText)
    {
    }

    #endregion
    // Warning hook for output

    SteamAPIWarningMessageHook_t SteamAPIWarningMessageHook;

    void Awake()
    {
        // Only the first instance survives. Later copies destroy their whole game object,
        // including any other components on it.
        if (m_SteamManager != null)
        {
            Destroy(this.gameObject);
            return;
        }

        m_SteamManager = this;

        DontDestroyOnLoad(this.gameObject);

        // These checks throw before Init so a mismatched native library fails right away.
        if (!Packsize.Test())
        {
            throw new System.Exception("Packsize is wrong! You are likely using a Linux/OSX build on Windows or vice versa.");
        }

        if (!DllCheck.Test())
        {
            throw new System.Exception("DllCheck returned false.");
        }

        try
        {
            m_bInitialized = SteamAPI.Init();
        }
        catch (DllNotFoundException)
        {
            // We catch this exception here, as it will be the first occurrence of it.
            Application.Quit();
            return;
        }

        // Application.Quit does not end the frame, so the return keeps the rest of Awake from
        // running.
        if (!m_bInitialized)
        {
            Application.Quit();
            return;
        }

        // Holding the delegate in a field keeps it alive while native code holds the pointer.
        SteamAPIWarningMessageHook = new SteamAPIWarningMessageHook_t(SteamAPIDebugTextHook);
        SteamClient.SetWarningMessageHook(SteamAPIWarningMessageHook);

        // DRM

        if (GameGlobal.ActiveDRM && !Application.isEditor)
        {
            AppId_t appId = new AppId_t(SteamAppId);

            // When this file is present, deletion is attempted and the app quits either way. A
            // failed delete is ignored.
            if (File.Exists("steam_appid.txt"))
            {
                try
                {
                    File.Delete(@"steam_appid.txt");
                }
                catch (Exception)
                {
                }
                Application.Quit();
                return;
            }

            // Verify Steam ownership

            if (!SteamApps.BIsSubscribedApp(appId))
            {
                Application.Quit();
                return;
            }

            SteamAPI.RestartAppIfNecessary(appId);
        }
    }    

    // This should only ever get called on first load and after an Assembly reload, You should never Disable the Steamworks Manager yourself.
    void OnEnable()
    {
        if (m_SteamManager == null)
        {
            m_SteamManager = this;
        }

        if (!m_bInitialized)
        {
            return;
        }

        if (SteamAPIWarningMessageHook == null)
        {
            // Set up our callback to receive warning messages from Steam.
            // You must launch with "-debug_steamapi" in the launch args to receive warnings.
            SteamAPIWarningMessageHook = new SteamAPIWarningMessageHook_t(SteamAPIDebugTextHook);
            SteamClient.SetWarningMessageHook(SteamAPIWarningMessageHook);
        }
    }

    // OnApplicationQuit gets called too early to shutdown the SteamAPI.
    // Because the SteamManager should be persistent and never disabled or destroyed we can shutdown the SteamAPI here.
    // Thus it is not recommended to perform any Steamworks work in other OnDestroy functions as the order of execution can not be garenteed upon Shutdown. Prefer OnDisable().
    void OnDestroy()
    {
        if (!m_bInitialized)
        {
            return;
        }

        SteamAPI.Shutdown();
    }

    /// <summary>
    /// Steam callbacks are delivered only while RunCallbacks is pumped each frame.
    /// </summary>
    void Update()
    {
        if (!m_bInitialized)
        {
            return;
        }

        // Run Steam client callbacks
        SteamAPI.RunCallbacks();
    }
}
