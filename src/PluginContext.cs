using Plugin.AutoClosing.App.Models.Config;
using Resto.Front.Api;

namespace Plugin.AutoClosing.App
{
    /// <summary>
    /// The host's services as the plug-in uses them, and the config loaded at start.
    /// </summary>
    public static class PluginContext
    {
        public static IOperationService Operations => Resto.Front.Api.PluginContext.Operations;

        public static INotificationService Notifications => Resto.Front.Api.PluginContext.Notifications;

        public static ILog Logger => Resto.Front.Api.PluginContext.Log;

        public static IPluginConfig PluginConfig { get; set; }
    }
}
