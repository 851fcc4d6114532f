/*
 * Signs in to Firebase with the current Facebook access token and keeps the resulting user. On
 * success control passes to LoginManager.FirebaseLoginComplete. On failure or cancel the user is
 * cleared, loading is hidden and a yes/no popup appears, whose yes retries and whose no goes to
 * LoginManager.ClickNo.
 */
using System.Threading.Tasks;
using Facebook.Unity;
using Firebase.Auth;

/// <summary>
/// Firebase 인증 (페이스북 토큰으로 로그인).
/// </summary>
public class FireBaseAuthManager : SingletonMonoBehaviour<FireBaseAuthManager>
{
    private FirebaseAuth _auth;

    public FirebaseUser _user { get; private set; }

    protected override void Awake()
    {
        base.Awake();
        _auth = FirebaseAuth.DefaultInstance;
    }

    public string GetUserId()
    {
        return _user != null ? _user.UserId : string.Empty;
    }

    /// <summary>
    /// 페이스북 토큰으로 Firebase 로그인 -> LoginManager.FirebaseLoginComplete.
    /// </summary>
    public void SignInWithFacebook()
    {
        // With no current Facebook token an empty string is passed, so no null token is read.
        Credential credential = FacebookAuthProvider.GetCredential(AccessToken.CurrentAccessToken != null ? AccessToken.CurrentAccessToken.TokenString : string.Empty);
        // The continuation runs on the captured synchronization context, so the Unity and UI calls
        // inside it happen on the thread that started the sign-in.
        _auth.SignInWithCredentialAsync(credential).ContinueWith((Task<FirebaseUser> task) =>
        {
            if (task.IsFaulted || task.IsCanceled)
            {
                _user = null;
                SingletonMonoBehaviour<GameManager>.Instance.OffLoading();
                SingletonMonoBehaviour<GameManager>.Instance.SetCanClick(true);
                SingletonMonoBehaviour<MessagePopupManager>.Instance.PopupMessage(SingletonMonoBehaviour<MessageManager>.Instance.GetMessage(97), BUTTON_KIND.YES | BUTTON_KIND.NO, RetrySignIn, SingletonMonoBehaviour<LoginManager>.Instance.ClickNo, null);
                return;
            }
            _user = task.Result;
            SingletonMonoBehaviour<LoginManager>.Instance.FirebaseLoginComplete();
        }, TaskScheduler.FromCurrentSynchronizationContext());
    }

    /// <summary>
    /// The popup's bool is ignored; a retry shows loading again and repeats the whole sign-in.
    /// </summary>
    private void RetrySignIn(bool value)
    {
        SingletonMonoBehaviour<GameManager>.Instance.OnLoading();
        SignInWithFacebook();
    }

    public void SignOut()
    {
        _auth.SignOut();
        _user = null;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }
}
