// Stands in for Plugin.PushNotification (the push plugin is not served here).
using System;
using System.Collections.Generic;

namespace Plugin.PushNotification
{
    public class PushNotificationTokenEventArgs : EventArgs
    {
        public PushNotificationTokenEventArgs(string token)
        {
            Token = token;
        }

        public string Token { get; }
    }

    public class PushNotificationDataEventArgs : EventArgs
    {
        public PushNotificationDataEventArgs(IDictionary<string, object> data)
        {
            Data = data;
        }

        public IDictionary<string, object> Data { get; }
    }

    /// <summary>
    /// The phone's push service: the device raises a new token and each notification that arrives.
    /// </summary>
    public class CrossPushNotification
    {
        public static CrossPushNotification Current { get; } = new CrossPushNotification();

        public event EventHandler<PushNotificationTokenEventArgs> OnTokenRefresh;

        public event EventHandler<PushNotificationDataEventArgs> OnNotificationReceived;

        /// <summary>
        /// The device calls this when the push service gives the phone a new token.
        /// </summary>
        public void RaiseTokenRefresh(string token)
        {
            OnTokenRefresh?.Invoke(this, new PushNotificationTokenEventArgs(token));
        }

        /// <summary>
        /// The device calls this when a notification arrives, with its data (e.g. "title", "body").
        /// </summary>
        public void RaiseNotificationReceived(IDictionary<string, object> data)
        {
            OnNotificationReceived?.Invoke(this, new PushNotificationDataEventArgs(data));
        }

        /// <summary>
        /// The device calls this when the phone switches off: the app's handlers go with the app.
        /// </summary>
        public void Apagar()
        {
            OnTokenRefresh = null;
            OnNotificationReceived = null;
        }
    }
}
