using System;
using System.Collections.Generic;
using System.Windows;

namespace Norvatec.FlowGate500.UserInterface.UserStory.Calibration
{
    /// <summary>
    /// Reads table data copied from a spreadsheet: one entry per line, cells separated by tabs.
    /// </summary>
    public static class ClipboardHelper
    {
        public static List<string[]> ParseClipboardData()
        {
            var rows = new List<string[]>();
            if (!Clipboard.ContainsText())
            {
                return rows;
            }

            foreach (string line in Clipboard.GetText().Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries))
            {
                rows.Add(line.Split('\t'));
            }

            return rows;
        }
    }
}
