// Stand-in for the Wwise sound engine's Unity bindings (AkSoundEngine): no sound is played; posted
// events, states, switches and RTPC values are recorded for a host to read, and events are printed.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum AkCallbackType : uint { AK_EndOfEvent = 1 }

public enum AKRESULT { AK_Success = 1 }

public static class AkCallbackManager
{
    public delegate void EventCallback(object in_cookie, AkCallbackType in_type, object in_info);
}

public static class AkSoundEngine
{
    /// <summary>Current state of each state group.</summary>
    public static readonly Dictionary<string, string> States = new Dictionary<string, string>();
    /// <summary>Current switch of each (switch group, game object).</summary>
    public static readonly Dictionary<(string group, GameObject obj), string> Switches = new Dictionary<(string, GameObject), string>();
    /// <summary>Current value of each game parameter (global scope).</summary>
    public static readonly Dictionary<string, float> RTPCs = new Dictionary<string, float>();
    /// <summary>Every event posted, in order, with its playing id.</summary>
    public static readonly List<(string name, GameObject obj, uint id)> Posted = new List<(string, GameObject, uint)>();

    static uint lastPlayingId;

    public static uint PostEvent(string in_pszEventName, GameObject in_gameObjectID)
        => PostEvent(in_pszEventName, in_gameObjectID, 0u, null, null);

    /// <summary>Posts an event; with AK_EndOfEvent in the flags the callback runs next frame, as the
    /// event has nothing to play.</summary>
    public static uint PostEvent(string in_pszEventName, GameObject in_gameObjectID, uint in_uFlags,
        AkCallbackManager.EventCallback in_pfnCallback, object in_pCookie)
    {
        uint id = ++lastPlayingId;
        Posted.Add((in_pszEventName, in_gameObjectID, id));
        Console.WriteLine($"[Wwise] {in_pszEventName} on {(in_gameObjectID != null ? in_gameObjectID.name : "(none)")}");
        if (in_pfnCallback != null && (in_uFlags & (uint)AkCallbackType.AK_EndOfEvent) != 0)
            Host.NextFrame(() => in_pfnCallback(in_pCookie, AkCallbackType.AK_EndOfEvent, null));
        return id;
    }

    public static AKRESULT SetState(string in_pszStateGroup, string in_pszState)
    {
        States[in_pszStateGroup] = in_pszState;
        return AKRESULT.AK_Success;
    }

    public static AKRESULT SetSwitch(string in_pszSwitchGroup, string in_pszSwitchState, GameObject in_gameObjectID)
    {
        Switches[(in_pszSwitchGroup, in_gameObjectID)] = in_pszSwitchState;
        return AKRESULT.AK_Success;
    }

    public static AKRESULT SetRTPCValue(string in_pszRtpcName, float in_value)
    {
        RTPCs[in_pszRtpcName] = in_value;
        return AKRESULT.AK_Success;
    }

    /// <summary>For a host: forgets every record (posted events, states, switches, RTPCs).</summary>
    public static void ClearRecords()
    {
        States.Clear(); Switches.Clear(); RTPCs.Clear(); Posted.Clear();
    }
}
