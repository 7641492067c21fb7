/*
 * Builds a MigraDoc document for a flow calibration report from a FlowCalibrationViewModel and a
 * list of manually entered header strings. CreateDocument is the entry point. It creates a header
 * view model and starts its data binding, sets the document info and styles, and fills a
 * NorvatecStandardReportHeader from the bound device values. It then appends content to the
 * section returned by that header in a fixed order: session details, correction coefficients,
 * calibration points, verification points and a footer. Each builder receives the same header
 * object and section, and reads flows, units and coefficients from the shared view model.
 */
namespace Norvatec.FlowGate500.UserInterface.UserStory.Calibration.Reports
{
    using System;
    using System.Collections.Generic;
    using System.Data;

    using MigraDocCore.DocumentObjectModel;
    using MigraDocCore.DocumentObjectModel.Tables;

    using Norvatec.FlowGate500.Domain.Frontend.DocumentPreViewer.DocumentUtilities;
    using Norvatec.FlowGate500.UserInterface.UserStory.Base;
    using Norvatec.FlowGate500.UserInterface.UserStory.Calibration.Resources;
    // the view models' assembly has a CalibrationText of its own
    using CalibrationText = Norvatec.FlowGate500.UserInterface.UserStory.Calibration.Resources.CalibrationText;

    using UI.CalibrationEVC.ViewModels;

    /// <summary>
    /// Collects the inputs for one flow calibration report and renders them through CreateDocument.
    /// The header text properties can be set by the caller beforehand. Any that are still null at
    /// build time are filled from manualHeadDescription and keep those values afterwards, so a
    /// second CreateDocument call reuses them instead of reading the list again.
    /// </summary>
    public class FlowCalibrationReport
    {
        /// <summary>
        /// The name of teh calling user story 
        /// </summary>
        private string userStoryName;

        /// <summary>
        /// Describes the manual head columns for data binding
        /// </summary>
        private List<string> manualHeadDescription;

        /// <summary>
        /// Stores both references without null checks or copying. Entries the caller changes in the
        /// list before CreateDocument are therefore the ones used.
        /// </summary>
        public FlowCalibrationReport(
            FlowCalibrationViewModel flowCalibrationViewModel,
            List<string> manualHeadDescription)
        {
            this.FlowCalibrationViewModel = flowCalibrationViewModel;
            this.manualHeadDescription = manualHeadDescription;
        }

        public string CalibrationDateAndTime { get; set; }

        /// <summary>
        /// Only null triggers the fallback to manualHeadDescription[0]; an empty string set by the
        /// caller is printed as is.
        /// </summary>
        public string CalibrationInstitute { get; set; }

        public PointsTable CalibrationPointsTable { get; set; }

        public string CalibrationRange { get; set; }

        public string Customer { get; set; }

        /// <summary>
        /// Assigned only in the constructor. It supplies Qmax, the impulse factor, the five
        /// correction coefficients and both point tables drawn in the report.
        /// </summary>
        public FlowCalibrationViewModel FlowCalibrationViewModel { get; private set; }

        /// <summary>
        ///  Gets or sets the view model of the ReportHeader.
        /// </summary>
        public CalibrationReportHeaderViewModel ReportHeaderViewModel { get; set; }

        public string TestGas { get; set; }

        public string TestPressure { get; set; }

        public string TestTemperature { get; set; }

        public PointsTable VerificationPointsTable { get; set; }

        /// <summary>
        /// Recorded from the standard header's page width when that header is created; the table
        /// builders read the width from the header object directly.
        /// </summary>
        protected int PageWidth { get; set; }

