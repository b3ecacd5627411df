/*
 * Describes a backup as a JSON manifest. Newtonsoft.Json maps each property to a fixed camel-case
 * key. Unless a caller overrides them, the defaults describe a version-1 backup of type profile
 * whose data is stored under data/profile.
 */
using Newtonsoft.Json;
using System;

namespace PridaRo.Utils
{
    internal sealed class ElmeNexBackupManifest
    {
        [JsonProperty("format")]
        public string Format { get; set; } = "com.elmenex.backup";

        [JsonProperty("formatVersion")]
        public int FormatVersion { get; set; } = 1;

        [JsonProperty("application")]
        public string Application { get; set; }

        [JsonProperty("dataType")]
        public string DataType { get; set; } = "profile";

        [JsonProperty("profileName")]
        public string ProfileName { get; set; }

        [JsonProperty("profileFolder")]
        public string ProfileFolder { get; set; }

        [JsonProperty("createdUtc")]
        public DateTime CreatedUtc { get; set; }

        [JsonProperty("dataPath")]
        public string DataPath { get; set; } = "data/profile";

        [JsonProperty("restoreScript")]
        public string RestoreScript { get; set; }
    }
}
