// Stands in for the Facebook SDK (Facebook.Unity): init, a local sign-in, photo upload kept as files, app events logged.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod { POST }

    public interface IResult { string Error { get; } bool Cancelled { get; } }
    public interface ILoginResult : IResult { }
    public interface IGraphResult : IResult { }

    internal sealed record Result(string Error, bool Cancelled = false) : ILoginResult, IGraphResult;

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }
        public IEnumerable<string> Permissions { get; internal set; }
    }

    public static class FB
    {
        private static HideUnityDelegate hideUnity;

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn => AccessToken.CurrentAccessToken != null;

        public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity)
        {
            IsInitialized = true;
            hideUnity = onHideUnity;
            onInitComplete?.Invoke();
        }

        public static void ActivateApp() => Debug.Log("FB: app activated");

        /// <summary>
        /// Unlike the Facebook SDK, no dialog shows and the user cannot cancel or refuse: sign-in
        /// always succeeds and grants exactly the permissions asked for.
        /// </summary>
        public static void LogInWithPublishPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            hideUnity?.Invoke(false);
            AccessToken.CurrentAccessToken = new AccessToken { Permissions = permissions.ToArray() };
            Debug.Log("FB: logged in with " + string.Join(", ", permissions));
            hideUnity?.Invoke(true);
            callback(new Result(null));
        }

        /// <summary>
        /// Nothing is sent to the Graph API. The query and method are ignored, and each posted form
        /// is written to a new numbered folder under persistentDataPath.
        /// </summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback, WWWForm formData)
        {
            if (!IsLoggedIn || !AccessToken.CurrentAccessToken.Permissions.Contains("publish_actions"))
            {
                callback(new Result("Posting photos needs the publish_actions permission"));
                return;
            }
            string root = Path.Combine(Application.persistentDataPath, "FacebookUploads");
            Directory.CreateDirectory(root);
            string dir = Path.Combine(root, (Directory.GetDirectories(root).Length + 1).ToString());
            Directory.CreateDirectory(dir);
            foreach (var f in formData.files) File.WriteAllBytes(Path.Combine(dir, Path.GetFileName(f.Value.fileName)), f.Value.data);
            foreach (var f in formData.fields) File.WriteAllText(Path.Combine(dir, f.Key + ".txt"), f.Value);
            Debug.Log("FB: photo posted to " + dir);
            callback(new Result(null));
        }

        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            Debug.Log("FB app event: " + logEvent + (valueToSum.HasValue ? " value=" + valueToSum : "")
                + (parameters == null ? "" : " " + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value))));
        }
    }
}
