/*
 * Assigns each archive path a replacement path one segment at a time. Results are cached in Names
 * under case-insensitive keys, and targets keeps the reverse mapping so that two different sources
 * landing on the same replacement are rejected.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace PridaRo.Utils
{
    internal sealed class ArchiveObfuscation
    {
        private readonly bool strict;
        private readonly Dictionary<string, string> targets = new(StringComparer.OrdinalIgnoreCase);
        public Dictionary<string, string> Names { get; } = new(StringComparer.OrdinalIgnoreCase);
        public ArchiveObfuscation(bool strict) => this.strict = strict;
        public static bool IsZip(string path) => Path.GetExtension(path ?? string.Empty).Equals(".zip", StringComparison.OrdinalIgnoreCase);
        public static bool IsSupported(string path) => false;

        /// <summary>
        /// Parent folders are mapped recursively as directories, so all children share the same
        /// mapped folder. Directory segments use CryptoUtils.CRC32String, while the last segment of
        /// a file uses the FileUtils helper with the strict flag. A path that is already cached
        /// returns its earlier result, even if it was first mapped with the other directory
        /// setting. A collision throws InvalidOperationException before either dictionary is
        /// changed.
        /// </summary>
        public string Map(string path, bool directory = false)
        {
            string normalized = (path ?? string.Empty).Replace('\\', '/').Trim('/');
            if (normalized.Length == 0) return string.Empty;
            if (Names.TryGetValue(normalized, out string existing)) return existing;
            var parts = normalized.Split('/');
            string parent = parts.Length > 1 ? Map(string.Join("/", parts.Take(parts.Length - 1)), true) : string.Empty;
            string name = directory ? CryptoUtils.CRC32String(parts[^1]) : FileUtils.ObfuscateFileName(parts[^1], strict);
            string target = string.IsNullOrEmpty(parent) ? name : parent + "/" + name;
            if (targets.TryGetValue(target, out string previous) && !previous.Equals(normalized, StringComparison.OrdinalIgnoreCase))
                throw new InvalidOperationException("Obfuscated archive paths collide: " + previous + ", " + normalized);
            targets[target] = normalized;
            Names.Add(normalized, target);
            return target;
        }
    }
}