        /// <summary>
        /// The order of steps matters. ReportHeaderViewModel must be created and bound before
        /// CreateStandardReportHeader reads serial, firmware, CRC and clock values from it. The
        /// tables appear in the section in the order of the calls below.
        /// </summary>
        public Document CreateDocument()
        {
            // A new instance is made on every call, so any view model assigned to this property
            // from outside beforehand is discarded.
            this.ReportHeaderViewModel = new CalibrationReportHeaderViewModel();
            this.userStoryName = "FlowCalibrationReport";
            this.ReportHeaderViewModel.StartDataBinding(this.userStoryName);

            Document document = new Document();
            document.Info.Title = CalibrationText.ReportFlowCalibrationReportTitle;
            document.Info.Subject = CalibrationText.ReportFlowCalibrationSubject;
            document.Info.Author = CalibrationText.ReportAuthor;

            // Normal becomes 8 pt black Arial, which every paragraph below inherits unless it sets
            // its own font.
            SetupDocumentStyle(document);

            // Must run after the binding above, since it converts the bound header values into
            // report fields.
            NorvatecStandardReportHeader norvatecStandardReportHeader = this.CreateStandardReportHeader();

            Section section = norvatecStandardReportHeader.CreateReportHeader(document);

            this.CreateFlowCalibrationReportHeader(norvatecStandardReportHeader, section);

            // add correction coefficients table
            this.CreateCorrectionCoefficientsTable(norvatecStandardReportHeader, section);

            // add calibration points table
            this.CreateCalibrationPointsTable(norvatecStandardReportHeader, section);

            // add verification points table
            this.CreateVerificationPointsTable(norvatecStandardReportHeader, section);

            this.CreateFooter(norvatecStandardReportHeader, section);

            return document;
        }

        /// <summary>
        /// Builds the closing block as a one-column, page-wide layout table. Row one holds the gray
        /// legend with 5 mm above it. Row two is left empty with 20 mm above it, which leaves blank
        /// space for a handwritten entry. Row three draws a 0.2 mm dotted top border as a signature
        /// line, with the bold date-and-signature label under it.
        /// </summary>
        private void CreateFooter(NorvatecStandardReportHeader standardHeader, Section section)
        {
            Table paddingTable = section.AddTable();
            paddingTable.AddColumn(Unit.FromMillimeter(standardHeader.PageWidthInMillimeters));

            Paragraph legend = new Paragraph();
            legend.Format.Font.Color = Colors.Gray;
            legend.Format.OutlineLevel = OutlineLevel.BodyText;
            legend.AddText(CalibrationText.ReportFlowCalibrationLegendMUT);

            Row legendRow = paddingTable.AddRow();
            legendRow.Cells[0].Add(legend);
            legendRow.Format.SpaceBefore = Unit.FromMillimeter(5);
            legendRow = paddingTable.AddRow();
            legendRow.Format.SpaceBefore = Unit.FromMillimeter(20);

            Paragraph dateAndSignature = new Paragraph();
            dateAndSignature.Format.Font.Size = 10;
            dateAndSignature.Format.Font.Bold = true;
            dateAndSignature.Format.Font.Name = "Arial";
            dateAndSignature.Format.Alignment = ParagraphAlignment.Left;
            dateAndSignature.Format.OutlineLevel = OutlineLevel.BodyText;
            dateAndSignature.AddText(CalibrationText.ReportFooterDateAndSignature);

            legendRow = paddingTable.AddRow();
            legendRow.Borders.Top.Width = Unit.FromMillimeter(0.2);
            legendRow.Borders.Top.Style = BorderStyle.Dot;
            legendRow.Borders.Top.Color = Colors.Black;
            legendRow.Cells[0].Add(dateAndSignature.Clone());
            // Table.Format is the default paragraph format of the cells, so this 5 mm applies
            // wherever a row does not set its own SpaceBefore.
            paddingTable.Format.SpaceBefore = Unit.FromMillimeter(5);
        }

