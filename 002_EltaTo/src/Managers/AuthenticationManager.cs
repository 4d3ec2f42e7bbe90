using System;
using EltaTo.Analytics;
using static EltaTo.Constants;
using Xamarin.Essentials;

namespace EltaTo.Managers
{
    /// <summary>
    /// Manages authentication
    /// </summary>
    public class AuthenticationManager
    {
        /// <summary>
        /// Created on first read of Current and reused after that, so every subscriber shares one
        /// AccessResolved event.
        /// </summary>
        private static AuthenticationManager _authenticationManager;

        /// <summary>
        /// Handlers run on the thread that calls OnAccessResolved.
        /// </summary>
        public event EventHandler<AccessResolvedEventArgs> AccessResolved;
         
        /// <summary>
        /// Constructor
        /// </summary>
        AuthenticationManager()
        {
        }
        /// <summary>
        /// Gets the authentication manager instance
        /// </summary>
        /// 
        public static AuthenticationManager Current
        {
            get
            {
                if (_authenticationManager == null)
                    _authenticationManager = new AuthenticationManager();

                return _authenticationManager;
            }
        }

        /// <summary>
        /// Raise the sign in result event
        /// </summary>
        /// <param name="e">The result event arguments</param>
        public void OnAccessResolved(AccessResolvedEventArgs e)
        {
            // With no subscribers this does nothing, because of the null-conditional invoke.
            AccessResolved?.Invoke(this, e);
        }
    }
}
