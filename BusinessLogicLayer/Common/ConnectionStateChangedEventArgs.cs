using ConstantLayer.Constants;
using System;

namespace BusinessLogicLayer.Common
{
    /// <summary>
    /// rise when a change in the connection state is done (to get updated)
    /// </summary>
    public class ConnectionStateChangedEventArgs : EventArgs
    { 
        /// <summary>
        /// The connection type concerned (FTP, MAIL or UNKNOW)
        /// </summary>
        private readonly ConnectionType _ConnectionType;

        /// <summary>
        /// The state of the connection. (Success, faild, etc...)
        /// </summary>
        private readonly ConnectionState _ConnectionState;

        /// <summary>
        /// in the case of a failed connection, this is the number of failed attempts
        /// </summary>
        private readonly int _NumberFailedAttempts;

 
        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="ConnectionType">The connection type concerned (FTP, MAIL or UNKNOW)</param>        
        /// <param name="ConnectionState">The state of the connection. (Success, faild, etc...)</param>        
        public ConnectionStateChangedEventArgs(ConnectionType ConnectionType, ConnectionState ConnectionState)
        {
            this._ConnectionType=ConnectionType;
            this._ConnectionState=ConnectionState;
            this._NumberFailedAttempts=0;
        }

        /// <summary>
        /// New constructor with number of failed attempts
        /// </summary>
        /// <param name="ConnectionType">The connection type concerned (FTP, MAIL or UNKNOW)</param>        
        /// <param name="ConnectionState">The state of the connection. (Success, faild, etc...)</param>        
        /// <param name="NumberFailedAttempts">in the case of a failed connection, this is the number of failed attempts</param>        
        public ConnectionStateChangedEventArgs(ConnectionType ConnectionType, ConnectionState ConnectionState, int NumberFailedAttempts)
        {
            this._ConnectionType = ConnectionType;
            this._ConnectionState = ConnectionState;
            this._NumberFailedAttempts = NumberFailedAttempts;
        }

        #region getter
        /// <summary>
        /// gets the connection type
        /// </summary>        
        public ConnectionType ConnectionType
        { 
            get{ return _ConnectionType;}
        }
        
        /// <summary>
        /// Gets the connection state.
        /// </summary>        
        public ConnectionState ConnectionState
        {
            get{return _ConnectionState;}
        }

        /// <summary>
        /// Gets the number failed attempts.(to use if connection state is failed)
        /// </summary>        
        public int NumberFailedAttempts
        {
            get{return _NumberFailedAttempts;}
        }
        #endregion 

    }
}
