using System.Collections.Generic;

namespace BusinessEntities.TransverseEntities
{
    public enum BlackListFunctionality
    {
        /// <summary>
        /// Functionality used to block incorrect passworded trials
        /// </summary>
        PASSWORD_MODULE,
        /// <summary>
        /// Functionality used to block usage of WebCam module by client
        /// </summary>
        WEBCAM_MODULE,        
        /// <summary>
        /// Block the use of the default Smtp server in WebCam Module
        /// </summary>
        WEBCAM_USE_DEFAULT_SMTP
    }

    public enum BlackListType
    {
        /// <summary>
        /// Magasin was blacklisted with enough tries to reach this level.
        /// Warning Message could be display but functionnality remain available 
        /// </summary>
        WARNING,
        /// <summary>
        /// Magasin was balcklisted to the maximum trial possible. Functionality
        /// will be blocked until manual Black List clearing
        /// </summary>
        BLOCKING
    }
}
