// Stand-in for the Firebase Unity SDK (Firebase, Firebase.Database): the realtime database is the
// server stand-in's value store; a reference is read and watched there once a second, and its
// ValueChanged fires on the main thread with the first value and each change. The database URL is
// a setting: Resources/FirebaseDatabase.json, {"databaseUrl": ...}.
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Firebase
{
    public enum DependencyStatus { Available, UnavailableDisabled, UnavailableInvalid, UnavilableMissing, UnavailablePermission, UnavailableUpdaterequired, UnavailableUpdating, UnavailableOther }

    public sealed class FirebaseApp
    {
        /// <summary>
        /// Gives Available without checking anything; the SDK checks the platform's dependencies
        /// and can try to fix them.
        /// </summary>
        public static Task<DependencyStatus> CheckAndFixDependenciesAsync() => Task.FromResult(DependencyStatus.Available);
    }
}

namespace Firebase.Database
{
    public sealed class DatabaseError
    {
        public DatabaseError(string message) { Message = message; }
        public string Message { get; }
    }

    public sealed class DataSnapshot
    {
        readonly JToken m_Value;
        internal DataSnapshot(string key, JToken value) { Key = key; m_Value = value; }
        public string Key { get; }
        public bool Exists => m_Value != null && m_Value.Type != JTokenType.Null;
        /// <summary>
        /// Anything other than a single value comes back as its JSON text; the SDK gives nested
        /// dictionaries and lists instead.
        /// </summary>
        public object Value => Exists ? (m_Value is JValue v ? v.Value : m_Value.ToString()) : null;
    }

    public sealed class ValueChangedEventArgs : EventArgs
    {
        internal ValueChangedEventArgs(DataSnapshot s, DatabaseError e) { Snapshot = s; DatabaseError = e; }
        public DataSnapshot Snapshot { get; }
        public DatabaseError DatabaseError { get; }
    }

    public sealed class FirebaseDatabase
    {
        static FirebaseDatabase s_Default;
        internal static readonly HttpClient s_Client = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };
        internal readonly string m_Url;
        FirebaseDatabase(string url) { m_Url = url.TrimEnd('/'); }

        public static FirebaseDatabase DefaultInstance
        {
            get
            {
                if (s_Default != null) return s_Default;
                var file = Path.Combine(Resources.Folder, "FirebaseDatabase.json");
                return s_Default = new FirebaseDatabase((string)JObject.Parse(File.ReadAllText(file))["databaseUrl"]);
            }
        }

        public DatabaseReference GetReference(string path) => new DatabaseReference(this, path.Trim('/'));
    }

    public class Query
    {
        internal readonly FirebaseDatabase m_Db;
        internal readonly string m_Path;
        EventHandler<ValueChangedEventArgs> m_Handlers;
        CancellationTokenSource m_Watch;
        internal Query(FirebaseDatabase db, string path) { m_Db = db; m_Path = path; }

        public event EventHandler<ValueChangedEventArgs> ValueChanged
        {
            add { m_Handlers += value; if (m_Watch == null) Watch(); }
            remove { m_Handlers -= value; if (m_Handlers == null) { m_Watch?.Cancel(); m_Watch = null; } }
        }

        void Watch()
        {
            var cts = m_Watch = new CancellationTokenSource();
            Task.Run(async () =>
            {
                string last = null;
                while (!cts.IsCancelled())
                {
                    ValueChangedEventArgs args;
                    string raw;
                    try
                    {
                        raw = await m_Db_Get();
                        args = new ValueChangedEventArgs(new DataSnapshot(Key, JToken.Parse(raw)), null);
                    }
                    catch (Exception e) { raw = "error: " + e.Message; args = new ValueChangedEventArgs(null, new DatabaseError(e.Message)); }
                    if (raw != last)
                    {
                        last = raw;
                        Player.Post(() => { if (!cts.IsCancelled()) m_Handlers?.Invoke(this, args); });
                    }
                    await Task.Delay(1000);
                }
            });
        }

        async Task<string> m_Db_Get()
        {
            var resp = await FirebaseDatabase.s_Client.GetAsync(m_Db.m_Url + "/" + m_Path);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadAsStringAsync();
        }

        /// <summary>
        /// With no slash in the path, this gives the whole path, so the root reference's key is an
        /// empty string; the SDK gives null for the root.
        /// </summary>
        public string Key => m_Path.Substring(m_Path.LastIndexOf('/') + 1);
    }

    public sealed class DatabaseReference : Query
    {
        internal DatabaseReference(FirebaseDatabase db, string path) : base(db, path) { }
    }

    static class CancellationExtensions
    {
        public static bool IsCancelled(this CancellationTokenSource c) => c.IsCancellationRequested;
    }
}
