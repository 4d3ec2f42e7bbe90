/*
 * Holds the settable delegate that FileManager calls to build its file service.
 */
using System;

namespace EltaTo.Managers
{
    public static class FileFactory
    {
        public static Func<Interfaces.IFileService> Create { get; set; }
    }
}
