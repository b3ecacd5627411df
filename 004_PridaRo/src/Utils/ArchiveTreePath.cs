/*
 * Builds a separator-joined path for a node in any class-based tree by walking parent links
 * through caller-supplied delegates, collecting names on a stack so they come out root-first.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace PridaRo.Utils
{
    public static class ArchiveTreePath
    {
        /// <summary>
        /// Builds a filesystem-style path for an archive tree node.
        /// By default, the archive root itself is excluded.
        /// </summary>
        public static string GetPath<T>(
            T node,
            T archiveRoot,
            Func<T, T> getParent,
            Func<T, string> getName,
            bool includeRoot = false) where T : class
        {
            Stack<string> parts = new();

            // The walk stops when it reaches archiveRoot (by reference) or runs out of parents.
            // Empty names are skipped. Example: root R > A > B gives "A\B", or "R\A\B" with
            // includeRoot set.
            for (T current = node; current != null; current = getParent(current))
            {
                bool isRoot = ReferenceEquals(current, archiveRoot);
                if (isRoot && !includeRoot)
                    break;

                string name = getName(current);
                if (!string.IsNullOrEmpty(name))
                    parts.Push(name);

                if (isRoot)
                    break;
            }

            return string.Join(Path.DirectorySeparatorChar, parts);
        }
    }
}
