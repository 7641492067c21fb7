using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Norvatec.FlowGate500.UI.CalibrationEVC.ViewModels
{
    /// <summary>
    /// The flow calibration or verification points as the grids show them: Item, Qact and the
    /// deviation as found entered by the user, the values the calculation writes back, and the
    /// Source tag ("user", "empty", "automated") of each row. Empty cells hold DBNull.
    /// </summary>
    public class PointsTable : DataTable
    {
        public enum PointTableType
        {
            Calibration,
            Verification
        }

        private const string ColumnNameItem = "Item";

        private readonly int initialRows;
        private readonly float qmin;
        private readonly float qmax;

        public PointsTable(PointTableType tableType, int minimumPoints, int rows, float qmin, float qmax, bool autoSort)
        {
            TableName = tableType.ToString();
            MinimumPoints = minimumPoints;
            initialRows = rows;
            this.qmin = qmin;
            this.qmax = qmax;
            AutoSort = autoSort;

            // The report reads the columns Item, Qact, deviation as found and deviation as left by
            // position 0 to 3, and the paste writes Qact and the deviation as columns 1 and 2.
            Columns.Add(ColumnNameItem, typeof(int));
            Columns.Add(ColumnNameQact, typeof(float));
            Columns.Add(ColumnNameDeviation, typeof(float));
            Columns.Add(ColumnNameDeviationLeft, typeof(float));
            Columns.Add(ColumnNameExpectedDeviation, typeof(float));
            Columns.Add(ColumnNameQIntern, typeof(float));
            Columns.Add(ColumnNameEIntern, typeof(float));
            Columns.Add("Source", typeof(string));
        }

        public string ColumnNameQact
        {
            get { return "Qact"; }
        }

        public string ColumnNameDeviation
        {
            get { return "DeviationAsFound"; }
        }

        public string ColumnNameDeviationLeft
        {
            get { return "DeviationAsLeft"; }
        }

        public string ColumnNameExpectedDeviation
        {
            get { return "ExpectedDeviation"; }
        }

        public string ColumnNameQIntern
        {
            get { return "QIntern"; }
        }

        public string ColumnNameEIntern
        {
            get { return "EIntern"; }
        }

        /// <summary>
        /// SortPointRows sorts only while this is true.
        /// </summary>
        public bool AutoSort { get; set; }

        public int MinimumPoints { get; set; }

        /// <summary>
        /// The rows holding both Qact and the deviation as found.
        /// </summary>
        public IEnumerable<DataRow> FilledRows
        {
            get { return Rows.Cast<DataRow>().Where(IsFilled).ToList(); }
        }

        /// <summary>
        /// Starts the table with the number of empty rows given to the constructor.
        /// </summary>
        public void Initializing()
        {
            Rows.Clear();
            for (int i = 0; i < initialRows; i++)
            {
                AttachNewPointRow();
            }
        }

        /// <summary>
        /// Orders the rows by Qact, the lowest first and empty rows last, and numbers them again.
        /// </summary>
        public void SortPointRows()
        {
            if (!AutoSort)
            {
                return;
            }

            List<DataRow> sorted = Rows.Cast<DataRow>()
                .OrderBy(row => row[ColumnNameQact] == DBNull.Value ? float.MaxValue : Convert.ToSingle(row[ColumnNameQact]))
                .ToList();

            // Rows already in order are left in place, so row references and the grid selection
            // stay valid.
            if (!sorted.SequenceEqual(Rows.Cast<DataRow>()))
            {
                List<object[]> items = sorted.Select(row => row.ItemArray).ToList();
                Rows.Clear();
                foreach (object[] item in items)
                {
                    Rows.Add(item);
                }
            }

            NumberRows();
        }

        /// <summary>
        /// A table can be calculated when it has at least MinimumPoints rows, and every row has a
        /// positive Qact within the flow range and a deviation as found.
        /// </summary>
        public bool ValidateCalibrationPoints()
        {
            if (Rows.Count == 0 || Rows.Count < MinimumPoints)
            {
                return false;
            }

            foreach (DataRow row in Rows)
            {
                if (!IsFilled(row))
                {
                    return false;
                }

                float qact = Convert.ToSingle(row[ColumnNameQact]);
                if (qact <= 0 || qact < qmin || qact > qmax)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Adds empty rows at the end until the table holds MinimumPoints rows.
        /// </summary>
        public void CompleteTableWithEmptyRows()
        {
            while (Rows.Count < MinimumPoints)
            {
                AttachNewPointRow();
            }
        }

        /// <summary>
        /// Inserts an empty row at index, or behind it when after is true.
        /// </summary>
        public void AddPointRow(int index, bool after)
        {
            DataRow row = NewRow();
            Rows.InsertAt(row, after ? index + 1 : index);
            NumberRows();
        }

        /// <summary>
        /// Adds an empty row at the end.
        /// </summary>
        public void AttachNewPointRow()
        {
            DataRow row = NewRow();
            row[ColumnNameItem] = Rows.Count + 1;
            Rows.Add(row);
        }

        public void DeletePointRow(int index)
        {
            Rows.RemoveAt(index);
            NumberRows();
        }

        /// <summary>
        /// Copy and Clone create their table here; a plain table takes the columns and rows.
        /// </summary>
        protected override DataTable CreateInstance()
        {
            return new DataTable();
        }

        private bool IsFilled(DataRow row)
        {
            return row[ColumnNameQact] != DBNull.Value && row[ColumnNameDeviation] != DBNull.Value;
        }

        private void NumberRows()
        {
            for (int i = 0; i < Rows.Count; i++)
            {
                if (!Equals(Rows[i][ColumnNameItem], i + 1))
                {
                    Rows[i][ColumnNameItem] = i + 1;
                }
            }
        }
    }
}
