// Stands in for Stan's Assets "IOS Native" plug-in (SA.*, ISN_*, IOSMessage): a plain device that grants
// remote-notification registration, allows alerts, sounds and badges, and records (and prints to stderr)
// the local notifications scheduled.
using System;
using System.Collections.Generic;
using SA.Common.Models;

namespace SA.Common.Pattern
{
    public abstract class Singleton<T> where T : class, new()
    {
        private static T _instance;
        public static T Instance => _instance ??= new T();
    }
}

namespace SA.Common.Models
{
    public class Error
    {
        public Error(int code, string message)
        {
            Code = code;
            Message = message;
        }

        public int Code { get; }
        public string Message { get; }
    }

    public class Result
    {
        public Result(Error error = null) => Error = error;

        public bool IsSucceeded => Error == null;
        public Error Error { get; }
    }
}

[Flags]
public enum ISN_NotificationType { None = 0, Badge = 1, Sound = 2, Alert = 4 }

public class ISN_DeviceToken
{
    public ISN_DeviceToken(string deviceId) => DeviceId = deviceId;

    public string DeviceId { get; }
}

public class ISN_RemoteNotificationsRegistrationResult : Result
{
    public ISN_RemoteNotificationsRegistrationResult(ISN_DeviceToken token) => Token = token;

    public ISN_DeviceToken Token { get; }
}

public class ISN_RemoteNotificationsController : SA.Common.Pattern.Singleton<ISN_RemoteNotificationsController>
{
    public void RegisterForRemoteNotifications(Action<ISN_RemoteNotificationsRegistrationResult> callback = null)
    {
        Console.Error.WriteLine("[iOS] registered for remote notifications");
        // Registration succeeds at once, with the machine's name as the device id, where a real
        // device gets its token from Apple's push service.
        callback?.Invoke(new ISN_RemoteNotificationsRegistrationResult(new ISN_DeviceToken(Environment.MachineName)));
    }
}

public class ISN_LocalNotification
{
    public ISN_LocalNotification(DateTime time, string message, bool useSound = true)
    {
        Date = time;
        Message = message;
        UseSound = useSound;
    }

    public DateTime Date { get; }
    public string Message { get; }
    public bool UseSound { get; }
    public string Data { get; private set; } = "";
    public int Badges { get; private set; }

    public void SetData(string data) => Data = data;

    public void SetBadgesNumber(int badges) => Badges = badges;

    public void Schedule() => ISN_LocalNotificationsController.Instance.ScheduleNotification(this);
}

public class ISN_LocalNotificationsController : SA.Common.Pattern.Singleton<ISN_LocalNotificationsController>
{
    public static event Action<Result> OnNotificationScheduleResult;

    /// <summary>
    /// Always all three types, whatever the user has allowed on the device.
    /// </summary>
    public static ISN_NotificationType AllowedNotificationsType => ISN_NotificationType.Alert | ISN_NotificationType.Sound | ISN_NotificationType.Badge;

    // What the device has scheduled, in order.
    public List<ISN_LocalNotification> Scheduled { get; } = new();

    public void ScheduleNotification(ISN_LocalNotification notification)
    {
        Scheduled.Add(notification);
        Console.Error.WriteLine("[iOS] local notification at {0:yyyy-MM-dd HH:mm:ss}: \"{1}\" badges {2} sound {3}", notification.Date, notification.Message, notification.Badges, notification.UseSound);
        // Every scheduling reports success, and nothing is ever delivered.
        OnNotificationScheduleResult?.Invoke(new Result());
    }
}

public class IOSMessage
{
    public static IOSMessage Create(string title, string message)
    {
        // Only prints: no dialog is shown, and nothing waits for a button.
        Console.Error.WriteLine("[iOS] message \"{0}\": {1}", title, message);
        return new IOSMessage();
    }
}
