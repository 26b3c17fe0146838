using System.IO;
using Newtonsoft.Json;
using Plugin.AutoClosing.App.Handlers;
using Plugin.AutoClosing.App.Models.Config;
using Resto.Front.Api;

namespace Plugin.AutoClosing.App
{
    /// <summary>
    /// The class that the host constructs: loads the config and starts the order change handler.
    /// </summary>
    public class AutoClosingPlugin : IFrontPlugin
    {
        private readonly OrderChangeHandler orderChangeHandler;

        public AutoClosingPlugin()
        {
            PluginContext.PluginConfig = LoadConfig();
            orderChangeHandler = new OrderChangeHandler();
        }

        /// <summary>
        /// Reads config.json from the host's configs folder, copying the default one shipped beside
        /// the plug-in's DLL there first when there is none.
        /// </summary>
        private static IPluginConfig LoadConfig()
        {
            var configsDirectory = Resto.Front.Api.PluginContext.Integration.GetConfigsDirectoryPath();
            var configPath = Path.Combine(configsDirectory, "config.json");
            if (!File.Exists(configPath))
            {
                Directory.CreateDirectory(configsDirectory);
                File.Copy(Path.Combine(Path.GetDirectoryName(typeof(AutoClosingPlugin).Assembly.Location), "config.json"), configPath);
            }

            return JsonConvert.DeserializeObject<PluginConfig>(File.ReadAllText(configPath));
        }

        public void Dispose()
        {
            orderChangeHandler.Dispose();
        }
    }
}
