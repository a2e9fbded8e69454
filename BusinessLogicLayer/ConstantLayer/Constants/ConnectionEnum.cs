namespace ConstantLayer.Constants
{
    /// <summary>
    /// Type de connexion utilisée pour le transfert des images
    /// </summary>
    public enum ConnectionType
    {
        FTP,
        SMTP,
        LAN
    }

    /// <summary>
    /// Etat d'une connexion : Unknown à BlockedByFullVersionLimitation sont les états du service de transfert,
    /// Connected et Disconnected les résultats des tests de connexion
    /// </summary>
    public enum ConnectionState
    {
        Unknown,
        Initializing,
        Ok,
        Ko,
        TempSuspended,
        Suspended,
        BlockedByFullVersionLimitation,
        DirectoryNotExists,
        Connected,
        Disconnected
    }
}
