using FennoRix.SystemLog;

namespace FennoRix.Configuration
{
    /// <summary>
    /// Components of AA Framework.
    /// </summary>
    public enum AAComponents
    {
        /// <summary>
        /// Implicit values run from Main = 0 to Common = 4. Inserting a member shifts the values
        /// after it.
        /// </summary>
        Main,
        Editor,
        Player,
        EventWatcher,
        Common
    }
}
