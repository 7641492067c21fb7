namespace Norvatec.FlowGate500.Infrastructure.GlobalTypes
{
    /// <summary>
    /// Codes of RegisterInfoSet.TransitionError; 0 is a good transfer.
    /// </summary>
    public static class TransitionError
    {
        public const int None = 0;
    }
}
