using System.Windows.Forms;

namespace FennoRix
{
    /// <summary>
    /// The Player's run-time type.
    /// </summary>
    public enum RunTimeType
    {
        Normal,
        SL
    }

    public enum CertificateTypes
    {
        Server
    }

    public enum ProductTypes
    {
        TAS
    }

    public enum PlayerTypes
    {
        NONE
    }

    /// <summary>
    /// Routines shared by the programs of the suite.
    /// </summary>
    public static class Routines
    {
        private static RunTimeType _playerType;

        /// <summary>
        /// The run-time type of the Player this process works for.
        /// </summary>
        public static RunTimeType PlayerType
        {
            get { return _playerType; }
            set { _playerType = value; }
        }

        /// <summary>
        /// The product name, used as the caption of dialogs.
        /// </summary>
        public static string GetProductTitle()
        {
            return Application.ProductName;
        }
    }
}
