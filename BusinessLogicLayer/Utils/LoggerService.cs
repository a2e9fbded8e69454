using System;
using log4net;

namespace BusinessLogicLayer.Utils
{
    /// <summary>
    /// Module de l'application à l'origine d'un message de log
    /// </summary>
    public enum LogModule
    {
        KERNEL,
        WEBCAM,
        USER,
        Utils,
        COMMON
    }

    /// <summary>
    /// Niveau d'un message de log
    /// </summary>
    public enum LogType
    {
        INFORMATION,
        WARNING,
        ERROR
    }

    /// <summary>
    /// Service de journalisation (log4net, configuré par le programme) : un logger par module
    /// </summary>
    public static class LoggerService
    {
        #region Methods

        /// <summary>
        /// Ecrit un message dans le log du module
        /// </summary>
        public static void Log(LogModule module, LogType type, string message)
        {
            Log(module, type, message, null);
        }

        /// <summary>
        /// Ecrit un message, et l'exception qui l'accompagne, dans le log du module
        /// </summary>
        public static void Log(LogModule module, LogType type, string message, Exception exception)
        {
            ILog logger = LogManager.GetLogger(typeof(LoggerService).Assembly, module.ToString());
            switch (type)
            {
                case LogType.ERROR:
                    logger.Error(message, exception);
                    break;
                case LogType.WARNING:
                    logger.Warn(message, exception);
                    break;
                default:
                    logger.Info(message, exception);
                    break;
            }
        }

        #endregion
    }

    /// <summary>
    /// Fournit les loggers log4net nommés par type
    /// </summary>
    public static class Logger
    {
        /// <summary>
        /// Retourne le logger du type donné
        /// </summary>
        public static ILog GetLogger(Type type)
        {
            return LogManager.GetLogger(type);
        }
    }
}
