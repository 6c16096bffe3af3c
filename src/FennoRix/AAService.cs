/*
 * Holds a service name and its caption as a value type, so every copy made by assignment changes
 * on its own.
 */
namespace FennoRix
{
    public struct AAService
    {
        #region Public Members

        public string Name;
        public string Caption;
              
        #endregion

        #region Constructor

        public AAService(string name, string caption)
        {
            Name = name;
            Caption = caption;
        } 
        #endregion
    }
    
}
