/*
 * Exposes embedded WAV sounds as streams, opening a fresh stream on every property read from a
 * manifest resource name built from a fixed prefix and the sound name.
 */
using System.IO;

namespace Home.Properties
{
    /// <summary>
    /// Sons embarqués dans l'application
    /// </summary>
    public static class Resources
    {
        public static Stream CaptureSound
        {
            get { return getSound("CaptureSound"); }
        }

        public static Stream Siren
        {
            get { return getSound("Siren"); }
        }

        private static Stream getSound(string name)
        {
            // GetManifestResourceStream returns null rather than throwing when no resource has
            // exactly this name.
            return typeof(Resources).Assembly.GetManifestResourceStream("Home.Resources.Sounds." + name + ".wav");
        }
    }
}
