// Stands in for the Facebook SDK for Unity's FB entry point (Facebook.Unity), which the game's
// FacebookController signs in through. It initialises, but sign-in is never granted: a login answers
// with no token and an error, and the player is never logged in.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn
        {
            get { return AccessToken.CurrentAccessToken != null; }
        }

        // the permissions of every login asked for, oldest first
        public static readonly List<List<string>> loginRequests = new List<List<string>>();

        public static void Init(Action onInitComplete)
        {
            IsInitialized = true;
            if (onInitComplete != null)
                onInitComplete();
        }

        // answers with the token (never one here) or the error
        public static void LogInWithReadPermissions(IEnumerable<string> permissions, Action<AccessToken, string> callback)
        {
            loginRequests.Add(new List<string>(permissions));
            string error = IsInitialized ? "sign-in is not available" : "FB.Init has not been called";
            if (callback != null)
                callback(null, error);
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
        }
    }
}
