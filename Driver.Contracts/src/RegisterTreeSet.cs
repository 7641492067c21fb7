/*
 * Public fields Description_de, Description_en, Ebene and Ident of one register tree entry.
 */
#region Imports

#endregion

namespace Norvatec.FlowGate500.Driver.Contracts
{
    public class RegisterTreeSet
    {
        #region Constructors

        #endregion

        #region Members

        public string Description_de;

        public string Description_en;

        public int Ebene;

        public int Ident;

        #endregion
    }
}