        /// <summary>
        /// Configures five built-in styles: Normal at 8 pt, Heading1 at 12 pt, Heading2 and
        /// Heading3 at 10 pt bold, and Heading9 at 6 pt gray. All are set to OutlineLevel.BodyText,
        /// so none of them produces an outline level. The braces only group the settings for each
        /// style.
        /// </summary>
        private static void SetupDocumentStyle(Document document)
        {
            var style = document.Styles["Normal"];
            {
                style.Font.Name = "Arial";
                style.Font.Size = 8;
                style.Font.Bold = false;
                style.Font.Color = Colors.Black;
                style.ParagraphFormat.OutlineLevel = OutlineLevel.BodyText;
            }

            style = document.Styles["Heading1"];
            {
                style.Font.Name = "Arial";
                style.Font.Size = 12;
                style.Font.Bold = true;
                style.Font.Color = Colors.Black;
                style.ParagraphFormat.SpaceBefore = Unit.FromMillimeter(3);
                style.ParagraphFormat.SpaceAfter = Unit.FromMillimeter(3);
                style.ParagraphFormat.OutlineLevel = OutlineLevel.BodyText;
            }


            style = document.Styles["Heading2"];
            {
                style.Font.Name = "Arial";
                style.Font.Size = 10;
                style.Font.Bold = true;
                style.Font.Color = Colors.Black;
                style.ParagraphFormat.SpaceBefore = Unit.FromMillimeter(3);
                style.ParagraphFormat.SpaceAfter = Unit.FromMillimeter(3);
                style.ParagraphFormat.OutlineLevel = OutlineLevel.BodyText;
            }

            style = document.Styles["Heading3"];
            {
                style.Font.Name = "Arial";
                style.Font.Size = 10;
                style.Font.Bold = true;
                style.Font.Color = Colors.Black;
                style.ParagraphFormat.SpaceBefore = Unit.FromMillimeter(3);
                style.ParagraphFormat.SpaceAfter = Unit.FromMillimeter(3);
                style.ParagraphFormat.OutlineLevel = OutlineLevel.BodyText;
            }

            // page number, right lower edge
            style = document.Styles["Heading9"];
            {
                style.Font.Name = "Arial";
                style.Font.Size = 6;
                style.Font.Bold = false;
                style.Font.Color = Colors.Gray;
                style.ParagraphFormat.SpaceBefore = Unit.FromMillimeter(1);
                style.ParagraphFormat.SpaceAfter = Unit.FromMillimeter(1);
                style.ParagraphFormat.OutlineLevel = OutlineLevel.BodyText;
            }
        }

