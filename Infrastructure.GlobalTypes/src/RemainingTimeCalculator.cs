using System.Diagnostics;

namespace Norvatec.FlowGate500.Infrastructure.GlobalTypes
{
    /// <summary>
    /// Estimates how many seconds a download still takes from the time since Start and the share
    /// of entries done; before the first entry it gives the estimate passed to Start.
    /// </summary>
    public class RemainingTimeCalculator
    {
        private readonly Stopwatch watch = new Stopwatch();
        private long startEstimateSeconds;

        public void Start(int startEstimateSeconds)
        {
            this.startEstimateSeconds = startEstimateSeconds;
            watch.Restart();
        }

        public void Stop()
        {
            watch.Stop();
        }

        public long RemainingSeconds(int current, int total)
        {
            if (current <= 0)
            {
                return startEstimateSeconds;
            }

            return current >= total ? 0 : (long)(watch.Elapsed.TotalSeconds * (total - current) / current);
        }
    }
}
