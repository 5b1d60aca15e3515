// Stand-in for the Facebook SDK (Facebook.Unity): a plain LOCAL sign-in; no Facebook service is reached.
// Signing in makes a local account for this machine's user, and Graph calls answer from that account only.
using System;
using System.Collections.Generic;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod
    {
        GET,
        DELETE
    }

    public interface IResult
    {
        bool Cancelled { get; }
        string Error { get; }
        string RawResult { get; }
        IDictionary<string, object> ResultDictionary { get; }
    }

    public interface IGraphResult : IResult
    {
    }

    public interface ILoginResult : IResult
    {
    }

    public interface IAppLinkResult : IResult
    {
    }

    public interface IAppRequestResult : IResult
    {
    }

    internal class LocalResult : IGraphResult, ILoginResult, IAppLinkResult, IAppRequestResult
    {
        private static readonly JsonSerializerOptions s_Json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        public bool Cancelled { get; private set; }
        public string Error { get; private set; }
        public string RawResult { get; private set; }
        public IDictionary<string, object> ResultDictionary { get; private set; }

        public LocalResult(Dictionary<string, object> data, string error = null, bool cancelled = false)
        {
            ResultDictionary = data;
            RawResult = JsonSerializer.Serialize(data, s_Json);
            Error = error;
            Cancelled = cancelled;
        }

        public static LocalResult Failed(string message)
        {
            Dictionary<string, object> error = new Dictionary<string, object> { { "message", message } };
            return new LocalResult(new Dictionary<string, object> { { "error", error } }, message);
        }
    }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }

        public string UserId { get; private set; }

        internal AccessToken(string userId)
        {
            UserId = userId;
        }
    }

    public static class FB
    {
        private static string m_UserName;

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn
        {
            get { return AccessToken.CurrentAccessToken != null; }
        }

        // Nothing to reach: ready at once. No overlay is ever shown, so onHideUnity is never called.
        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null)
        {
            IsInitialized = true;
            if (onInitComplete != null)
            {
                onInitComplete();
            }
        }

        // Signs in the local account: this machine's user, with an id derived from the user and machine names.
        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            m_UserName = Environment.UserName;
            ulong hash = 14695981039346656037UL;
            foreach (char c in m_UserName + "@" + Environment.MachineName)
            {
                hash = (hash ^ c) * 1099511628211UL;
            }
            AccessToken.CurrentAccessToken = new AccessToken((hash % 1000000000000000UL).ToString());
            Dictionary<string, object> data = new Dictionary<string, object>
            {
                { "user_id", AccessToken.CurrentAccessToken.UserId },
                { "granted_permissions", permissions == null ? new List<string>() : new List<string>(permissions) }
            };
            if (callback != null)
            {
                callback(new LocalResult(data));
            }
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
            m_UserName = null;
        }

        // Graph calls: "/me" gives the local user's asked fields, "/me/friends" an empty list (the local
        // account has no friends); any other object does not exist here.
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null)
        {
            LocalResult result;
            string[] parts = query.Split('?');
            string path = parts[0].TrimEnd('/');
            if (!IsLoggedIn)
            {
                result = LocalResult.Failed("An active access token must be used to query information about the current user.");
            }
            else if (method == HttpMethod.GET && path == "/me")
            {
                Dictionary<string, object> user = new Dictionary<string, object>();
                foreach (string field in Fields(parts))
                {
                    object value = field == "first_name" || field == "name" ? m_UserName : field == "last_name" ? string.Empty : null;
                    if (value != null)
                    {
                        user[field] = value;
                    }
                }
                user["id"] = AccessToken.CurrentAccessToken.UserId;
                result = new LocalResult(user);
            }
            else if (method == HttpMethod.GET && path == "/me/friends")
            {
                result = new LocalResult(new Dictionary<string, object> { { "data", new List<object>() } });
            }
            else
            {
                result = LocalResult.Failed("Object with ID '" + path.TrimStart('/') + "' does not exist.");
            }
            if (callback != null)
            {
                callback(result);
            }
        }

        private static string[] Fields(string[] queryParts)
        {
            if (queryParts.Length > 1)
            {
                foreach (string arg in queryParts[1].Split('&'))
                {
                    if (arg.StartsWith("fields="))
                    {
                        return arg.Substring(7).Split(',');
                    }
                }
            }
            return new string[] { "name" };
        }

        // The game was not opened from a link: an empty answer.
        public static void GetAppLink(FacebookDelegate<IAppLinkResult> callback)
        {
            if (callback != null)
            {
                callback(new LocalResult(new Dictionary<string, object>()));
            }
        }

        // No request dialog can be shown: the request is cancelled.
        public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null,
            IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "",
            FacebookDelegate<IAppRequestResult> callback = null)
        {
            if (callback != null)
            {
                callback(new LocalResult(new Dictionary<string, object> { { "cancelled", true } }, null, true));
            }
        }
    }
}
