namespace Norvatec.FlowGate500.Infrastructure.GlobalNames
{
    /// <summary>
    /// This class support the access to the keys of archive information
    /// <seealso cref="Norvatec.FlowGate500.Infrastructure.Db.IDataAccessArchive"/>
    /// </summary>
    public class ArchiveInformationKeys
    {
        /// <summary>
        /// Archivinformation
        /// <see cref="Norvatec.FlowGate500.Infrastructure.Db.IDataAccessArchive"/>
        /// </summary>
        public const string ArchivInfo = "Archivinformation";

        /// <summary>
        /// ArchivSource
        /// <see cref="Norvatec.FlowGate500.Infrastructure.Db.AccessLayerArchiveReadingMetrology.PopulateArchiveInformation"/>
        /// </summary>
        public const string ArchivSource = "ArchivSource";

        /// <summary>
        /// ArchivType
        /// <see cref="Norvatec.FlowGate500.Infrastructure.Db.AccessLayerArchiveReadingMetrology.PopulateArchiveInformation"/>
        /// </summary>
        public const string ArchivType = "ArchivType";

        /// <summary>
        /// Value
        /// <see cref="Norvatec.FlowGate500.Infrastructure.Db.AccessLayerArchiveReadingMetrology.PopulateArchiveInformation"/>
        /// </summary>
        public const string ArchivValue = "Value";

        /// <summary>
        /// EntryByteSize
        /// <see cref="Norvatec.FlowGate500.Infrastructure.Db.IDataAccessArchive"/>
        /// </summary>
        public const string EntryByteSize = "EntryByteSize";

        /// <summary>
        /// EntryCount
        /// <see cref="Norvatec.FlowGate500.Infrastructure.Db.IDataAccessArchive"/>
        /// </summary>
        public const string EntryCount = "EntryCount";

        /// <summary>
        /// EntryCurrentId
        /// <see cref="Norvatec.FlowGate500.Infrastructure.Db.AccessLayerArchiveReadingMetrology.PopulateArchiveInformation"/>
        /// </summary>
        public const string EntryCurrentId = "EntryCurrentId";

        /// <summary>
        /// EntryCurrentPointer
        /// <see cref="Norvatec.FlowGate500.Infrastructure.Db.IDataAccessArchive"/>
        /// </summary>
        public const string EntryCurrentPointer = "EntryCurrentPointer";

        /// <summary>
        /// EntryMaximal
        /// <see cref="Norvatec.FlowGate500.Infrastructure.Db.IDataAccessArchive"/>
        /// </summary>
        public const string EntryMaximal = "EntryMaximal";

        /// <summary>
        /// EntryType
        /// <see cref="Norvatec.FlowGate500.Infrastructure.Db.IDataAccessArchive"/>
        /// </summary>
        public const string EntryType = "EntryType";

        /// <summary>
        /// FirmwareVersion
        /// <see cref="Norvatec.FlowGate500.Infrastructure.Db.IDataAccessArchive.GetInfo"/>
        /// </summary>
        public const string FirmwareVersion = "FirmwareVersion";

        /// <summary>
        /// MeterId
        /// <see cref="Norvatec.FlowGate500.Infrastructure.Db.AccessLayerArchiveReadingMetrology.PopulateArchiveInformation"/>
        /// </summary>
        public const string MeterId = "MeterId";

        /// <summary>
        /// MeterTag
        /// <see cref="Norvatec.FlowGate500.Infrastructure.Db.AccessLayerArchiveReadingMetrology.PopulateArchiveInformation"/>
        /// </summary>
        public const string MeterTag = "MeterTag";

        /// <summary>
        /// SerialNumber
        /// <see cref="Norvatec.FlowGate500.Infrastructure.Db.AccessLayerArchiveReadingMetrology.PopulateArchiveInformation"/>
        /// </summary>
        public const string SerialNumber = "SerialNumber";

        /// <summary>
        /// StartAddress
        /// <see cref="Norvatec.FlowGate500.Infrastructure.Db.IDataAccessArchive"/>
        /// </summary>
        public const string StartAddress = "StartAddress";

        /// <summary>
        /// Status
        /// <see cref="Norvatec.FlowGate500.Infrastructure.Db.AccessLayerArchiveReadingMetrology.PopulateArchiveInformation"/>
        /// </summary>
        public const string Status = "Status";
    }
}
