// Plain stand-in for the push-notification plugin: a real push needs a phone and a push service.
// Register issues a device token and tells the listener; no message is ever sent here.
using System;
using Newtonsoft.Json.Linq;
using PushNotification.Plugin.Abstractions;

namespace PushNotification.Plugin.Abstractions
{
    public enum DeviceType
    {
        Android,
        iOS
    }

    public interface IPushNotificationListener
    {
        void OnMessage(JObject parameters, DeviceType deviceType);

        void OnRegistered(string Token, DeviceType deviceType);

        void OnUnregistered(DeviceType deviceType);

        void OnError(string message, DeviceType deviceType);

        bool ShouldShowNotification();
    }
}

namespace PushNotification.Plugin
{
    public static class CrossPushNotification
    {
        public static IPushNotificationListener PushNotificationListener { get; private set; }

        public static PushNotificationImplementation Current { get; } = new PushNotificationImplementation();

        public static void Initialize<T>() where T : IPushNotificationListener, new()
        {
            PushNotificationListener = new T();
        }
    }

    public class PushNotificationImplementation
    {
        public string Token { get; private set; }

        public void Register()
        {
            Token = Guid.NewGuid().ToString("N");
            CrossPushNotification.PushNotificationListener.OnRegistered(Token, DeviceType.Android);
        }
    }
}
