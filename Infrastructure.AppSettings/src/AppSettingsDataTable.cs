/*
 * Defines the table that settings are saved to and read from as XML: columns Name, Type, Value and
 * Default, where Name is required, unique and the primary key.
 */
using System.ComponentModel;
using System.Data;

namespace Norvatec.FlowGate500.Infrastructure.AppSettings
{
    /// <summary>
    /// Represents the strongly named DataTable class.
    /// </summary>
    public class AppSettingsDataTable : DataTable
    {
        private DataColumn Default;
        private DataColumn Name;
        private DataColumn Type;
        private DataColumn Value;

        /// <summary>
        /// Constructor for AppSettingsDataTable
        /// </summary>
        public AppSettingsDataTable()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            Name = new DataColumn();
            Type = new DataColumn();
            Value = new DataColumn();
            Default = new DataColumn();
            ((ISupportInitialize)(this)).BeginInit();
            Name.AllowDBNull = false;
            Name.ColumnName = "Name";
            Type.AllowDBNull = false;
            Type.ColumnName = "Type";
            Value.ColumnName = "Value";
            Default.ColumnName = "Default";
            Columns.AddRange(new DataColumn[] { Name, Type, Value, Default });
            Constraints.AddRange(new Constraint[] { new UniqueConstraint("Constraint1", new string[] { "Name" }, true) });
            PrimaryKey = new DataColumn[] { Name };
            TableName = "AppSettings";
            ((ISupportInitialize)(this)).EndInit();
        }
    }
}
