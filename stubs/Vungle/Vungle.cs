// Stand-in for the Vungle ad SDK: no network and no real ads. init reports initialized, loadAd makes a
// placement playable, playAd shows an "ad" that ends a second of game time later as a completed view,
// after which the placement must be loaded again. Events come on the engine's main loop (an Update).
using System;
using System.Collections.Generic;
using UnityEngine;

public class AdFinishedEventArgs : EventArgs
{
    public bool IsCompletedView { get; set; }
}

public static class Vungle
{
    public static event Action onInitializeEvent;
    public static event Action<string, bool> adPlayableEvent;
    public static event Action<string> onAdStartedEvent;
    public static event Action<string, AdFinishedEventArgs> onAdFinishedEvent;
    public static event Action<string> onLogEvent;

    const float AdSeconds = 1f;
    static readonly Queue<Action> pending = new Queue<Action>();
    static readonly HashSet<string> playable = new HashSet<string>();
    static string playing;
    static float playedFor;
    static VungleLoop loop;

    public static void init(string appId, string[] placements)
    {
        Post(() => { if (onInitializeEvent != null) onInitializeEvent(); });
    }

    public static void loadAd(string placementID)
    {
        Post(() =>
        {
            playable.Add(placementID);
            if (adPlayableEvent != null) adPlayableEvent(placementID, true);
        });
    }

    public static void playAd(string placementID)
    {
        if (playing != null || !playable.Remove(placementID))
            return;
        playing = placementID;
        playedFor = 0f;
        Post(() =>
        {
            if (onAdStartedEvent != null) onAdStartedEvent(placementID);
            if (adPlayableEvent != null) adPlayableEvent(placementID, false);
        });
    }

    public static void onPause() { Log("paused"); }

    public static void onResume() { Log("resumed"); }

    static void Log(string text)
    {
        Post(() => { if (onLogEvent != null) onLogEvent(text); });
    }

    static void Post(Action a)
    {
        if (loop == null)
        {
            loop = new GameObject("VungleLoop").AddComponent<VungleLoop>();
            EngineHost.WorldReset += Clear;
        }
        pending.Enqueue(a);
    }

    // A new world (EngineHost.Reset) starts without SDK state or handlers, as a fresh app would.
    static void Clear()
    {
        EngineHost.WorldReset -= Clear;
        onInitializeEvent = null; adPlayableEvent = null; onAdStartedEvent = null; onAdFinishedEvent = null; onLogEvent = null;
        pending.Clear(); playable.Clear(); playing = null; loop = null;
    }

    internal static void Tick(float dt)
    {
        int n = pending.Count;
        for (int i = 0; i < n; i++) pending.Dequeue()();
        if (playing == null) return;
        playedFor += dt;
        if (playedFor < AdSeconds) return;
        string id = playing;
        playing = null;
        if (onAdFinishedEvent != null) onAdFinishedEvent(id, new AdFinishedEventArgs() { IsCompletedView = true });
    }
}

class VungleLoop : MonoBehaviour
{
    void Update() { Vungle.Tick(Time.deltaTime); }
}
