// Stand-in for Unity's Sign in with Apple package (UnityEngine.SignInWithApple): signs in the APPLE_USER setting's user.
using System;

namespace UnityEngine.SignInWithApple
{
    public class SignInWithApple : MonoBehaviour
    {
        public struct UserInfo
        {
            public string userId, idToken;
        }

        public struct CallbackArgs
        {
            public UserInfo userInfo;
            public string error;
        }

        // Authorization always succeeds: the user id comes from APPLE_USER and the identity token is "token-" + user.
        public void Login(Action<CallbackArgs> callback)
        {
            string user = Environment.GetEnvironmentVariable("APPLE_USER") is string u && u.Length > 0 ? u : "apple-user-demo";
            Debug.Log("[SignInWithApple] Login " + user);
            callback(new CallbackArgs { userInfo = new UserInfo { userId = user, idToken = "token-" + user } });
        }
    }
}
