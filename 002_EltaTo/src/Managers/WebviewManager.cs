/*
 * Holds only an enum of three function names, numbered 0, 1 and 2 in declaration order.
 */
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using EltaTo.Interfaces;
using EltaTo.Models;
using EltaTo.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace EltaTo.Managers
{
    public static class WebviewManager
    {
        public enum FunctionName
        {
            Description,
            Manifest,
            MednotesPrint
        }
    }
}
