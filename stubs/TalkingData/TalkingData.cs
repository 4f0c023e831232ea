// Stand-in for the TalkingData Game Analytics SDK (an analytics service, not rebuilt): logs the session start
// and each event it is sent.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class TalkingDataGA
{
    /// <summary>
    /// Only logs here; the TalkingData SDK sends events to its service.
    /// </summary>
    public static void OnEvent(string actionId, Dictionary<string, object> parameters)
    {
        var data = parameters == null || parameters.Count == 0 ? "" : " {" + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value)) + "}";
        Debug.Log("[TalkingData] event " + actionId + data);
    }
}

public class TalkingDataController : Zenject.IInitializable
{
    public void Initialize() => Debug.Log("[TalkingData] analytics session started");
}
