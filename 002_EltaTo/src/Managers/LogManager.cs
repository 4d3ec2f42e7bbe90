/*
 * Keeps an in-memory queue of event log entries and saves it as one indented JSON archive in a
 * file named "log" under the app data folder. Log and its dated overload build entries and enqueue
 * them, which marks the queue dirty. Save writes the file only when the queue is dirty, RestoreLog
 * replaces the queue with the file's contents, and Upload sends a copy of the queue to the log
 * service. Whichever method first needs the queue creates it, and failures while saving or
 * restoring are logged as error entries.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using EltaTo.Models;
using EltaTo.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace EltaTo.Managers
{
    public class LogManager
    {
        /// <summary>
        /// _isDirty is set by each enqueue and cleared only after a successful write or after too
        /// many failed ones; Save does nothing while it is false.
        /// </summary>
        bool _isInitialized, _isDirty;
        string _logPath;

        ConcurrentQueue<EventLog> _eventLogs;


        /// <summary>
        /// Consecutive failed saves allowed before Save gives up: with 5, failures one to four each
        /// log the error and keep the queue dirty, and the fifth clears both the flag and the
        /// counter.
        /// </summary>
        const int MAXFAILCOUNT = 5;
        int _failSaveCount = 0;

        static readonly Lazy<LogManager> _instance = new Lazy<LogManager>(() => new LogManager());
        public static LogManager Current
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _instance.Value;
            }
        }

        CancellationTokenSource _cts;

        [MethodImpl(MethodImplOptions.NoInlining)]
        LogManager()
        {
            var rootDir = PathFinder.GetDataFolder();
            _logPath = Path.Combine(rootDir, "log");

        }

        public string LogPath
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _logPath;
            }
        }

        public ConcurrentQueue<EventLog> EventLogs
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _eventLogs;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Clear()
        {
            // Clearing does not touch _isDirty, so the file on disk keeps its old entries until a
            // later entry marks the log dirty and Save runs.
            if (_eventLogs == null)
            {
                _eventLogs = new ConcurrentQueue<EventLog>();
            }

            while (_eventLogs.TryDequeue(out var log))
            {

            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Log(string description, bool isError)
        {
            // The time is taken in UTC here, and the login state is read at the moment of logging,
            // not when saving.
            EventLog log = new EventLog()
            {
                Description = description,
                IsError = isError,
                DateLogged = DateTime.UtcNow,
                IsLoggedIn = Settings.Current.IsLoggedIn,
                Id = Guid.NewGuid().ToString()
            };
            EnqueueLog(log);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Log(string description, bool isError, DateTime dateLogged)
        {
            // dateLogged is stored as given, with no conversion to UTC.
            EventLog log = new EventLog()
            {
                Description = description,
                IsError = isError,
                DateLogged = dateLogged,
                IsLoggedIn = Settings.Current.IsLoggedIn,
                Id = Guid.NewGuid().ToString()
            };
            EnqueueLog(log);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void EnqueueLog(EventLog log)
        {
            if (_eventLogs == null)
            {
                _eventLogs = new ConcurrentQueue<EventLog>();
            }

            _eventLogs.Enqueue(log);
            _isDirty = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RestoreLog()
        {
            var rootDir = PathFinder.GetDataFolder();
            var logPath = Path.Combine(rootDir, "log");

            if (File.Exists(logPath))
            {
                try
                {
                    var json = File.ReadAllText(logPath);
                    var archive = JsonConvert.DeserializeObject<EventLogArchive>(json);

                    // The queue is replaced rather than merged, so entries logged before the
                    // restore are dropped: three pending entries and a file holding ten leave ten.
                    _eventLogs = new ConcurrentQueue<EventLog>();
                    foreach (var log in archive.EventLogs)
                    {
                        _eventLogs.Enqueue(log);
                    }
                    _isInitialized = true;
                }
                catch (Exception ex)
                {
                    // Logging the error enqueues it and sets _isDirty, so the next Save writes
                    // that entry.
                    Log(ex.Message, true);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Save()
        {
            if (!_isDirty)
                return;

            var rootDir = PathFinder.GetDataFolder();
            var logPath = Path.Combine(rootDir, "log");

            try
            {
                // DateSaved uses local time, while Log stamps entries in UTC.
                EventLogArchive archive = new EventLogArchive
                {
                    DateSaved = DateTime.Now
                };

                if (_eventLogs == null)
                    _eventLogs = new ConcurrentQueue<EventLog>();

                // ToList copies the current entries, so entries enqueued while the archive is
                // serialized do not change it.
                archive.EventLogs = _eventLogs.ToList();

                var json = JsonConvert.SerializeObject(archive, Formatting.Indented, new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore
                });

                File.WriteAllText(logPath, json);

                _isDirty = false;
                _failSaveCount = 0;
            }
            catch (Exception ex)
            {
                _failSaveCount++;

                if (_failSaveCount >= MAXFAILCOUNT)
                {
                    _isDirty = false;
                    _failSaveCount = 0;
                }
                else
                {
                    // Logging the failure sets _isDirty again, so the next Save retries with this
                    // new entry.
                    Log(ex.Message, true);
                }
            }
        }

        /// <summary>
        /// Sends the held entries to the log service as one generic log.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<JObject> Upload(string reference)
        {
            // Works on a copy; the queue and _isDirty are left as they are, so uploaded entries
            // remain and are sent again on the next upload.
            var entries = _eventLogs?.ToList() ?? new List<EventLog>();
            // Summary counts the entries, for example "12 events" for twelve, and Data carries
            // them as a JSON string nested inside the outer serialized log.
            var log = new GenericLog
            {
                Summary = $"{entries.Count} events",
                Data = JsonConvert.SerializeObject(entries),
                Module = Constants.APPLICATION_ID,
                Type = "eventlog"
            };
            return await WebApi.Log.Current(JsonConvert.SerializeObject(log), reference).ConfigureAwait(false);
        }
    }
}
