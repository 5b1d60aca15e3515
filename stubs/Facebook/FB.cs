// Stand-in for the Facebook SDK (Facebook.Unity): a device signed in to one LOCAL account; no Facebook service is reached.
// The account's id and names are held here; it has no friends unless the host gives it some (--friend). Init answers
// on the next frame, sign-in and Graph calls k_AnswerDelay game seconds later; Graph calls answer from the account,
// its friends and the app requests it has sent.
using System;
using System.Collections.Generic;
using System.Text.Encodings.Web;
using System.Text.Json;
using UnityEngine;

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
        private const float k_AnswerDelay = 0.5f;
        private const string k_UserId = "100000000000001";
        private const string k_FirstName = "Local";
        private const string k_LastName = "Player";

        private static readonly List<Dictionary<string, object>> s_Friends = new List<Dictionary<string, object>>();
        private static readonly Dictionary<string, Dictionary<string, object>> s_Requests = new Dictionary<string, Dictionary<string, object>>();
        private static int s_LastRequest = 9000;

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn
        {
            get { return AccessToken.CurrentAccessToken != null; }
        }

        // Gives the local account a friend (the host's --friend); its picture lies on a closed port of this machine, which no request reaches.
        public static void AddFriend(string id, string firstName, string lastName)
        {
            s_Friends.Add(new Dictionary<string, object>
            {
                { "id", id },
                { "first_name", firstName },
                { "last_name", lastName },
                { "name", firstName + " " + lastName },
                { "picture", new Dictionary<string, object> { { "data", new Dictionary<string, object> { { "url", "http://127.0.0.1:1/" + id + "/picture" } } } } }
            });
        }

        // No overlay is ever shown, so onHideUnity is never called.
        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null)
        {
            Engine.Later(0f, () =>
            {
                IsInitialized = true;
                if (onInitComplete != null)
                {
                    onInitComplete();
                }
            });
        }

        // The device's account accepts at once: signed in when the answer comes.
        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            List<string> granted = permissions == null ? new List<string>() : new List<string>(permissions);
            Engine.Later(k_AnswerDelay, () =>
            {
                AccessToken.CurrentAccessToken = new AccessToken(k_UserId);
                if (callback != null)
                {
                    callback(new LocalResult(new Dictionary<string, object> { { "user_id", k_UserId }, { "granted_permissions", granted } }));
                }
            });
        }

        // Signed out from the next frame on.
        public static void LogOut()
        {
            Engine.Later(0f, () => AccessToken.CurrentAccessToken = null);
        }

        // "/me" and "/me/friends" give the asked fields of the account and its friends; "/<request id>" a sent
        // request, which DELETE removes.
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null)
        {
            Engine.Later(k_AnswerDelay, () =>
            {
                LocalResult result = Graph(query, method);
                if (callback != null)
                {
                    callback(result);
                }
            });
        }

        private static LocalResult Graph(string query, HttpMethod method)
        {
            string[] parts = query.Split('?');
            string path = parts[0].TrimEnd('/');
            if (!IsLoggedIn)
            {
                return LocalResult.Failed("An active access token must be used to query information about the current user.");
            }
            if (method == HttpMethod.GET && path == "/me")
            {
                return new LocalResult(Pick(new Dictionary<string, object>
                {
                    { "id", k_UserId }, { "first_name", k_FirstName }, { "last_name", k_LastName }, { "name", k_FirstName + " " + k_LastName }
                }, parts));
            }
            if (method == HttpMethod.GET && path == "/me/friends")
            {
                return new LocalResult(new Dictionary<string, object> { { "data", s_Friends.ConvertAll(friend => (object)Pick(friend, parts)) } });
            }
            string id = path.TrimStart('/');
            if (s_Requests.ContainsKey(id))
            {
                if (method == HttpMethod.DELETE)
                {
                    s_Requests.Remove(id);
                    return new LocalResult(new Dictionary<string, object> { { "success", true } });
                }
                return new LocalResult(s_Requests[id]);
            }
            return LocalResult.Failed("Object with ID '" + id + "' does not exist.");
        }

        // The fields asked for with "fields=" (the name when none are asked), and always the id.
        private static Dictionary<string, object> Pick(Dictionary<string, object> source, string[] queryParts)
        {
            string[] fields = new string[] { "name" };
            if (queryParts.Length > 1)
            {
                foreach (string arg in queryParts[1].Split('&'))
                {
                    if (arg.StartsWith("fields="))
                    {
                        fields = arg.Substring(7).Split(',');
                    }
                }
            }
            Dictionary<string, object> picked = new Dictionary<string, object> { { "id", source["id"] } };
            foreach (string field in fields)
            {
                if (source.ContainsKey(field))
                {
                    picked[field] = source[field];
                }
            }
            return picked;
        }

        // The game was not opened from a link: an empty answer.
        public static void GetAppLink(FacebookDelegate<IAppLinkResult> callback)
        {
            Engine.Later(0f, () => callback(new LocalResult(new Dictionary<string, object>())));
        }

        // No friend picker can be shown: the request is kept under a new id, as sent, and printed.
        public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null,
            IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "",
            FacebookDelegate<IAppRequestResult> callback = null)
        {
            string id = (++s_LastRequest).ToString();
            s_Requests[id] = new Dictionary<string, object>
            {
                { "id", id },
                { "message", message },
                { "data", data },
                { "from", new Dictionary<string, object> { { "id", k_UserId }, { "name", k_FirstName + " " + k_LastName } } }
            };
            Engine.Output("[facebook] app request " + id + " \"" + title + "\": " + message + " data=" + data);
            if (callback != null)
            {
                callback(new LocalResult(new Dictionary<string, object> { { "request", id } }));
            }
        }
    }
}
