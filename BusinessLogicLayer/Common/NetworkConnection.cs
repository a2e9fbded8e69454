/*
 * Opens an authenticated connection to a remote network resource through the Windows networking
 * API in mpr.dll when constructed, and cancels it on Dispose, so callers wrap their use of the
 * share in a using block. The constructor fills a NetResource with the disk resource type and the
 * remote name. It passes that, with the password and user name from the credentials, to
 * WNetAddConnection2, and any non-zero return becomes a Win32Exception. Dispose cancels the same
 * name once and forces the cancel; a flag makes later calls do nothing.
 */
using System;
using System.ComponentModel;
using System.Net;
using System.Runtime.InteropServices;

namespace BusinessLogicLayer.Common
{
    /// <summary>
    /// Connexion à une ressource du réseau local (mpr.dll) avec des identifiants, fermée par Dispose
    /// </summary>
    public class NetworkConnection : IDisposable
    {
        #region Fields

        /// <summary>
        /// Disk resource type, written into NetResource.ResourceType.
        /// </summary>
        private const int ResourceTypeDisk = 1;

        private readonly string _networkName;
        private bool _isDisposed;

        #endregion

        #region Constructor

        /// <summary>
        /// Ouvre la connexion à la ressource réseau (ex : \\ordinateur)
        /// </summary>
        /// <param name="networkName">Nom de la ressource réseau</param>
        /// <param name="credentials">Identifiants de connexion</param>
        public NetworkConnection(string networkName, NetworkCredential credentials)
        {
            // Kept because Dispose must cancel the connection by the same name it was opened with.
            this._networkName = networkName;
            NetResource netResource = new NetResource { ResourceType = ResourceTypeDisk, RemoteName = networkName };
            // The native signature takes the password before the user name. Flags 0 asks for no
            // extra option such as remembering the connection. A result of 0 means success.
            int result = WNetAddConnection2(netResource, credentials.Password, credentials.UserName, 0);
            if (result != 0)
            {
                // The exception aborts construction, so callers never receive an instance for a
                // connection that failed to open.
                throw new Win32Exception(result, string.Format("Connexion à {0} impossible (erreur {1}).", networkName, result));
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Ferme la connexion
        /// </summary>
        public void Dispose()
        {
            if (!this._isDisposed)
            {
                // The return value is ignored. Force true closes the connection even if files on
                // it are still open, and flags 0 leaves any stored profile untouched.
                WNetCancelConnection2(this._networkName, 0, true);
                this._isDisposed = true;
            }
        }

        #endregion

        #region mpr.dll

        [DllImport("mpr.dll")]
        private static extern int WNetAddConnection2(NetResource netResource, string password, string username, int flags);

        [DllImport("mpr.dll")]
        private static extern int WNetCancelConnection2(string name, int flags, bool force);

        /// <summary>
        /// Sequential layout makes the fields marshal in the order of the native NETRESOURCE
        /// structure. Being a class, it is passed by reference, and fields left unset stay 0 or
        /// null.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private class NetResource
        {
            public int Scope;
            public int ResourceType;
            public int DisplayType;
            public int Usage;
            public string LocalName;
            public string RemoteName;
            public string Comment;
            public string Provider;
        }

        #endregion
    }
}
