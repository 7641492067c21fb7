/*
 * Builds a MigraDoc document that reports one pressure sensor calibration from a
 * PressureSensorCalibrationViewModel and a list of manually entered header strings. CreateDocument
 * binds a fresh report header view model, sets the document styles, and has a
 * NorvatecStandardReportHeader create the section. It then appends the session header, correction
 * coefficients, calibration points and signature footer to that section, in that order. Every part
 * is a table added to the same section, and its column widths are derived from the standard
 * header's PageWidthInMillimeters. The session header step also writes the calibration date,
 * institute, range and customer into the shared standard header and reads the date back from it.
 */
using System;
using System.Collections.Generic;

using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Shapes;
using MigraDocCore.DocumentObjectModel.Tables;

using Norvatec.FlowGate500.Domain.Frontend.DocumentPreViewer.DocumentUtilities;
using Norvatec.FlowGate500.Domain.Frontend.DocumentPreViewer.Resources;
using Norvatec.FlowGate500.UI.CalibrationEVC.ViewModels;
using Norvatec.FlowGate500.UserInterface.UserStory.Base;
using Norvatec.FlowGate500.UserInterface.UserStory.Calibration.Resources;
// the view models' assembly has a CalibrationText of its own
using CalibrationText = Norvatec.FlowGate500.UserInterface.UserStory.Calibration.Resources.CalibrationText;

namespace Norvatec.FlowGate500.UserInterface.UserStory.Calibration.Reports
{
    /// <summary>
    /// CreateDocument changes this instance: null header properties are replaced on the first call,
    /// so later calls reuse those replacements instead of re-reading the manual list.
    /// </summary>
    public class PressureCalibrationReport
    {
        /// <summary>
        /// Both references are stored as given, so later changes to the list by the caller are seen
        /// when the document is built. The list needs at least one entry, and a second entry
        /// whenever Customer is still null at build time.
        /// </summary>
        public PressureCalibrationReport(PressureSensorCalibrationViewModel flowCalibrationViewModel, List<string> manualHeadDescription)
        {
            this.PressureSensorCalibrationViewModel = flowCalibrationViewModel;
            this.manualHeadDescription = manualHeadDescription;
        }

        #region public properties

        public string CalibrationDateAndTime { get; set; }

        public string CalibrationInstitute { get; set; }

        /// <summary>
        /// Not read while the document is built; the points table is filled from the view model's
        /// CalibrationPoints instead.
        /// </summary>
        public PointsTable CalibrationPointsTable { get; set; }

        public string CalibrationRange { get; set; }

        /// <summary>
        /// If still null when the document is built, this is set to the second manual header entry.
        /// </summary>
        public string Customer { get; set; }

        public PressureSensorCalibrationViewModel PressureSensorCalibrationViewModel { get; private set; }

        /// <summary>
        /// Replaced with a new instance on every CreateDocument call, so a value assigned from
        /// outside beforehand is discarded.
        /// </summary>
        public CalibrationReportHeaderViewModel ReportHeaderViewModel { get; set; }

        public string TestGas { get; set; }

        public string TestPressure { get; set; }

        public string TestTemperature { get; set; }

        public PointsTable VerificationPointsTable { get; set; }

        #endregion public properties

        #region protected properties

        /// <summary>
        /// Set to the standard header's page width in millimetres when CreateStandardReportHeader
        /// runs; zero before the first document is built.
        /// </summary>
        protected int PageWidth { get; set; }

        #endregion protected properties

        #region public methods

        /// <summary>
        /// Order matters: the header view model must exist and be bound before
        /// CreateStandardReportHeader reads its values. Styles are set before any content is added,
        /// and each Create step appends below the previous one.
        /// </summary>
        public Document CreateDocument()
        {
            this.ReportHeaderViewModel = new CalibrationReportHeaderViewModel();
            this.userStoryName = "PressureCalibrationReport";

            // Binding is started with the user story name before CreateStandardReportHeader reads
            // serial, firmware, CRC and clock values from this view model.
            this.ReportHeaderViewModel.StartDataBinding(this.userStoryName);

            Document document = new Document
            {
                Info =
                {
                    Title = CalibrationText.ReportPressureCalibrationReportTitle,
                    Subject = CalibrationText.ReportPressureCalibrationSubject,
                    Author = CalibrationText.ReportAuthor
                }
            };

            // Done before any paragraph exists so that content without its own font settings
            // inherits these defaults.
            SetupDocumentStyle(document);

            NorvatecStandardReportHeader standardHeader = CreateStandardReportHeader();
            // The returned section is the single section that every following step appends its
            // tables to.
            Section section = standardHeader.CreateReportHeader(document);

            // Call order sets the vertical order on the page: session data, coefficients, points,
            // then footer.
            this.CreatePressureCalibrationReportHeader(standardHeader, section);
            this.CreateCorrectionCoefficientsTable(standardHeader, section);
            this.CreateCalibrationPointsTable(standardHeader, section);
            this.CreateFooter(standardHeader, section);

            return document;
        }

