/*
 * Provides one shared FileManager whose Service comes from a single call to FileFactory.Create
 * when the instance is built.
 */
using System;
using System.Runtime.CompilerServices;
using ModernHttpClient;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using static EltaTo.Constants;
using EltaTo.Models;
using EltaTo.Interfaces;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace EltaTo.Managers
{
	public class FileManager 
	{
        private static readonly Lazy<FileManager> _instance = new Lazy<FileManager>(() => new FileManager());
        /// <summary>
        /// The initializer forces the lazy value when the type is initialized, so Create must be
        /// assigned before FileManager is first used.
        /// </summary>
        public static FileManager Current { get; } = _instance.Value;

        public readonly IFileService Service;




        private FileManager()
        {
            Service = FileFactory.Create();
        }
    }
}
