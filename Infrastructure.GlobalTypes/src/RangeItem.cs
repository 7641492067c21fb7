namespace Norvatec.FlowGate500.Infrastructure.GlobalTypes
{
    /// <summary>
    /// One choice of a register's value list: the value, its resource key and a fallback text.
    /// </summary>
    public class RangeItem
    {
        public RangeItem(object key, string name, string description)
        {
            Key = key;
            Name = name;
            Description = description;
        }

        public object Key { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }
    }
}
