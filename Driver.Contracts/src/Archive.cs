/*
 * Pairs the entry rows of one archive, held in a DataTable, with the ArchiveInfo header that
 * describes them.
 */
#region Imports

using System.Data;

#endregion

namespace Norvatec.FlowGate500.Driver.Contracts
{
    public class Archive
    {
        #region Properties

        public DataTable EntriesTable { get; set; }

        public ArchiveInfo Information { get; set; }

        #endregion
    }
}