        /// <summary>
        /// Writes a bold title in its own one-column table, then a five-column grid with a bold
        /// header row and one row per DataRow of the view model's calibration table. The column
        /// fractions are 0.1, 0.21 and three times 0.23 of the page width. For a 180 mm page this
        /// gives 18, 37.8 and 41.4 mm.
        /// </summary>
        private void CreateCalibrationPointsTable(
            NorvatecStandardReportHeader standardHeader,
            Section section)
        {
            Paragraph tableHeaderParagraph = new Paragraph();
            tableHeaderParagraph.Format.Font.Size = 10;
            tableHeaderParagraph.Format.Font.Bold = true;
            tableHeaderParagraph.Format.Font.Name = "Arial";
            tableHeaderParagraph.Format.Alignment = ParagraphAlignment.Left;
            tableHeaderParagraph.Format.OutlineLevel = OutlineLevel.BodyText;
            tableHeaderParagraph.AddText(
                CalibrationText.ReportHeaderCalibrationPoints);

            Table headerTable = section.AddTable();
            headerTable.AddColumn(
                 Unit.FromMillimeter(standardHeader.PageWidthInMillimeters));
            Row headerTextRow = headerTable.AddRow();
            headerTextRow.Cells[0].Add(
                 tableHeaderParagraph.Clone());
            headerTable.Format.SpaceBefore = Unit.FromMillimeter(5);

            Table table = section.AddTable();
            table.Borders.Width = Unit.FromPoint(0.14);
            table.Borders.Color = Colors.DarkGray;
            // With HeightRule Exactly, every row is 7 mm high however much text a cell holds.
            table.Rows.HeightRule = RowHeightRule.Exactly;
            table.Rows.Height = Unit.FromMillimeter(7);
            table.Rows.Alignment = RowAlignment.Left;
            table.Rows.VerticalAlignment = VerticalAlignment.Center;
            table.Shading.Color = Colors.White;

            table.AddColumn(
                (Unit)(Unit.FromMillimeter(standardHeader.PageWidthInMillimeters) * 0.1));
            table.AddColumn(
                (Unit)(Unit.FromMillimeter(standardHeader.PageWidthInMillimeters) * 0.21));
            table.AddColumn(
                (Unit)(Unit.FromMillimeter(standardHeader.PageWidthInMillimeters) * 0.23));
            table.AddColumn(
                (Unit)(Unit.FromMillimeter(standardHeader.PageWidthInMillimeters) * 0.23));
            table.AddColumn(
                (Unit)(Unit.FromMillimeter(standardHeader.PageWidthInMillimeters) * 0.23));

            Row row = table.AddRow();
            Cell cell = row.Cells[0];
            cell.AddParagraph(CalibrationText.ColItem).Format.Font.Bold = true;
            cell = row.Cells[1];
            cell.AddParagraph(CalibrationText.ColQiDivByQmax).Format.Font.Bold = true;
            cell = row.Cells[2];
            // The column caption takes the unit of Qmax, so a unit "m3/h" gives "Qi [m3/h] MUT*".
            var qiHeader = string.Format("Qi [{0}] MUT*", this.FlowCalibrationViewModel.Qmax.Unit);
            cell.AddParagraph(qiHeader).Format.Font.Bold = true;
            cell = row.Cells[3];
            cell.AddParagraph(CalibrationText.ColDeviationAsFound).Format.Font.Bold = true;
            cell = row.Cells[4];
            cell.AddParagraph(CalibrationText.ColDeviationAsLeft).Format.Font.Bold = true;

            // Columns are read by position: 0 item, 1 flow, 2 as-found deviation, 3 as-left
            // deviation.
            foreach (DataRow viewRow in this.FlowCalibrationViewModel.CalibrationPointsTable.Rows)
            {
                row = table.AddRow();
                cell = row.Cells[0];
                cell.AddParagraph(viewRow[0].ToString());

                // Convert.ToSingle throws InvalidCastException for a DBNull cell.
                var valueParagraph = Convert.ToSingle(viewRow[1]);
                var qmaxValue = Convert.ToSingle(this.FlowCalibrationViewModel.Qmax.Value);

                // The ratio is a float division printed with default, culture-dependent formatting
                // and no rounding. A flow of 250 with Qmax 1000 prints "0.25", or "0,25" under a
                // comma-decimal culture. A Qmax of 0 does not throw and prints infinity or NaN.
                string percentage = string.Format("{0}", valueParagraph / qmaxValue);
                cell = row.Cells[1];
                cell.AddParagraph(percentage);
                cell = row.Cells[2];
                cell.AddParagraph(viewRow[1].ToString());
                cell = row.Cells[3];
                cell.AddParagraph(viewRow[2].ToString());
                cell = row.Cells[4];
                // The "0.0000" format applies only when the cell holds a number: 0.12345 becomes
                // "0.1235". A string value is printed unchanged.
                cell.AddParagraph(string.Format("{0:0.0000}", viewRow[3]));
            }
        }

