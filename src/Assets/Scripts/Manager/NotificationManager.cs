/*
 * Schedules and cancels local notifications. On Android it calls static methods of a Java class
 * through AndroidJavaClass, turning delays from seconds into milliseconds and a colour into one
 * packed RGB int. On iOS it builds and schedules ISN local notification objects. Awake creates the
 * Java class and registers for remote notifications. On quit, if play data allows notifications,
 * it schedules reminders for free coin and free meat times still in the future and stores each
 * scheduled id as a key in EncryptedPlayerPrefs. StopNotification later cancels only the ids that
 * have such a key.
 */
using UnityEngine;
using System;
using System.Collections;


/// <summary>
/// notification manager.
/// </summary>
public class NotificationManager : SingletonMonoBehaviour<NotificationManager>
{
    /// <summary>
    /// Sent to the Java side as its int value: Inexact 0, Exact 1, ExactAndAllowWhileIdle 2.
    /// </summary>
    public enum NotificationExecuteMode
    {
        Inexact,
        Exact,
        ExactAndAllowWhileIdle
    }

    /// <summary>
    /// Java class looked up by name in Awake; every Android call below goes to its static methods.
    /// </summary>
    static string fullClassName = "net.agasper.unitynotification.UnityNotificationManager";

    /// <summary>
    /// Passed as the last argument of each scheduling call.
    /// </summary>
    static string mainActivityClassName = "com.unity3d.player.UnityPlayerNativeActivity";

    /// <summary>
    /// Null until Awake runs; each Android call checks it first and does nothing while it is null.
    /// </summary>
    AndroidJavaClass pluginClass;

    #region Monobehaviour

    protected override void Awake()
    {
        base.Awake();
        pluginClass = new AndroidJavaClass(fullClassName);
        // The callback logs both the device id on success and the error code and message on
        // failure through LogError.
        SA.Common.Pattern.Singleton<ISN_RemoteNotificationsController>.Instance.RegisterForRemoteNotifications(result =>
        {
            if (result.IsSucceeded)
            {
                Debug.LogError("DeviceId = " + result.Token.DeviceId);
            }
            else
            {
                Debug.LogError("error = " + result.Error.Code + " / " + result.Error.Message);
            }
        });
    }

    /// <summary>
    /// Sets the notification for ios.
    /// </summary>
    /// <param name="text">Text.</param>
    /// <param name="fireDate">Fire date.</param>
    /// <param name="badgeCount">Badge count.</param>
    public void ScheduleNotificationForiOSWithMessage(string text, System.DateTime fireDate, int badgeCount)
    {
        // Builds a notification for fireDate with the given text, sets its data and badge count,
        // then schedules it at once.
        ISN_LocalNotification n = new ISN_LocalNotification(fireDate, text, true);
        n.SetData("");
        n.SetBadgesNumber(badgeCount);
        n.Schedule();
    }

    void OnNotificationScheduleResult(SA.Common.Models.Result res)
    {
        // Removes itself from the event before handling, so each subscription handles only one
        // result.
        ISN_LocalNotificationsController.OnNotificationScheduleResult -= OnNotificationScheduleResult;

        string iOS_Message = string.Empty;

        if (res.IsSucceeded)
        {
            iOS_Message += "Notification was successfully scheduled\n allowed notifications types: \n";

            // Each allowed type is tested with a bit mask; with Alert and Badge allowed the
            // message ends in "Alert Badge ".
            if ((ISN_LocalNotificationsController.AllowedNotificationsType & ISN_NotificationType.Alert) == ISN_NotificationType.Alert)
            {
                iOS_Message += "Alert ";
            }

            if ((ISN_LocalNotificationsController.AllowedNotificationsType & ISN_NotificationType.Sound) == ISN_NotificationType.Sound)
            {
                iOS_Message += "Sound ";
            }

            if ((ISN_LocalNotificationsController.AllowedNotificationsType & ISN_NotificationType.Badge) == ISN_NotificationType.Badge)
            {
                iOS_Message += "Badge ";
            }
        }
        else
        {
            iOS_Message += "Notification scheduling failed";
        }

        IOSMessage.Create("On Notification Schedule Result", iOS_Message);
    }

