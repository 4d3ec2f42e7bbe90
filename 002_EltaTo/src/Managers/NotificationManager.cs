/*
 * Provides one shared notification service, made by calling the factory delegate held in
 * NotificationFactory.Create when Current is first read.
 */
using System;
using System.Net.Http;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using EltaTo.Interfaces;
using EltaTo.Managers;
using EltaTo.Models;
using EltaTo.Utils;

namespace EltaTo.Managers
{
    public class NotificationManager
    {
        static readonly Lazy<NotificationManager> _instance = new Lazy<NotificationManager>(() => new NotificationManager());
        public static NotificationManager Current
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _instance.Value;
            }
        }

        public readonly INotificationService Service;

        [MethodImpl(MethodImplOptions.NoInlining)]
        NotificationManager()
        {
            // Create must be assigned before the first read of Current; the service it returns
            // then stays fixed for the instance, and later changes to the delegate do not affect
            // it.
            Service = NotificationFactory.Create();
        }
    }

    public static class NotificationFactory
    {
        static Func<INotificationService> _create;
        /// <summary>
        /// Any code can set the delegate, but the getter is internal, so only this assembly can
        /// read it.
        /// </summary>
        public static Func<INotificationService> Create
        {
            internal get
            {
                return _create;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _create = value;
            }
        }
    }
}