        #endregion public methods

        #region private methods

        /// <summary>
        /// Uses a one-column table spanning the page width. An empty first row with 20 mm space
        /// before leaves writing room, and a second row's dotted top border forms the signature
        /// line, with the bold label beneath it.
        /// </summary>
        private void CreateFooter(NorvatecStandardReportHeader standardHeader, Section section)
        {
            Table footerTable = section.AddTable();
            footerTable.AddColumn(Unit.FromMillimeter(standardHeader.PageWidthInMillimeters));
            Row footerRow = footerTable.AddRow();
            footerRow.Format.SpaceBefore = Unit.FromMillimeter(20);

            // Built unattached and added as a clone, because MigraDoc paragraphs belong to one
            // parent.
            Paragraph footerTextParagraph = new Paragraph();
            footerTextParagraph.Format.Font.Size = 10;
            footerTextParagraph.Format.Font.Bold = true;
            footerTextParagraph.Format.Font.Name = "Arial";
            footerTextParagraph.Format.Alignment = ParagraphAlignment.Left;
            footerTextParagraph.Format.OutlineLevel = OutlineLevel.BodyText;
            footerTextParagraph.AddText(CalibrationText.ReportFooterDateAndSignature);
            footerRow = footerTable.AddRow();
            // A dotted 0.2 mm top border on this row draws the line to sign on, directly above the
            // label text.
            footerRow.Borders.Top.Width = Unit.FromMillimeter(0.2);
            footerRow.Borders.Top.Style = BorderStyle.Dot;
            footerRow.Borders.Top.Color = Colors.Black;
            footerRow.Cells[0].Add(footerTextParagraph.Clone());
            footerTable.Format.SpaceBefore = Unit.FromMillimeter(5);
        }

        /// <summary>
        /// Configures Normal plus Heading1, Heading2, Heading3 and Heading9. Heading1 is 12 pt bold
        /// and Headings 2 and 3 are 10 pt bold, all with 3 mm spacing; Heading9 is 6 pt gray with 1
        /// mm spacing.
        /// </summary>
        private static void SetupDocumentStyle(Document document)
        {
            // Get the predefined style Normal.
            Style style = document.Styles["Normal"];

            // Because all styles are derived from Normal, the next line changes the 
            // font of the whole document. Or, more exactly, it changes the font of
            // all styles and paragraphs that do not redefine the font.
            style.Font.Name = "Arial";
            style.Font.Size = 8;
            style.Font.Bold = false;
            style.Font.Color = Colors.Black;
            // BodyText outline level keeps paragraphs in these styles from being treated as
            // outline or bookmark entries.
            style.ParagraphFormat.OutlineLevel = OutlineLevel.BodyText;

            style = document.Styles["Heading1"];
            style.Font.Name = "Arial";
            style.Font.Size = 12;
            style.Font.Bold = true;
            style.Font.Color = Colors.Black;
            style.ParagraphFormat.SpaceBefore = Unit.FromMillimeter(3);
            style.ParagraphFormat.SpaceAfter = Unit.FromMillimeter(3);
            style.ParagraphFormat.OutlineLevel = OutlineLevel.BodyText;

            style = document.Styles["Heading2"];
            style.Font.Name = "Arial";
            style.Font.Size = 10;
            style.Font.Bold = true;
            style.Font.Color = Colors.Black;
            style.ParagraphFormat.SpaceBefore = Unit.FromMillimeter(3);
            style.ParagraphFormat.SpaceAfter = Unit.FromMillimeter(3);
            style.ParagraphFormat.OutlineLevel = OutlineLevel.BodyText;

            style = document.Styles["Heading3"];
            style.Font.Name = "Arial";
            style.Font.Size = 10;
            style.Font.Bold = true;
            style.Font.Color = Colors.Black;
            style.ParagraphFormat.SpaceBefore = Unit.FromMillimeter(3);
            style.ParagraphFormat.SpaceAfter = Unit.FromMillimeter(3);
            style.ParagraphFormat.OutlineLevel = OutlineLevel.BodyText;
                        
            style = document.Styles["Heading9"];
            style.Font.Name = "Arial";
            style.Font.Size = 6;
            style.Font.Bold = false;
            style.Font.Color = Colors.Gray;
            style.ParagraphFormat.SpaceBefore = Unit.FromMillimeter(1);
            style.ParagraphFormat.SpaceAfter = Unit.FromMillimeter(1);
            style.ParagraphFormat.OutlineLevel = OutlineLevel.BodyText;
        }

