/*
 * Gives config.json its shape. ClosedTypes.ClosedType picks which rule set is in force, and
 * JsonSubtypes reads each Versions entry as V1 or V2 by its VersionType string.
 */
using System.Collections.Generic;
using JsonSubTypes;
using Newtonsoft.Json;
using Plugin.AutoClosing.App.Models.Enums;

namespace Plugin.AutoClosing.App.Models.Config
{
    public interface IPluginConfig
    {
        ClosedTypes ClosedTypes { get; }
        List<PluginVersion> Versions { get; }
    }

    public class PluginConfig : IPluginConfig
    {
        public ClosedTypes ClosedTypes { get; set; }
        public List<PluginVersion> Versions { get; set; }
    }

    public class ClosedTypes
    {
        /// <summary>
        /// Newtonsoft reads it from the member name, such as "OrderStatus".
        /// </summary>
        public ClosedTypeEnum ClosedType { get; set; }
    }

    /// <summary>
    /// One entry of Versions; its "VersionType" picks the rule set, V1 or V2.
    /// </summary>
    [JsonConverter(typeof(JsonSubtypes), nameof(VersionType))]
    [JsonSubtypes.KnownSubType(typeof(V1), "V1")]
    [JsonSubtypes.KnownSubType(typeof(V2), "V2")]
    public abstract class PluginVersion
    {
        public string VersionType { get; set; }
    }
}