        /// <summary>
        /// Uses the same title block, grid styling and column widths as the calibration table. It
        /// adds no header row to the grid, so the first row already holds data. Cells are read by
        /// column name (Item, Qact, ExpectedDeviation, DeviationAsFound), so those columns must
        /// exist in the view model's table.
        /// </summary>
        private void CreateVerificationPointsTable(
            NorvatecStandardReportHeader standardHeader,
            Section section)
        {
            Paragraph tableHeaderParagraph = new Paragraph();
            tableHeaderParagraph.Format.Font.Size = 10;
            tableHeaderParagraph.Format.Font.Bold = true;
            tableHeaderParagraph.Format.Font.Name = "Arial";
            tableHeaderParagraph.Format.Alignment = ParagraphAlignment.Left;
            tableHeaderParagraph.Format.OutlineLevel = OutlineLevel.BodyText;
            tableHeaderParagraph.AddText(
                CalibrationText.ReportFlowCalibrationHeaderVerificationPoints);

            Table headerTable = section.AddTable();
            headerTable.AddColumn(
                 Unit.FromMillimeter(standardHeader.PageWidthInMillimeters));
            Row headerTextRow = headerTable.AddRow();
            headerTextRow.Cells[0].Add(
                 tableHeaderParagraph.Clone());

            headerTable.Format.SpaceBefore = Unit.FromMillimeter(5);

            Table table = section.AddTable();
            table.Borders.Width = Unit.FromPoint(0.14);
            table.Borders.Color = Colors.DarkGray;
            table.Rows.HeightRule = RowHeightRule.Exactly;
            table.Rows.Height = Unit.FromMillimeter(7);
            table.Rows.Alignment = RowAlignment.Left;
            table.Rows.VerticalAlignment = VerticalAlignment.Center;
            table.Shading.Color = Colors.White;

            table.AddColumn(
                (Unit)(Unit.FromMillimeter(standardHeader.PageWidthInMillimeters) * 0.1));
            table.AddColumn(
                (Unit)(Unit.FromMillimeter(standardHeader.PageWidthInMillimeters) * 0.21));
            table.AddColumn(
                (Unit)(Unit.FromMillimeter(standardHeader.PageWidthInMillimeters) * 0.23));
            table.AddColumn(
                (Unit)(Unit.FromMillimeter(standardHeader.PageWidthInMillimeters) * 0.23));
            table.AddColumn(
                (Unit)(Unit.FromMillimeter(standardHeader.PageWidthInMillimeters) * 0.23));

            foreach (DataRow row in this.FlowCalibrationViewModel.VerificationPointsTable.Rows)
            {
                Row reportRow = table.AddRow();
                Cell cell = reportRow.Cells[0];
                cell.AddParagraph(row["Item"].ToString());

                var valueParagraph = Convert.ToSingle(row["Qact"]);
                var qmaxValue = Convert.ToSingle(this.FlowCalibrationViewModel.Qmax.Value);

                cell = reportRow.Cells[1];
                // Same ratio as in the calibration table: a Qact of 500 with Qmax 1000 prints
                // "0.5".
                string percentage = string.Format("{0}", valueParagraph / qmaxValue);

                cell.AddParagraph(percentage);

                cell = reportRow.Cells[2];
                cell.AddParagraph(row["Qact"].ToString());

                cell = reportRow.Cells[3];
                cell.AddParagraph(row["ExpectedDeviation"].ToString());

                cell = reportRow.Cells[4];
                cell.AddParagraph(row["DeviationAsFound"].ToString());
            }
        }