        /// <summary>
        /// Writes a bold 10 pt title in a full-width one-column table. A five-column grid follows
        /// with one header row and one row per calibration point; an empty point list yields only
        /// the header row.
        /// </summary>
        private void CreateCalibrationPointsTable(NorvatecStandardReportHeader standardHeader, Section section)
        {
            Paragraph footerTextParagraph = new Paragraph();
            footerTextParagraph.Format.Font.Size = 10;
            footerTextParagraph.Format.Font.Bold = true;
            footerTextParagraph.Format.Font.Name = "Arial";
            footerTextParagraph.Format.Alignment = ParagraphAlignment.Left;
            footerTextParagraph.Format.OutlineLevel = OutlineLevel.BodyText;
            footerTextParagraph.AddText(CalibrationText.ReportHeaderCalibrationPoints);
            Table sectionTable = section.AddTable();
            sectionTable.AddColumn(Unit.FromMillimeter(standardHeader.PageWidthInMillimeters));
            Row sectionRow = sectionTable.AddRow();
            sectionRow.Cells[0].Add(footerTextParagraph.Clone());
            sectionTable.Format.SpaceBefore = Unit.FromMillimeter(5);

            Table pointTable = section.AddTable();
            pointTable.Borders.Width = Unit.FromPoint(0.14);
            pointTable.Borders.Color = Colors.DarkGray;
            // Exactly fixes every row at 7 mm, so rows do not grow for longer text.
            pointTable.Rows.HeightRule = RowHeightRule.Exactly;
            pointTable.Rows.Height = Unit.FromMillimeter(7);
            pointTable.Rows.Alignment = RowAlignment.Left;
            pointTable.Rows.VerticalAlignment = VerticalAlignment.Center;
            pointTable.Shading.Color = Colors.White;
            // The five fractions 0.10 + 0.15 + 0.25 × 3 sum to 1.0, so the grid spans the page; at
            // 180 mm the columns are 18, 27, 45, 45 and 45 mm.
            pointTable.AddColumn(Unit.FromMillimeter(standardHeader.PageWidthInMillimeters * 0.10));
            pointTable.AddColumn(Unit.FromMillimeter(standardHeader.PageWidthInMillimeters * 0.15));
            pointTable.AddColumn(Unit.FromMillimeter(standardHeader.PageWidthInMillimeters * 0.25));
            pointTable.AddColumn(Unit.FromMillimeter(standardHeader.PageWidthInMillimeters * 0.25));
            pointTable.AddColumn(Unit.FromMillimeter(standardHeader.PageWidthInMillimeters * 0.25));

            Row pointTableRow = pointTable.AddRow();
            Cell pointTableCell = pointTableRow.Cells[0];
            pointTableCell.AddParagraph(CalibrationText.ColumnHeaderPointNumber).Format.Font.Bold = true;
            pointTableCell = pointTableRow.Cells[1];
            pointTableCell.AddParagraph(CalibrationText.ColumnHeaderMeasurementInterval).Format.Font.Bold = true;

            pointTableCell = pointTableRow.Cells[2];
            // The unit of the high operating range bound labels both the actual and the reference
            // column; with unit "bar" each header becomes its resource text followed by " [bar]".
            var flowRangeUnit = this.PressureSensorCalibrationViewModel.PressureOperationRangeHigh.Unit;
            var columnheaderActual = string.Format(CalibrationText.ReportPressureCalibrationHeaderPressureActual + " [{0}]", flowRangeUnit);
            pointTableCell.AddParagraph(columnheaderActual).Format.Font.Bold = true;
            pointTableCell = pointTableRow.Cells[3];
            var columnheaderReference = string.Format(CalibrationText.ReportPressureCalibrationHeaderPressureReference + " [{0}]", flowRangeUnit);
            pointTableCell.AddParagraph(columnheaderReference).Format.Font.Bold = true;
            pointTableCell = pointTableRow.Cells[4];
            pointTableCell.AddParagraph(CalibrationText.ReportCalibrationHeaderDeviationAsFound).Format.Font.Bold = true;
            foreach (var point in PressureSensorCalibrationViewModel.CalibrationPoints)
            {
                pointTableRow = pointTable.AddRow();
                pointTableCell = pointTableRow.Cells[0];
                pointTableCell.AddParagraph(point.PointNumber.ToString());
                pointTableCell = pointTableRow.Cells[1];
                pointTableCell.AddParagraph(point.Measurement.Interval.ToString());

                pointTableCell = pointTableRow.Cells[2];
                pointTableCell.AddParagraph(point.Measurement.Result.ToString());
                pointTableCell = pointTableRow.Cells[3];
                pointTableCell.AddParagraph(point.ReferenceValue.ToString());
                pointTableCell = pointTableRow.Cells[4];
                // Four fixed decimals using the current culture's separator; for example, 0.012345
                // prints as 0.0123 and 2 prints as 2.0000.
                pointTableCell.AddParagraph(string.Format("{0:0.0000}", point.Deviation));
            }
        }

