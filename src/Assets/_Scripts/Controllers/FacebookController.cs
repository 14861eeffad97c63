using System;
using System.Collections.Generic;
using Facebook.Unity;

public class FacebookController : Singleton<FacebookController>
{
    private static readonly List<string> READ_PERMISSIONS = new List<string>() { "public_profile", "email" };

    //signs in if needed, then hands on the token; iFailAction when sign-in does not happen
    public void GetAccessToken(Action<string> iSuccessAction, Action iFailAction)
    {
        if (!FB.IsInitialized)
        {
            FB.Init(delegate ()
            {
                GetAccessToken(iSuccessAction, iFailAction);
            });
            return;
        }

        if (FB.IsLoggedIn)
        {
            if (iSuccessAction != null)
                iSuccessAction(AccessToken.CurrentAccessToken.TokenString);
            return;
        }

        FB.LogInWithReadPermissions(READ_PERMISSIONS, delegate (AccessToken token, string error)
        {
            if (token != null)
            {
                if (iSuccessAction != null)
                    iSuccessAction(token.TokenString);
            }
            else
            {
                GHDebug.Log("Facebook login failed: " + error);
                if (iFailAction != null)
                    iFailAction();
            }
        });
    }

    public void Logout()
    {
        if (FB.IsLoggedIn)
        {
            FB.LogOut();
        }
    }
}