    /// <summary>
    /// Sets the notification.
    /// </summary>
    /// <param name="id">Identifier.</param>
    /// <param name="delay">Delay.</param>
    /// <param name="title">Title.</param>
    /// <param name="message">Message.</param>
    /// <param name="sound">If set to <c>true</c> sound.</param>
    /// <param name="vibrate">If set to <c>true</c> vibrate.</param>
    /// <param name="light">If set to <c>true</c> light.</param>
    public void SetNotification(NOTIFICATION_ID id, long delay, string title, string message, bool sound = true, bool vibrate = true, bool light = true)
    {
        // The fixed colour packs to 73*65536 + 141*256 + 211 = 4820435; alpha is dropped by the
        // packing in SendNotification.
        SendNotification(id.ToInt(), delay, title, message, new Color32(73, 141, 211, 0), sound, vibrate, light, "app_icon");
    }
    /// <summary>
    /// Stops the notification.
    /// </summary>
    public void StopNotification()
    {
        // Walks every NOTIFICATION_ID value and cancels only those that have a stored key, such as
        // the ones written in OnApplicationQuit.
        IEnumerator originalDataEnumerator = Enum.GetValues(typeof(NOTIFICATION_ID)).GetEnumerator();

        while (originalDataEnumerator.MoveNext())
        {
            NOTIFICATION_ID id = (NOTIFICATION_ID)originalDataEnumerator.Current;

            if (EncryptedPlayerPrefs.HasKey(id.ToString()))
            {
                CancelNotification(id.ToInt());
            }
        }
    }

    /// <summary>
    /// Sends the notification.
    /// </summary>
    /// <param name="id">Identifier.</param>
    /// <param name="delay">Delay.</param>
    /// <param name="title">Title.</param>
    /// <param name="message">Message.</param>
    public void SendNotification(int id, System.TimeSpan delay, string title, string message)
    {
        // TotalSeconds is cut through int, so fractions are dropped, e.g. 90.7 s becomes 90; white
        // colour and all three flags on.
        SendNotification(id, (long)(int)delay.TotalSeconds, title, message, Color.white, true, true, true);
    }
    /// <summary>
    /// Sends the notification.
    /// </summary>
    /// <param name="id">Identifier.</param>
    /// <param name="delay">Delay.</param>
    /// <param name="title">Title.</param>
    /// <param name="message">Message.</param>
    /// <param name="bgColor">Background colo.</param>
    /// <param name="sound">If set to <c>true</c> sound.</param>
    /// <param name="vibrate">If set to <c>true</c> vibrate.</param>
    /// <param name="lights">If set to <c>true</c> lights.</param>
    /// <param name="bigIcon">Big icon.</param>
    /// <param name="executeMode">Execute mode.</param>
    public void SendNotification(int id, long delay, string title, string message, Color32 bgColor, bool sound = true, bool vibrate = true, bool lights = true, string bigIcon = "", NotificationExecuteMode executeMode = NotificationExecuteMode.Inexact)
    {
        // Delay goes in milliseconds (60 becomes 60000), message is passed twice, flags become 1
        // or 0, and the colour packs as r*65536 + g*256 + b.
        if (pluginClass != null)
            pluginClass.CallStatic("SetNotification", id, delay * 1000, title, message, message, (sound ? 1 : 0), (vibrate ? 1 : 0), (lights ? 1 : 0), bigIcon, "notify_icon_small", ((int)bgColor.r * 65536 + (int)bgColor.g * 256 + (int)bgColor.b), (int)executeMode, mainActivityClassName);
    }