        /// <summary>
        /// Replaces null session properties with empty strings, except Customer, which falls back
        /// to the second manual entry. It copies the date and session values into the standard
        /// header, draws a 13 pt title with a bottom rule, then fills a borderless four-column
        /// label/value grid.
        /// </summary>
        private void CreatePressureCalibrationReportHeader(NorvatecStandardReportHeader standardHeader, Section section)
        {
            if (CalibrationInstitute == null)
            {
                CalibrationInstitute = string.Empty;
            }

            if (CalibrationRange == null)
            {
                CalibrationRange = string.Empty;
            }

            if (Customer == null)
            {
                // Only reached while Customer is null, so a list with a single entry throws here
                // in that case.
                Customer = manualHeadDescription[1];
            }

            if (TestGas == null)
            {
                TestGas = string.Empty;
            }

            if (TestTemperature == null)
            {
                TestTemperature = string.Empty;
            }

            if (TestPressure == null)
            {
                TestPressure = string.Empty;
            }

            // Always taken from the first manual entry; the CalibrationDateAndTime property is not
            // consulted.
            standardHeader.CalibrationDateAndTime = manualHeadDescription[0];
            standardHeader.CalibrationInstitute = CalibrationInstitute;
            standardHeader.CalibrationRange = CalibrationRange;
            standardHeader.Customer = Customer;
            Paragraph textBeforeTableParagraph = new Paragraph();
            textBeforeTableParagraph.Format.Font.Size = 13;
            textBeforeTableParagraph.Format.Font.Bold = false;
            textBeforeTableParagraph.Format.Font.Name = "Arial";
            textBeforeTableParagraph.Format.Alignment = ParagraphAlignment.Left;
            textBeforeTableParagraph.Format.OutlineLevel = OutlineLevel.BodyText;
            textBeforeTableParagraph.AddText(CalibrationText.ReportPressureCalibrationHeaderCalibrationSession);
            Table sectionTable = section.AddTable();
            sectionTable.AddColumn(Unit.FromMillimeter(standardHeader.PageWidthInMillimeters));
            Row sectionRow = sectionTable.AddRow();
            sectionRow.Borders.Bottom.Width = Unit.FromMillimeter(0.2);
            sectionRow.Borders.Bottom.Color = Colors.Black;
            sectionRow.Cells[0].Add(textBeforeTableParagraph.Clone());
            sectionTable.Format.SpaceBefore = Unit.FromMillimeter(5);

            const ParagraphAlignment Alignment = ParagraphAlignment.Left;
            const double FirstRowHeight = 9;
            const string Arial = "Arial";

            // The four relative widths add up to 1.0, pairing a wide bold label column with a
            // narrow value column twice per row.
            Table estimationTable = standardHeader.AddSimpleTable(section,
                                                                 new[] { 0.35, 0.15, 0.35, 0.15 },
                                                                 Alignment,
                                                                 FirstRowHeight,
                                                                 Arial);
            // A hairline transparent border hides the grid lines, so the block reads as aligned
            // text.
            estimationTable.Borders.Width = Unit.FromPoint(0.01);
            estimationTable.Borders.Color = Colors.Transparent;

            Row row = estimationTable.AddRow();

            Cell cell = row.Cells[0];
            cell.AddParagraph(CalibrationText.LabelPressureSensorType).Format.Font.Bold = true;

            cell = row.Cells[1];
            // The text of the range item whose key is the sensor type value.
            string pressureType = new ValueInfoRangeTranslator().GetTranslatedRangeSelection(this.PressureSensorCalibrationViewModel.PressureSensorType);
            cell.AddParagraph(pressureType);

            cell = row.Cells[2];
            cell.AddParagraph(CalibrationText.LabelPressureSensorSerialNumber).Format.Font.Bold = true;

            cell = row.Cells[3];
            cell.AddParagraph(this.PressureSensorCalibrationViewModel.PressureSensorSerialNumber.Value.ToString());

            string lowRangeUnit = this.PressureSensorCalibrationViewModel.PressureOperationRangeLow.Unit;
            string lowBoundValue = this.PressureSensorCalibrationViewModel.PressureOperationRangeLow.Value.ToString();
            string upperRangeValue = this.PressureSensorCalibrationViewModel.PressureOperationRangeHigh.Value.ToString();

            // Second row: low and high operating range bounds, each printed as value, space, unit.
            row = estimationTable.AddRow();

            cell = row.Cells[0];
            cell.AddParagraph(CalibrationText.LabelPressureOperationRangeLow).Format.Font.Bold = true;

            cell = row.Cells[1];
            cell.AddParagraph(string.Format("{0} {1}", lowBoundValue, lowRangeUnit));

            cell = row.Cells[2];
            cell.AddParagraph(CalibrationText.LabelPressureOperationRangeHigh).Format.Font.Bold = true;

            cell = row.Cells[3];
            cell.AddParagraph(string.Format("{0} {1}", upperRangeValue, lowRangeUnit));

            // Third row: customer and calibration date/time. The row indexer row[n] returns the
            // same cells as row.Cells[n].
            row = estimationTable.AddRow();
            cell = row[0];
            cell.AddParagraph(DocumentPreViewerText.RepHeadCalibrationCustomer).Format.Font.Bold = true;
            cell = row[1];
            cell.AddParagraph(this.Customer);
            cell = row[2];
            cell.AddParagraph(DocumentPreViewerText.RepHeadCalibrationDateTime).Format.Font.Bold = true;
            cell = row[3];
            // Read back from the standard header, so it shows the first manual entry assigned
            // above.
            cell.AddParagraph(standardHeader.CalibrationDateAndTime);
        }

