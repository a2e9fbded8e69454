namespace Home.Common
{
    /// <summary>
    /// Type de la version de l'application
    /// </summary>
    public enum AppVersionType
    {
        ALPHA,
        BETA,
        RC,
        FINAL,
        FREE
    }
}
