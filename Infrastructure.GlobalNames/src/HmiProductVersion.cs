namespace Norvatec.FlowGate500.Infrastructure.GlobalNames
{
    /// <summary>
    /// HmiProductVersion
    /// </summary>
    public static class HmiProductVersion
    {
        /// <summary>
        /// The HMI product name
        /// </summary>
        public static readonly string HmiName = "FLOWgate500";

        /// <summary>
        /// The HMI product version number
        /// </summary>
        public static readonly string HmiVersionNumber = "2.1";
    }
}
