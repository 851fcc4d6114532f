/*
 * Sends Adjust events: either an enum event whose lower-cased name is the event token, optionally
 * with revenue, or a wave-clear event built from the wave number.
 */
using com.adjust.sdk;

/// <summary>
/// Adjust 이벤트 전송.
/// </summary>
public class AdjustManager : SingletonMonoBehaviour<AdjustManager>
{
    protected override void Awake()
    {
        base.Awake();
    }

    public void SendEvent(ADJUST_EVENT ev, double revenue = 0, string currency = null)
    {
        AdjustEvent adjustEvent = new AdjustEvent(ev.ToString().ToLower());
        // Revenue is attached only when positive, so the default of 0 sends a plain event.
        if (revenue > 0)
            adjustEvent.setRevenue(revenue, currency);
        Adjust.trackEvent(adjustEvent);
    }

    /// <summary>
    /// 웨이브 클리어 (클리어한 웨이브 번호).
    /// </summary>
    public void SendEvent(int wave)
    {
        // Example: wave 5 becomes the token wave_5.
        Adjust.trackEvent(new AdjustEvent(string.Format("wave_{0}", wave)));
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }
}
