using System.ComponentModel;

namespace Norvatec.FlowGate500.Infrastructure.GlobalNames
{
    /// <summary>
    /// Description of an enum member as it is written to files and reports.
    /// </summary>
    public class IODescriptionAttribute : DescriptionAttribute
    {
        public IODescriptionAttribute(string description) : base(description)
        {
        }
    }
}