        /// <summary>
        /// Writes a bold title in a half-page-wide table. A two-row, two-column table follows:
        /// offset, then factor, with labels in the left column and values right-aligned in the
        /// right column.
        /// </summary>
        private void CreateCorrectionCoefficientsTable(NorvatecStandardReportHeader standardHeader, Section section)
        {
            Paragraph footerTextParagraph = new Paragraph();
            footerTextParagraph.Format.Font.Size = 10;
            footerTextParagraph.Format.Font.Bold = true;
            footerTextParagraph.Format.Font.Name = "Arial";
            footerTextParagraph.Format.Alignment = ParagraphAlignment.Left;
            footerTextParagraph.Format.OutlineLevel = OutlineLevel.BodyText;
            footerTextParagraph.AddText(CalibrationText.ReportCalibrationHeaderCorrectionCoefficients);
            Table sectionTable = section.AddTable();
            sectionTable.AddColumn(Unit.FromMillimeter(standardHeader.PageWidthInMillimeters * 0.50));
            Row sectionRow = sectionTable.AddRow();
            sectionRow.Cells[0].Add(footerTextParagraph.Clone());
            sectionTable.Format.SpaceBefore = Unit.FromMillimeter(5);

            Table correctionCoefficientTable = section.AddTable();
            correctionCoefficientTable.Borders.Width = Unit.FromPoint(0.14);
            correctionCoefficientTable.Borders.Color = Colors.DarkGray;
            correctionCoefficientTable.Rows.HeightRule = RowHeightRule.Exactly;
            correctionCoefficientTable.Rows.Height = Unit.FromMillimeter(7);
            correctionCoefficientTable.Rows.Alignment = RowAlignment.Left;
            correctionCoefficientTable.Rows.VerticalAlignment = VerticalAlignment.Center;
            correctionCoefficientTable.Shading.Color = Colors.White;

            Column coefficientColumn = null;
            // Each column is 25 % of the page, so the coefficient table is half the page wide,
            // matching the title table above it.
            coefficientColumn = correctionCoefficientTable.AddColumn(Unit.FromMillimeter(standardHeader.PageWidthInMillimeters * 0.25));
            coefficientColumn.Format.Alignment = ParagraphAlignment.Left;
            coefficientColumn = correctionCoefficientTable.AddColumn(Unit.FromMillimeter(standardHeader.PageWidthInMillimeters * 0.25));
            coefficientColumn.Format.Alignment = ParagraphAlignment.Right;

            Row correctionCoefficientRow = correctionCoefficientTable.AddRow();
            Cell pointTableCell = correctionCoefficientRow.Cells[0];
            pointTableCell.AddParagraph(CalibrationText.ReportPressureCalibrationAdjustOffset).Format.Font.Bold = true;
            pointTableCell = correctionCoefficientRow.Cells[1];
            // Convert.ToSingle reduces the value to single precision before formatting, so only
            // about seven significant digits reach PolynomialFormatter.
            pointTableCell.AddParagraph(PolynomialFormatter.FormatCoefficient(Convert.ToSingle(PressureSensorCalibrationViewModel.PressureAdjustOffsetInDevice)));

            correctionCoefficientRow = correctionCoefficientTable.AddRow();
            pointTableCell = correctionCoefficientRow.Cells[0];
            pointTableCell.AddParagraph(CalibrationText.ReportPressureCalibrationAdjustFactor).Format.Font.Bold = true;
            pointTableCell = correctionCoefficientRow.Cells[1];
            pointTableCell.AddParagraph(PolynomialFormatter.FormatCoefficient(Convert.ToSingle(PressureSensorCalibrationViewModel.PressureAdjustFactorInDevice)));
        }