        /// <summary>
        /// Builds the calibration session block, a titled heading with a bottom rule, followed by a
        /// borderless four-column grid of label and value pairs. Null properties are filled from
        /// manualHeadDescription first. The list index order does not match the print order:
        /// pressure is 4, temperature 5 and gas 6.
        /// </summary>
        private void CreateFlowCalibrationReportHeader(
            NorvatecStandardReportHeader standardHeader,
            Section section)
        {
            if (this.CalibrationInstitute == null)
            {
                this.CalibrationInstitute = this.manualHeadDescription[0];
            }

            if (this.CalibrationRange == null)
            {
                this.CalibrationRange = this.manualHeadDescription[2];
            }

            if (this.Customer == null)
            {
                this.Customer = this.manualHeadDescription[3];
            }

            if (this.TestGas == null)
            {
                this.TestGas = this.manualHeadDescription[6];
            }

            if (this.TestTemperature == null)
            {
                this.TestTemperature = this.manualHeadDescription[5];
            }

            if (this.TestPressure == null)
            {
                this.TestPressure = this.manualHeadDescription[4];
            }

            // These four header fields are always taken from the list, whatever the properties
            // hold. If Customer was set to "X" and entry 3 is "Y", the grid below prints "X" while
            // standardHeader.Customer becomes "Y". The printed date and time always come from
            // entry 1.
            standardHeader.CalibrationDateAndTime = this.manualHeadDescription[1];
            standardHeader.CalibrationInstitute = this.manualHeadDescription[0];
            standardHeader.CalibrationRange = this.manualHeadDescription[2];
            standardHeader.Customer = this.manualHeadDescription[3];

            Paragraph tableHeaderParagraph = new Paragraph();
            tableHeaderParagraph.Format.Font.Size = 13;
            tableHeaderParagraph.Format.Font.Bold = false;
            tableHeaderParagraph.Format.Font.Name = "Arial";
            tableHeaderParagraph.Format.Alignment = ParagraphAlignment.Left;
            tableHeaderParagraph.Format.OutlineLevel = OutlineLevel.BodyText;
            tableHeaderParagraph.AddText(
                CalibrationText.ReportFlowCalibrationHeaderCalibrationSession);
            Table headerTable = section.AddTable();
            headerTable.AddColumn(
                 Unit.FromMillimeter(standardHeader.PageWidthInMillimeters));
            Row headerTextRow = headerTable.AddRow();
            headerTextRow.Borders.Bottom.Width = Unit.FromMillimeter(0.2);
            headerTextRow.Borders.Bottom.Color = Colors.Black;
            headerTextRow.Cells[0].Add(
                 tableHeaderParagraph.Clone());
            headerTable.Format.SpaceBefore = Unit.FromMillimeter(5);

            // Each row pairs a bold label with its value: label, value, label, value.
            var table = standardHeader.AddSimpleTable(
                section,
                new double[] { 0.2, 0.4, 0.25, 0.2 },
                ParagraphAlignment.Left,
                9,
                "Arial");
            // The near-zero width and transparent color hide the grid lines, so the table serves
            // only for alignment.
            table.Borders.Width = Unit.FromPoint(0.01);
            table.Borders.Color = Colors.Transparent;

            Row row = table.AddRow();
            Cell cell = row.Cells[0];
            cell.AddParagraph(
                CalibrationText.ReportFlowCalibrationTestFicility).Format.Font.Bold = true;
            cell = row.Cells[1];
            cell.AddParagraph(this.CalibrationInstitute);
            cell = row.Cells[2];
            cell.AddParagraph(
                CalibrationText.ReportFlowCalibrationCalibrationDateTime).Format.Font.Bold = true;
            cell = row.Cells[3];
            cell.AddParagraph(standardHeader.CalibrationDateAndTime);

            row = table.AddRow();
            cell = row.Cells[0];
            cell.AddParagraph(
                CalibrationText.ReportFlowCalibrationCalibrationRange).Format.Font.Bold = true;
            cell = row.Cells[1];
            cell.AddParagraph(this.CalibrationRange);
            row.Shading.Color = Colors.Transparent;
            cell = row.Cells[2];
            cell.AddParagraph(
                CalibrationText.ReportFlowCalibrationCustomer).Format.Font.Bold = true;
            cell = row.Cells[3];
            cell.AddParagraph(this.Customer);

            row = table.AddRow();
            // row[n] is the same cell as row.Cells[n].
            cell = row[0];
            cell.AddParagraph(
                CalibrationText.RepTableFlowTypeOfCalibration).Format.Font.Bold = true;
            cell = row[1];
            cell.AddParagraph(CalibrationText.RepTableFlowPolynominal);
            cell = row[2];
            cell.AddParagraph(
                CalibrationText.RepTableFlowMeterFactor).Format.Font.Bold = true;
            cell = row[3];
            // "F0" rounds to a whole number before the unit is appended: a factor of 1234.6 prints
            // "1235" followed by a space and the unit.
            var sf = string.Format(
                "{0:F0}",
                Convert.ToSingle(this.FlowCalibrationViewModel.ImpulseFactor.Value))
                + " "
                + this.FlowCalibrationViewModel.ImpulseFactor.Unit;
            cell.AddParagraph(sf);

            row = table.AddRow();
            cell = row[0];
            cell.AddParagraph(
                CalibrationText.RepTableFlowTestPressure).Format.Font.Bold = true;
            cell = row[1];
            cell.AddParagraph(this.TestPressure);
            cell = row[2];
            cell.AddParagraph(
                CalibrationText.RepTableFlowTestTemperature).Format.Font.Bold = true;
            cell = row[3];
            cell.AddParagraph(this.TestTemperature);

            // The last row fills only the first two cells and leaves cells 2 and 3 empty.
            row = table.AddRow();
            cell = row[0];
            cell.AddParagraph(
                CalibrationText.RepTableFlowTestGas).Format.Font.Bold = true;
            cell = row[1];
            cell.AddParagraph(this.TestGas);
        }

