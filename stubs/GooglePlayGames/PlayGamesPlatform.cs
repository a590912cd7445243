// Stands in for Google Play Games (GooglePlayGames, GooglePlayGames.BasicApi): a local sign-in, best scores kept in memory, achievement progress logged.
using System;
using System.Collections.Generic;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        public class Builder
        {
            public Builder RequireGooglePlus() => this;

            public PlayGamesClientConfiguration Build() => new PlayGamesClientConfiguration();
        }
    }
}

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        private sealed class LocalUser : ILocalUser
        {
            public string userName { get; private set; }
            public bool authenticated { get; private set; }

            /// <summary>
            /// Unlike Play Games sign-in, this always succeeds at once, with no account chooser,
            /// and takes the operating system's user name.
            /// </summary>
            public void Authenticate(Action<bool> callback)
            {
                this.userName = Environment.UserName;
                this.authenticated = true;
                callback(true);
            }
        }

        private static PlayGamesPlatform instance;
        private readonly Dictionary<string, long> scores = new Dictionary<string, long>();

        public static bool DebugLogEnabled { get; set; }

        public ILocalUser localUser { get; } = new LocalUser();

        public static void InitializeInstance(PlayGamesClientConfiguration configuration) => instance = new PlayGamesPlatform();

        public static void Activate() => Social.Active = instance ??= new PlayGamesPlatform();

        /// <summary>
        /// Scores stay in memory for this run only, each board keeping its highest, and nothing
        /// reaches Google's servers.
        /// </summary>
        public void ReportScore(long score, string board, Action<bool> callback)
        {
            bool ok = this.localUser.authenticated;
            if (ok && (!this.scores.TryGetValue(board, out long best) || score > best)) this.scores[board] = score;
            if (DebugLogEnabled) Debug.Log("PlayGames: score " + score + " to " + board + (ok ? "" : " refused: not signed in"));
            callback(ok);
        }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            bool ok = this.localUser.authenticated;
            if (DebugLogEnabled) Debug.Log("PlayGames: progress " + progress + " of " + achievementID + (ok ? "" : " refused: not signed in"));
            callback(ok);
        }

        public void ShowLeaderboardUI()
        {
            Debug.Log("PlayGames leaderboards:" + (this.scores.Count == 0 ? " none" : ""));
            foreach (var s in this.scores) Debug.Log("  " + s.Key + ": " + s.Value);
        }
    }
}
