// Stands in for the Firebase Unity SDK's app core (Firebase.FirebaseApp) and its editor helper
// (Firebase.Unity.Editor): here the app's dependencies are always present.
using System.Threading.Tasks;

namespace Firebase
{
    public enum DependencyStatus { Available, UnavailableOther }

    public sealed class FirebaseApp
    {
        public static FirebaseApp DefaultInstance { get; } = new FirebaseApp();

        public static DependencyStatus CheckDependencies() => DependencyStatus.Available;

        public static Task FixDependenciesAsync() => Task.CompletedTask;
    }
}

namespace Firebase.Unity.Editor
{
    public static class FirebaseEditorExtensions
    {
        // The database lives in the player's data folder: no URL is needed.
        public static void SetEditorDatabaseUrl(this FirebaseApp app, string url) { }
    }
}
