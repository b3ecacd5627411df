/*
 * Bundles an archive's StorageFile with a Guid in one object.
 */
using System;
using Windows.Storage;

namespace PridaRo.Models
{
    public class CorePageParcel
    {
        public StorageFile ArchiveFile { get; set; }
        public Guid ArchiveGuid { get; set; }
    }
}
