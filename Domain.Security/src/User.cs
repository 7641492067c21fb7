namespace Norvatec.FlowGate500.Domain.Security
{
    /// <summary>
    /// The user who logs in to the meter.
    /// </summary>
    public class User
    {
        public int ID { get; set; }
    }
}
