using UnityEngine;

/// <summary>
/// The server address every caller reads with Resources.Load&lt;ApiConfig&gt;("ApiConfig"); the
/// callers append "/api/app/..." to baseUrl.
/// </summary>
public class ApiConfig : ScriptableObject
{
    public string baseUrl;
}
