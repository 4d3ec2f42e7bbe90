using System;
using System.Collections.Generic;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using EltaTo.Models;
using EltaTo.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using System.ComponentModel;
using Xamarin.Essentials;

namespace EltaTo.Managers
{
    public partial class ConfigurationManager : INotifyPropertyChanged
    {
        static Configuration _config;

        static readonly Lazy<ConfigurationManager> _instance = new Lazy<ConfigurationManager>(() => new ConfigurationManager());
        public static ConfigurationManager Current
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _instance.Value;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        ConfigurationManager()
        {
        }

        public Configuration Config
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _config;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _config = value;
            }
        }

        public static string SearchUrl
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (_config == null)
                    return string.Empty;

                var configMode = Current.ConfigMode;

#if DEBUG
                var searchUrl = Preferences.Get(configMode == 0 ? "searchurl_dev" : "searchurl_prod", string.Empty);
                if (!string.IsNullOrWhiteSpace(searchUrl))
                {
                    return searchUrl;
                }

                searchUrl = configMode == 0 ? _config.SearchUrlDev : _config.SearchUrlProd;

                if (string.IsNullOrWhiteSpace(searchUrl))
                {
                    searchUrl = _config.SearchUrl;
                }
                return searchUrl;
#else
                return configMode == 0 ? _config.SearchUrlDev : _config.SearchUrlProd;
#endif
            }
        }

        public static string TransactionUrl
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (_config == null)
                    return string.Empty;

                var configMode = Current.ConfigMode;
#if DEBUG
                var transactionUrl = Preferences.Get(configMode == 0 ? "transactionurl_dev" : "transactionurl_prod", string.Empty);
                if (!string.IsNullOrWhiteSpace(transactionUrl))
                {
                    return transactionUrl;
                }

                transactionUrl = configMode == 0 ? _config.TransactionUrlDev : _config.TransactionUrlProd;

                if (string.IsNullOrWhiteSpace(transactionUrl))
                {
                    transactionUrl = _config.TransactionUrl;
                }
                return transactionUrl;
#else
                return configMode == 0 ? _config.TransactionUrlDev : _config.TransactionUrlProd;
#endif
            }
        }

        public static string LogUrl
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (_config == null)
                    return string.Empty;

                var configMode = Current.ConfigMode;
#if DEBUG
                var logUrl = Preferences.Get(configMode == 0 ? "logurl_dev" : "logurl_prod", string.Empty);
                if (!string.IsNullOrWhiteSpace(logUrl))
                {
                    return logUrl;
                }

                logUrl = configMode == 0 ? _config.LogUrlDev : _config.LogUrlProd;

                if (string.IsNullOrWhiteSpace(logUrl))
                {
                    logUrl = _config.LogUrl;
                }
                return logUrl;
#else
                return configMode == 0 ? _config.LogUrlDev : _config.LogUrlProd;
#endif
            }
        }

        public static List<string> BrowserOnlyPaths
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (_config == null)
                    return new List<string>();

                return _config.BrowserOnlyPaths;
            }
        }

        public static List<string> WhiteListPaths
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (_config == null)
                    return new List<string>();

                return _config.WhiteListPaths;
            }
        }

        public static string SearchPharmacyUrl
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (_config == null)
                    return string.Empty;

                return _config.SearchPharmacyUrl;
            }
        }

        public static string SearchPharmacyByZipUrl
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (_config == null)
                    return string.Empty;

                return _config.SearchPharmacyByZipUrl;
            }
        }

        public static string SearchPharmacyByLocationUrl
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (_config == null)
                    return string.Empty;

                return _config.SearchPharmacyByLocationUrl;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string name = "")
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
    }
}