        /// <summary>
        /// Writes a bold title and then a two-row grid of five equal columns, each 0.2 of the page
        /// width. The first row holds the bold labels A-2 to A2. The second row holds the matching
        /// coefficients, from UserCcMinus2 to UserCcPlus2, each converted to float and passed to
        /// PolynomialFormatter.FormatCoefficient.
        /// </summary>
        private void CreateCorrectionCoefficientsTable(
            NorvatecStandardReportHeader standardHeader,
            Section section)
        {
            Paragraph tableHeaderParagraph = new Paragraph();
            tableHeaderParagraph.Format.Font.Size = 10;
            tableHeaderParagraph.Format.Font.Bold = true;
            tableHeaderParagraph.Format.Font.Name = "Arial";
            tableHeaderParagraph.Format.Alignment = ParagraphAlignment.Left;
            tableHeaderParagraph.Format.OutlineLevel = OutlineLevel.BodyText;
            tableHeaderParagraph.AddText(
                CalibrationText.ReportFlowCalibrationHeaderCorrectionCoefficients);

            Table headerTable = section.AddTable();
            headerTable.AddColumn(
                 Unit.FromMillimeter(standardHeader.PageWidthInMillimeters));
            Row headerTextRow = headerTable.AddRow();
            headerTextRow.Cells[0].Add(
                 tableHeaderParagraph.Clone());

            headerTable.Format.SpaceBefore = Unit.FromMillimeter(5);

            Table table = section.AddTable();
            table.Borders.Width = Unit.FromPoint(0.14);
            table.Borders.Color = Colors.DarkGray;
            table.Rows.HeightRule = RowHeightRule.Exactly;
            table.Rows.Height = Unit.FromMillimeter(7);
            table.Rows.Alignment = RowAlignment.Left;
            table.Rows.VerticalAlignment = VerticalAlignment.Center;
            table.Shading.Color = Colors.White;

            table.AddColumn(
                (Unit)(Unit.FromMillimeter(standardHeader.PageWidthInMillimeters) * 0.2));
            table.AddColumn(
                (Unit)(Unit.FromMillimeter(standardHeader.PageWidthInMillimeters) * 0.2));
            table.AddColumn(
                (Unit)(Unit.FromMillimeter(standardHeader.PageWidthInMillimeters) * 0.2));
            table.AddColumn(
                (Unit)(Unit.FromMillimeter(standardHeader.PageWidthInMillimeters) * 0.2));
            table.AddColumn(
                (Unit)(Unit.FromMillimeter(standardHeader.PageWidthInMillimeters) * 0.2));

            // Setting the column format centers every paragraph later added to cells of that
            // column, including both rows below.
            foreach (Column column in table.Columns)
            {
                column.Format.Alignment = ParagraphAlignment.Center;
            }

            Row row = table.AddRow();
            Cell cell = row.Cells[0];
            cell.AddParagraph("A-2").Format.Font.Bold = true;
            cell = row.Cells[1];
            cell.AddParagraph("A-1").Format.Font.Bold = true;
            cell = row.Cells[2];
            cell.AddParagraph("A0").Format.Font.Bold = true;
            cell = row.Cells[3];
            cell.AddParagraph("A1").Format.Font.Bold = true;
            cell = row.Cells[4];
            cell.AddParagraph("A2").Format.Font.Bold = true;

            row = table.AddRow();
            cell = row.Cells[0];
            cell.AddParagraph(
                PolynomialFormatter.FormatCoefficient(
                Convert.ToSingle(this.FlowCalibrationViewModel.UserCcMinus2.Value)));
            cell = row.Cells[1];
            cell.AddParagraph(
                PolynomialFormatter.FormatCoefficient(
                Convert.ToSingle(this.FlowCalibrationViewModel.UserCcMinus1.Value)));
            cell = row.Cells[2];
            cell.AddParagraph(
                PolynomialFormatter.FormatCoefficient(
                Convert.ToSingle(this.FlowCalibrationViewModel.UserCc0.Value)));
            cell = row.Cells[3];
            cell.AddParagraph(
                PolynomialFormatter.FormatCoefficient(
                Convert.ToSingle(this.FlowCalibrationViewModel.UserCcPlus1.Value)));
            cell = row.Cells[4];
            cell.AddParagraph(
                PolynomialFormatter.FormatCoefficient(
                Convert.ToSingle(this.FlowCalibrationViewModel.UserCcPlus2.Value)));
        }