    /// <summary>
    /// Sends the repeating notification.
    /// </summary>
    /// <param name="id">Identifier.</param>
    /// <param name="delay">Delay.</param>
    /// <param name="timeout">Timeout.</param>
    /// <param name="title">Title.</param>
    /// <param name="message">Message.</param>
    /// <param name="bgColor">Background colo.</param>
    /// <param name="sound">If set to <c>true</c> sound.</param>
    /// <param name="vibrate">If set to <c>true</c> vibrate.</param>
    /// <param name="lights">If set to <c>true</c> lights.</param>
    /// <param name="bigIcon">Big icon.</param>
    public void SendRepeatingNotification(int id, long delay, long timeout, string title, string message, Color32 bgColor, bool sound = true, bool vibrate = true, bool lights = true, string bigIcon = "")
    {
        // Both delay and timeout are turned into milliseconds; unlike SendNotification, no execute
        // mode is passed.
        if (pluginClass != null)
            pluginClass.CallStatic("SetRepeatingNotification", id, delay * 1000, title, message, message, timeout * 1000, (sound ? 1 : 0), (vibrate ? 1 : 0), (lights ? 1 : 0), bigIcon, "notify_icon_small", ((int)bgColor.r * 65536 + (int)bgColor.g * 256 + (int)bgColor.b), mainActivityClassName);
    }
    /// <summary>
    /// Cancels the notification.
    /// </summary>
    /// <param name="id">Identifier.</param>
    public void CancelNotification(int id)
    {
        // Cancels by the same int id used when scheduling.
        if (pluginClass != null)
            pluginClass.CallStatic("CancelNotification", id);
    }

    private void OnApplicationQuit()
    {
        // The whole block runs only with play data loaded and notifications turned on.
        if (GameManager.Instance._playData != null)
        {
            if (GameManager.Instance._playData._isNotification == true)
            {
                // Stored free times are read as raw ticks and compared with GameManager's current
                // UTC time.
                long currentTick = GameManager.Instance.GetUtcTime().Ticks;

                // A stored time of zero means no timer and is skipped.
                if (GameManager.Instance._playData._freeCoinTime != 0)
                {
                    long freeCoinTick = GameManager.Instance._playData._freeCoinTime;

                    // Example: a time one hour ahead is 36,000,000,000 ticks, giving a delay of
                    // 3600 seconds.
                    TimeSpan timeSpan = new TimeSpan(freeCoinTick - currentTick);

                    // Times already reached or passed schedule nothing and store no key.
                    if (timeSpan.Ticks > 0)
                    {
                        SetNotification(NOTIFICATION_ID.FREECOIN, (long)timeSpan.TotalSeconds, MessageManager.Instance.GetMessage(50), MessageManager.Instance.GetMessage(51), true, true, true);

                        // The key lets StopNotification find and cancel this id later; the stored
                        // value is the id itself.
                        EncryptedPlayerPrefs.SetInt(NOTIFICATION_ID.FREECOIN.ToString(), NOTIFICATION_ID.FREECOIN.ToInt());
                    }
                }
                if (GameManager.Instance._playData._freeMeatTime != 0)
                {
                    long freeMeatTick = GameManager.Instance._playData._freeMeatTime;

                    TimeSpan timeSpan = new TimeSpan(freeMeatTick - currentTick);

                    if (timeSpan.Ticks > 0)
                    {
                        // Same title message as the coin reminder, with message 52 as the body.
                        SetNotification(NOTIFICATION_ID.FREEMEAT, (long)timeSpan.TotalSeconds, MessageManager.Instance.GetMessage(50), MessageManager.Instance.GetMessage(52), true, true, true);

                        EncryptedPlayerPrefs.SetInt(NOTIFICATION_ID.FREEMEAT.ToString(), NOTIFICATION_ID.FREEMEAT.ToInt());
                    }
                }
            }
        }
    }

    /// <summary>
    /// Only defers to the base singleton cleanup.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    #endregion
}
