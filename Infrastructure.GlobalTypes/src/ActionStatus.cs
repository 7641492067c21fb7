namespace Norvatec.FlowGate500.Infrastructure.GlobalTypes
{
    /// <summary>
    /// Progress of the job the meter adapter runs.
    /// </summary>
    public class ActionStatus
    {
        public string CurrentAction { get; set; }

        public long CurrentStep { get; set; }

        public long TotalSteps { get; set; }
    }
}