        /// <summary>
        /// Creates the standard header and fills it from ReportHeaderViewModel, so binding must
        /// already have run. The three CRCs print as "0x" plus uppercase hex padded to at least
        /// four digits: 4660 gives "0x1234", 255 gives "0x00FF" and 74565 gives "0x12345".
        /// </summary>
        private NorvatecStandardReportHeader CreateStandardReportHeader()
        {
            NorvatecStandardReportHeader standardReportHeader = new NorvatecStandardReportHeader();

            // Header Text fixed, not user defined.
            this.PageWidth = standardReportHeader.PageWidthInMillimeters;
            standardReportHeader.ReportHeadText
                = CalibrationText.ReportFlowCalibrationReportHead;
            standardReportHeader.ReportSubheaderText
                = CalibrationText.ReportFlowCalibrationReportSubHeader;

            standardReportHeader.SerialNumber
                = Convert.ToInt32(this.ReportHeaderViewModel.DeviceSerial.Value);
            standardReportHeader.FirmwareVersion
                = FirmwareVersionConverter.FormatFirmwareversion(
                    Convert.ToInt32(this.ReportHeaderViewModel.FirmwareVersion.Value));
            standardReportHeader.FirmwareCRC
                = string.Format(
                    "0x{0:X04}",
                    Convert.ToUInt32(this.ReportHeaderViewModel.FirmwareCRC.Value));
            standardReportHeader.AdjustCRC
                = string.Format(
                    "0x{0:X04}",
                    Convert.ToUInt32(this.ReportHeaderViewModel.ParameterAdjustCRC.Value));
            standardReportHeader.MetrologyCRC
                = string.Format(
                    "0x{0:X04}",
                    Convert.ToUInt32(this.ReportHeaderViewModel.MetrologyCRC.Value));
            // Adds the time of day of RtcTime to RtcDate, so a date at midnight plus a time of
            // 14:30 yields that date at 14:30. The casts throw if either Value is not a boxed
            // DateTime.
            standardReportHeader.ReportCreateDateTime
                = ((DateTime)this.ReportHeaderViewModel.RtcDate.Value)
                .Add(((DateTime)this.ReportHeaderViewModel.RtcTime.Value).TimeOfDay);
            standardReportHeader.NominalDiameter
                = this.ReportHeaderViewModel.DeviceTypeDecoded.NominalDiameterCartridge;
            standardReportHeader.Device
                = this.ReportHeaderViewModel.DeviceTypeDecoded.DeviceType;
            standardReportHeader.DeviceType
                = CalibrationText.ReportCalibrationDeviceType;
            standardReportHeader.DeviceTypeKey
                = this.ReportHeaderViewModel.DeviceTypeKey.Value.ToString();
            return standardReportHeader;
        }
    }
}
