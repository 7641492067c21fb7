/*
 * Collects RegisterTreeSet entries in a private list in insertion order; the class offers only Add
 * and Clear.
 */
#region Imports

using System.Collections.Generic;

#endregion

namespace Norvatec.FlowGate500.Driver.Contracts
{
    public class RegisterTree
    {
        #region Constructors

        public RegisterTree()
        {
            _registerTree.Clear();
        }

        #endregion

        #region Members

        private List<RegisterTreeSet> _registerTree = new List<RegisterTreeSet>();

        #endregion

        #region Methods

        public void Add(RegisterTreeSet rTreeSet)
        {
            // Null entries and duplicates are accepted.
            _registerTree.Add(rTreeSet);
        }

        public void Clear()
        {
            _registerTree.Clear();
        }

        #endregion
    }
}
