// Stands in for Firebase Authentication (Firebase.Auth): a plain local sign-in. A Facebook credential with a token
// signs in the one local user named in the settings file Firebase/auth.json beside the program ({"uid": ...}).
using System;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Firebase.Auth
{
    public sealed class Credential
    {
        internal readonly string Token;
        internal Credential(string token) { Token = token; }
    }

    public static class FacebookAuthProvider
    {
        public static Credential GetCredential(string accessToken) => new Credential(accessToken);
    }

    public sealed class FirebaseUser
    {
        public string UserId { get; internal set; }
    }

    public sealed class FirebaseAuth
    {
        public static FirebaseAuth DefaultInstance { get; } = new FirebaseAuth();

        public Task<FirebaseUser> SignInWithCredentialAsync(Credential credential)
        {
            if (credential == null || string.IsNullOrEmpty(credential.Token))
                return Task.FromException<FirebaseUser>(new Exception("The credential is invalid."));
            JObject user = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Firebase", "auth.json")));
            Console.Error.WriteLine("[FirebaseAuth] signed in " + user["uid"]);
            return Task.FromResult(new FirebaseUser { UserId = (string)user["uid"] });
        }

        public void SignOut()
        {
            Console.Error.WriteLine("[FirebaseAuth] signed out");
        }
    }
}
