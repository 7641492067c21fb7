/*
 * Keeps timestamped values in the order they were added and trims the oldest after each Add: to
 * the last maxRecords entries, or, when built with a window, to the entries within that window of
 * the timestamp just added. Every access locks the list, and Samples hands out a copy.
 */
using System;
using System.Collections.Generic;

namespace Norvatec.FlowGate500.Infrastructure.GlobalTypes
{
    /// <summary>
    /// History of a register's values, bounded by a time window or by a number of records.
    /// </summary>
    public class FifoData
    {
        private readonly TimeSpan window;
        private readonly int maxRecords;
        private readonly List<KeyValuePair<DateTime, object>> samples = new List<KeyValuePair<DateTime, object>>();

        public FifoData(TimeSpan window)
        {
            this.window = window;
        }

        public FifoData(int maxRecords)
        {
            this.maxRecords = maxRecords;
        }

        public IList<KeyValuePair<DateTime, object>> Samples
        {
            get { lock (samples) return samples.ToArray(); }
        }

        public void Add(DateTime timestamp, object value)
        {
            lock (samples)
            {
                samples.Add(new KeyValuePair<DateTime, object>(timestamp, value));
                // For example, with maxRecords 3 the fourth Add removes the first entry.
                if (maxRecords > 0 && samples.Count > maxRecords)
                    samples.RemoveRange(0, samples.Count - maxRecords);
                // The window constructor leaves maxRecords at 0, so a window of 10 s and an Add at
                // t=30 s drop the entries older than t=20 s.
                if (maxRecords == 0)
                    samples.RemoveAll(s => timestamp - s.Key > window);
            }
        }
    }
}
