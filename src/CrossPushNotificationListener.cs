using System.Linq;
using PushNotification.Plugin;
using PushNotification.Plugin.Abstractions;
using Newtonsoft.Json.Linq;

namespace DemoMobileApp
{
    /// <summary>
    /// Push Notification Listener
    /// </summary>
    public class CrossPushNotificationListener : IPushNotificationListener
    {
        /// <summary>
        /// Fires when a push notification is received
        /// </summary>
        void IPushNotificationListener.OnMessage(JObject parameters, DeviceType deviceType)
        {
            
        }

        /// <summary>
        /// Fires when a Push registration is successful
        /// </summary>

        void IPushNotificationListener.OnRegistered(string Token, DeviceType deviceType)
        {
           
        }

        /// <summary>
        /// Fires when app is unregistered from the push notifications
        /// </summary>

        void IPushNotificationListener.OnUnregistered(DeviceType deviceType)
        {
            
        }

        /// <summary>
        /// Fires when an error is detected with the push notifications
        /// </summary>

        void IPushNotificationListener.OnError(string message, DeviceType deviceType)
        {
            
        }

        /// <summary>
        /// Return false to prevent the foreground/background notifications from showing automatically
        /// </summary>

        bool IPushNotificationListener.ShouldShowNotification()
        {
            // Returning true lets every notification show automatically, in the foreground and the
            // background.
            return true;
        }
    }
}