        /// <summary>
        /// Fills the device identification header from ReportHeaderViewModel, so it must run after
        /// CreateDocument has created and bound that view model. Any value that cannot be converted
        /// throws here.
        /// </summary>
        private NorvatecStandardReportHeader CreateStandardReportHeader()
        {
            NorvatecStandardReportHeader norvatecReport = new NorvatecStandardReportHeader();
            this.PageWidth = norvatecReport.PageWidthInMillimeters;

            norvatecReport.ReportHeadText = CalibrationText.ReportPressureCalibrationReportHead;
            norvatecReport.ReportSubheaderText = CalibrationText.ReportPressureCalibrationReportSubHeader;
            // Convert.ToInt32 throws if the bound serial value cannot be converted, for example
            // when it is out of Int32 range.
            norvatecReport.SerialNumber = Convert.ToInt32(this.ReportHeaderViewModel.DeviceSerial.Value);
            norvatecReport.FirmwareVersion = FirmwareVersionConverter.FormatFirmwareversion(Convert.ToInt32(this.ReportHeaderViewModel.FirmwareVersion.Value));
            // Uppercase hex padded to at least four digits: 255 becomes 0x00FF and 6699 becomes
            // 0x1A2B. Larger values print more digits, and a negative value makes Convert.ToUInt32
            // throw OverflowException.
            norvatecReport.FirmwareCRC = string.Format("0x{0:X04}", Convert.ToUInt32(this.ReportHeaderViewModel.FirmwareCRC.Value));
            norvatecReport.AdjustCRC = string.Format("0x{0:X04}", Convert.ToUInt32(this.ReportHeaderViewModel.ParameterAdjustCRC.Value));
            norvatecReport.MetrologyCRC = string.Format("0x{0:X04}", Convert.ToUInt32(this.ReportHeaderViewModel.MetrologyCRC.Value));
            // The whole RtcDate value is kept and only the time of day of RtcTime is added. A date
            // at midnight plus 14:30:00 gives that date at 14:30, and any time part already in
            // RtcDate is added on top. Both casts throw if the values are not boxed DateTime.
            norvatecReport.ReportCreateDateTime = ((DateTime)this.ReportHeaderViewModel.RtcDate.Value).Add(((DateTime)this.ReportHeaderViewModel.RtcTime.Value).TimeOfDay);
            norvatecReport.NominalDiameter = this.ReportHeaderViewModel.DeviceTypeDecoded.NominalDiameterCartridge;
            norvatecReport.Device = this.ReportHeaderViewModel.DeviceTypeDecoded.DeviceType;
            norvatecReport.DeviceType = CalibrationText.ReportCalibrationDeviceType;
            norvatecReport.DeviceTypeKey = this.ReportHeaderViewModel.DeviceTypeKey.Value.ToString();
            return norvatecReport;
        }

        #endregion private methods

        #region fields

        /// <summary>
        /// Set in CreateDocument and passed to StartDataBinding as the binding key.
        /// </summary>
        private string userStoryName;
        /// <summary>
        /// Index 0 holds the calibration date and time; index 1 is the fallback customer.
        /// </summary>
        private List<string> manualHeadDescription;

        #endregion fields
    }
}
