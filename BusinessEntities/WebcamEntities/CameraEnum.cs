using System.Linq;

namespace BusinessEntities.WebcamEntities
{
    public enum StorageMode
    {
        /// <summary>
        /// Limited storage to a maximum defined by MaxRollingNumber
        /// </summary>
        Limited,
        /// <summary>
        /// No storage limit locally
        /// </summary>
        Unlimited
    }

    /// <summary>
    /// Defines image numbering spec
    /// Number : Increment the count of the image from 1 to n. Be careful, this numbering 
    /// is based on a simple counter the of images present in the concerned directory. This
    /// wound give accurate result in chronological mode in down below cases :
    ///     - the storage is um limited, so nothing was deleted between.
    ///     - the storage is limited to MaxRollingNumber, and MaxRollingNumber images are
    ///     present in the targeted directory (at least about to be saved)
    /// Datetime : Use real picture datetime to name the file
    /// </summary>
    public enum NamingRule
    {
        Number,
        Datetime
    }

    public enum ResolutionType
    {
        r4_3,
        r16_9
    }
}
