/*
 * Shows live active-player counts for a set of game ids on text labels by polling a web API, and
 * shares the results across every enabled component of this type. Enabled instances register in a
 * static list, and one coroutine at a time claims the static poller slot. That coroutine gathers
 * the distinct game ids from all instances, requests each one, and broadcasts the counts to every
 * instance and to a static cache. Labels show their first value directly and animate later changes
 * with an eased count-up, while a failed request writes 0.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Serialization;

[Serializable]
public class ActivePlayersResponse
{
    public bool success;
    public string gameId;
    public int counts;
}

/// <summary>
/// Per-label state; the NonSerialized fields are runtime only, so hasFetched starts false and the
/// first count received is shown without animation.
/// </summary>
[Serializable]
public class GameActivePlayers
{
    public string gameId;
    public TextMeshProUGUI activePlayersText;
    [NonSerialized] public int displayedCount;
    [NonSerialized] public bool hasFetched;
    [NonSerialized] public Coroutine countUpCoroutine;
}

public class ActiveLivePlayers : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so with several instances it refers to the one that woke last.
    /// </summary>
    public static ActiveLivePlayers Instance;
    ApiConfig apiConfig;

    [Header("API")]
    public string m_BaseUrl;

    [Header("Games")]
    public List<GameActivePlayers> games = new List<GameActivePlayers>();

    [Header("Settings")]
    public float pollInterval = 15f;

    [Header("Count-Up Animation")]
    public float countUpDuration = 1.5f;

/// <summary>
/// Fields from an older single-game layout, kept so existing serialized data still loads;
/// MigrateLegacyFields moves them into games.
/// </summary>
[SerializeField, HideInInspector, FormerlySerializedAs("gameId")] string legacyGameId;
[SerializeField, HideInInspector, FormerlySerializedAs("warliActivePlayers")] TextMeshProUGUI legacyActivePlayersText;
    
        /// <summary>
        /// State shared by all instances: the enabled ones, the last count per game id, the real
        /// time the next poll may start, and the instance currently running a poll cycle.
        /// </summary>
        static readonly List<ActiveLivePlayers> s_Instances = new List<ActiveLivePlayers>();
        static readonly Dictionary<string, int> s_CachedCounts = new Dictionary<string, int>();
        static float s_NextPollTime;
        static ActiveLivePlayers s_Poller;

        /// <summary>
        /// Clears the shared statics before the scene loads, so cached counts and poller ownership
        /// from an earlier play session don't carry over when statics survive between sessions.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void ResetStatics()
        {
            s_Instances.Clear();
            s_CachedCounts.Clear();
            s_NextPollTime = 0f;
            s_Poller = null;
        }

    private void Awake()
    {
        Instance = this;

        MigrateLegacyFields();
        
        // The ApiConfig asset overrides the inspector base URL when it exists in Resources.
        apiConfig = Resources.Load<ApiConfig>("ApiConfig");
        if (apiConfig != null)
        {
            m_BaseUrl = apiConfig.baseUrl;
        }
    }

    private void OnValidate()
    {
        MigrateLegacyFields();
    }

    /// <summary>
    /// Runs from both Awake and OnValidate, and clearing the legacy fields afterwards makes it take
    /// effect once; if games already has entries, the legacy pair is dropped without being added.
    /// </summary>
    void MigrateLegacyFields()
    {
        if (legacyActivePlayersText == null) return;

        if (games.Count == 0)
        {
            games.Add(new GameActivePlayers
            {
                gameId = string.IsNullOrEmpty(legacyGameId) ? "warlimatka" : legacyGameId,
                activePlayersText = legacyActivePlayersText,
            });
        }

        legacyGameId = null;
        legacyActivePlayersText = null;
    }
    void OnEnable()
    {
        // Registering before the poll starts lets this instance's ids join the next cycle, and
        // cached counts appear at once instead of after up to pollInterval.
        s_Instances.Add(this);
        ShowCachedCounts();
        StartCoroutine(PollActivePlayers());
    }

    void OnDisable()
    {
        s_Instances.Remove(this);
        // Releasing the poller slot lets another enabled instance run the next cycle;
        // StopAllCoroutines also ends this instance's in-flight requests and count-ups.
        if (s_Poller == this)
            s_Poller = null;
        StopAllCoroutines();
        foreach (var g in games)
        {
            if (g != null)
                g.countUpCoroutine = null;
        }
    }

    void ShowCachedCounts()
    {
        foreach (var g in games)
        {
            if (g == null || g.activePlayersText == null || string.IsNullOrEmpty(g.gameId)) continue;
            if (s_CachedCounts.TryGetValue(g.gameId, out int cached))
            {
                g.hasFetched = true;
                g.displayedCount = cached;
                g.activePlayersText.text = cached.ToString();
            }
        }
    }

    IEnumerator PollActivePlayers()
    {
        while (true)
        {
            // s_NextPollTime starts at 0, so the first poll runs as soon as an instance is
            // enabled; real time is used, so polling ignores Time.timeScale.
            yield return new WaitUntil(() => s_Poller == null && Time.realtimeSinceStartup >= s_NextPollTime);
            // Every instance's coroutine waits on the same condition, and another may have claimed
            // the slot earlier in the same frame.
            if (s_Poller != null)
                continue;

            s_Poller = this;

            var gameIds = CollectGameIds();
            // Each request decrements pending when done, whether it succeeded, failed or could not
            // be parsed; with no ids the wait below passes at once.
            int pending = 0;
            foreach (var gameId in gameIds)
            {
                pending++;
                StartCoroutine(GetActivePlayers(gameId, () => pending--));
            }
            yield return new WaitUntil(() => pending <= 0);

            // The interval used is the one set on whichever instance ran this cycle.
            s_NextPollTime = Time.realtimeSinceStartup + pollInterval;
            s_Poller = null;
        }
    }

    /// <summary>
    /// The HashSet removes duplicates, so a game id shown by several labels or instances is
    /// requested once per cycle.
    /// </summary>
    static HashSet<string> CollectGameIds()
    {
        var set = new HashSet<string>();
        foreach (var inst in s_Instances)
        {
            foreach (var g in inst.games)
            {
                if (g != null && !string.IsNullOrEmpty(g.gameId))
                    set.Add(g.gameId);
            }
        }
        return set;
    }

    /// <summary>
    /// Updates the cache before notifying instances, so an instance enabled later shows this value
    /// through ShowCachedCounts.
    /// </summary>
    static void BroadcastCount(string gameId, int count)
    {
        s_CachedCounts[gameId] = count;
        foreach (var inst in s_Instances)
            inst.ApplyCount(gameId, count);
    }

    void ApplyCount(string gameId, int count)
    {
        foreach (var g in games)
        {
            if (g == null || g.gameId != gameId || g.activePlayersText == null)
                continue;
 
            if (!g.hasFetched)
            {
                g.hasFetched = true;
                g.displayedCount = count;
                g.activePlayersText.text = g.displayedCount.ToString();
                continue;
            }
 
            // A new count-up replaces any running one; it starts from displayedCount, which holds
            // the last target reached, not the value shown mid-animation.
            if (g.countUpCoroutine != null)
                StopCoroutine(g.countUpCoroutine);
            
            g.countUpCoroutine = StartCoroutine(CountUpTo(g, count));
        }
    }

    IEnumerator GetActivePlayers(string gameId, Action onComplete)
    {
        string url = m_BaseUrl + "/api/app/active-players?gameId=" + UnityWebRequest.EscapeURL(gameId);

        using (UnityWebRequest request = UnityWebRequest.Get(url))
        {
            request.downloadHandler = new DownloadHandlerBuffer();
            yield return request.SendWebRequest();

            // On connection or HTTP errors the count is treated as 0: it is cached, any count-up
            // is stopped, and the label is set directly on every instance showing this id.
            if (request.result == UnityWebRequest.Result.ConnectionError ||
                request.result == UnityWebRequest.Result.ProtocolError)
            {
                Debug.LogWarning($"[ActivePlayers] gameId: {gameId} | Request failed: {request.error}");
                s_CachedCounts[gameId] = 0;
                foreach (var inst in s_Instances)
                {
                    foreach (var g in inst.games)
                    {
                        if (g == null || g.gameId != gameId || g.activePlayersText == null)
                            continue;
                        if (g.countUpCoroutine != null)
                        {
                            inst.StopCoroutine(g.countUpCoroutine);
                            g.countUpCoroutine = null;
                        }                        g.activePlayersText.text = "0";
                        g.displayedCount = 0;
                    }
                }
            }
            else
            {
                string json = request.downloadHandler.text;
                ActivePlayersResponse response = null;
                // A body that is not valid JSON leaves response null, and the previous count stays
                // on screen.
                try
                {
                    response = JsonUtility.FromJson<ActivePlayersResponse>(json);
                }
                catch (Exception)
                {
                    response = null;
                }

                print($"[ActivePlayers] gameId: {gameId} | Raw: {json}");

                if (response != null)
                {
                    Debug.Log($"[ActivePlayers] gameId: {gameId} | Active Players: {response.counts}");
                    BroadcastCount(gameId, response.counts);
                }
                else
                {
                    Debug.LogWarning($"[ActivePlayers] gameId: {gameId} | Could not parse response: {json}");
                }
            }
        }

        // Invoked after the request is disposed on every path, which is what lets the polling
        // cycle finish.
        onComplete?.Invoke();
    }
 
    IEnumerator CountUpTo(GameActivePlayers game, int targetCount)
    {
        // Example: going from 10 to 30 over 1.5 s, at 0.75 s t is 0.5, eased t is 0.75 and the
        // label shows 25; with countUpDuration at 0 or less the loop is skipped and the target is
        // shown at once.
        int startCount = game.displayedCount;
        float elapsed = 0f;
 
        while (elapsed < countUpDuration)
        {
            // Scaled delta time, so the animation pauses while Time.timeScale is 0.
            elapsed += Time.deltaTime;
            float t = Mathf.Clamp01(elapsed / countUpDuration);
            float easedT = 1f - (1f - t) * (1f - t); // ease-out quad
            int displayed = Mathf.RoundToInt(Mathf.Lerp(startCount, targetCount, easedT));
 
            if (game.activePlayersText != null)
                game.activePlayersText.text = displayed.ToString();
 
            yield return null;
        }
 
        game.displayedCount = targetCount;
        if (game.activePlayersText != null)
            game.activePlayersText.text = game.displayedCount.ToString();
        game.countUpCoroutine = null;
    }
}
