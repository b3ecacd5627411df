/*
 * Shows desktop toast notifications through the community toolkit's compat notification manager
 * and runs a stored callback when the user activates one. Initialize subscribes the activation
 * handler. TryShowToast stores the callback under a group/tag key that is also the toast's launch
 * argument, so the activation event can find it. Every public method catches all exceptions and
 * reports failure instead of throwing.
 */
using System;
using System.Collections.Concurrent;
using Windows.UI.Notifications;
using Microsoft.Toolkit.Uwp.Notifications;

namespace PridaRo.Utils
{
    internal static class DesktopToastHelper
    {
        private const string AppId = "ElmeNex.PridaRo";
        private const string CompressionCompletedTag = "compression-completed";
        private const string CompressionGroup = "compression";

        /// <summary>
        /// Maps launch arguments to callbacks; a later toast with the same group and tag replaces
        /// the earlier callback, and a null callback leaves the stored one in place.
        /// </summary>
        private static readonly ConcurrentDictionary<string, Action> activatedHandlers = new ConcurrentDictionary<string, Action>();
        private static bool initialized;

        public static void Initialize()
        {
            if (initialized)
                return;

            try
            {
                ToastNotificationManagerCompat.OnActivated += ToastNotificationManagerCompat_OnActivated;
                // Set only after the subscription succeeds, so a failed attempt is tried again on
                // the next call.
                initialized = true;
            }
            catch
            {
                // Toast initialization must never block compression completion.
            }
        }

        public static bool TryShowToast(string title, string message, Action activated, string tag = CompressionCompletedTag, string group = CompressionGroup)
        {
            try
            {
                Initialize();
                if (!initialized)
                    return false;

                // With the default arguments the key is "compression/compression-completed".
                string actionId = group + "/" + tag;
                if (activated != null)
                    activatedHandlers[actionId] = activated;

                // Title, message and key are XML-escaped so characters such as < or & cannot break
                // the toast markup.
                string xml = $@"<toast launch=""{EscapeXml(actionId)}"">
    <visual>
        <binding template=""ToastGeneric"">
            <text>{EscapeXml(title)}</text>
            <text>{EscapeXml(message)}</text>
        </binding>
    </visual>
</toast>";

                var xmlDoc = new global::Windows.Data.Xml.Dom.XmlDocument();
                xmlDoc.LoadXml(xml);

                // Tag and group let ClearCompressionCompletedToast remove the toast later; it
                // expires after 10 minutes.
                var toast = new ToastNotification(xmlDoc)
                {
                    Tag = tag,
                    Group = group,
                    ExpirationTime = DateTimeOffset.Now.AddMinutes(10)
                };

                ToastNotificationManagerCompat.CreateToastNotifier().Show(toast);
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static void ClearCompressionCompletedToast()
        {
            try
            {
                Initialize();
                if (initialized)
                    ToastNotificationManagerCompat.History.Remove(CompressionCompletedTag, CompressionGroup);
            }
            catch
            {
                // Best effort only.
            }
        }

        private static void ToastNotificationManagerCompat_OnActivated(Microsoft.Toolkit.Uwp.Notifications.ToastNotificationActivatedEventArgsCompat e)
        {
            // Arguments with no stored callback are ignored.
            if (activatedHandlers.TryGetValue(e.Argument, out Action handler))
                handler?.Invoke();
        }

        private static string EscapeXml(string value)
        {
            return System.Security.SecurityElement.Escape(value ?? string.Empty) ?? string.Empty;
        }
    }
}
