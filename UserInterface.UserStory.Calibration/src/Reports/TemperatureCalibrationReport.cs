/*
 * Builds a MigraDoc document that reports a temperature sensor calibration. Its inputs are the
 * sensor calibration view model, a header view model bound on demand, and a list of manually
 * entered header texts. CreateDocument is the only public method. It binds a fresh header view
 * model, styles the document, fills a standard report header object from device values and lets
 * that object create the section. It then appends to that one section, in order, the session
 * header table, the correction coefficient table, the calibration points table and the signature
 * footer. Every table width is derived from the standard header's page width in millimetres.
 */
using System.Collections.Generic;
using System;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Tables;
using Norvatec.FlowGate500.Domain.Frontend.DocumentPreViewer.DocumentUtilities;
using Norvatec.FlowGate500.UI.CalibrationEVC.ViewModels;
using Norvatec.FlowGate500.UserInterface.UserStory.Calibration.Resources;
// the view models' assembly has a CalibrationText of its own
using CalibrationText = Norvatec.FlowGate500.UserInterface.UserStory.Calibration.Resources.CalibrationText;
using Norvatec.FlowGate500.Domain.Frontend.DocumentPreViewer.Resources;
using Norvatec.FlowGate500.Infrastructure.GlobalTypes;
using Norvatec.FlowGate500.UserInterface.UserStory.Base;

namespace Norvatec.FlowGate500.UserInterface.UserStory.Calibration.Reports
{
    /// <summary>
    /// Creates the temperature calibration report.
    /// </summary>
    public class TemperatureCalibrationReport
    {
        #region Fields

        /// <summary>
        /// Set by CreateDocument to the name passed to the header view model's StartDataBinding, so
        /// it only holds a value after the first CreateDocument call.
        /// </summary>
        string userStoryName;
        // manuale Eingabedaten aus "dem im Einstiegsdiaolg..."
        List<string> manualHeadDescription;
        #endregion
        #region Construction

        /// <summary>
        /// Constructor for the "Temperature" Calibration Session report.
        /// </summary>
        /// <param name="flowCalibrationViewModel">Expects the view model of the calibration view.</param>
        public TemperatureCalibrationReport(TemperatureSensorCalibrationViewModel flowCalibrationViewModel,
            List<string> manualHeadDescription)
        {
            // Kept for every builder method; all sensor type, serial number, limits, coefficients
            // and calibration points shown in the report are read from this view model at
            // CreateDocument time, not here.
            this.TemperatureSensorCalibrationViewModel = flowCalibrationViewModel;
            // Index 0 becomes the calibration date and time in the session header, and index 1 is
            // the customer used when Customer is null, so the list needs at least one entry, or
            // two when Customer is unset, or header creation throws.
            this.manualHeadDescription = manualHeadDescription;
        }

        #endregion

        #region Global-Data

        public string CalibrationDateAndTime { get; set; }

        /// <summary>
        /// A null value is replaced by an empty string when the session header is built, so after
        /// CreateDocument this property is never null.
        /// </summary>
        public string CalibrationInstitute { get; set; }

        public PointsTable CalibrationPointsTable { get; set; }

        public string CalibrationRange { get; set; }

        /// <summary>
        /// When still null at CreateDocument time it is filled from the manual header list's second
        /// entry; any value set beforehand, even an empty string, is kept.
        /// </summary>
        public string Customer { get; set; }

        public TemperatureSensorCalibrationViewModel TemperatureSensorCalibrationViewModel { get; private set; }

        /// <summary>
        /// Overwritten with a new instance on every CreateDocument call, so a value assigned from
        /// outside before that call is not used for the report.
        /// </summary>
        public CalibrationReportHeaderViewModel ReportHeaderViewModel { get; set; }

        public string TestGas { get; set; }

        public PointsTable VerificationPointsTable { get; set; }

        /// <summary>
        /// Written by CreateStandardReportHeader with the standard header's page width in
        /// millimetres.
        /// </summary>
        protected int PageWidth { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Creates one instance of a new temperature calibration report document.
        /// </summary>
        /// <returns></returns>
        public Document CreateDocument()
        {
            // Must be created and bound before CreateStandardReportHeader runs, because that
            // method reads serial number, firmware, checksum, clock and device type values from
            // it.
            ReportHeaderViewModel = new CalibrationReportHeaderViewModel();
            userStoryName = "TemperatureCalibrationReport";
            ReportHeaderViewModel.StartDataBinding(userStoryName);

            // Create a new MigraDoc document
            Document document = new Document
            {
                Info =
                {
                    Title = CalibrationText.ReportTemperatureCalibrationReportTitle,
                    Subject = CalibrationText.ReportTemperatureCalibrationSubject,
                    Author = CalibrationText.ReportAuthor
                }
            };
            SetupDocumentStyle(document);

            // The standard header is built first; its page width then sizes every table below, and
            // the session header step writes customer, institute, range and date onto this same
            // object.
            var standardHeader = this.CreateStandardReportHeader();

            // All following builders append to this single section, so the call order here is the
            // top-to-bottom order of the report.
            var section = standardHeader.CreateReportHeader(document);
            this.CreateTemperatureCalibrationReportHeader(standardHeader, section);
            this.CreateCorrectionCoefficientsTable(standardHeader, section);
            this.CreateCalibrationPointsTable(standardHeader, section);
            this.CreateFooter(standardHeader, section);
            return document;
        }

        #endregion

        #region Non-Public Methods

        /// <summary>
        /// Appends a one-column, page-wide table that forms the signature area at the end of the
        /// report.
        /// </summary>
        void CreateFooter(NorvatecStandardReportHeader standardHeader, Section section)
        {
            Table table = section.AddTable();
            table.AddColumn(Unit.FromMillimeter(standardHeader.PageWidthInMillimeters));

            // This first row stays empty and only contributes 20 mm of space, which leaves room
            // above the dotted line for a handwritten date and signature.
            Row row = table.AddRow();
            row.Format.SpaceBefore = Unit.FromMillimeter(20.0);
            Paragraph paragraphFooter = new Paragraph();
            paragraphFooter.Format.Font.Size = 10;
            paragraphFooter.Format.Font.Bold = true;
            paragraphFooter.Format.Font.Name = "Arial";
            paragraphFooter.Format.Alignment = ParagraphAlignment.Left;
            paragraphFooter.Format.OutlineLevel = OutlineLevel.BodyText;
            paragraphFooter.AddText(CalibrationText.ReportFooterDateAndSignature);

            // The dotted top border of the second row draws the signature line, and the bold
            // caption is placed underneath it.
            row = table.AddRow();
            row.Borders.Top.Width = Unit.FromMillimeter(0.2);
            row.Borders.Top.Style = BorderStyle.Dot;
            row.Borders.Top.Color = Colors.Black;
            // The cell receives a copy, while the paragraph built above is never attached to the
            // document itself.
            row.Cells[0].Add(paragraphFooter.Clone());
            table.Format.SpaceBefore = Unit.FromMillimeter(5.0);
        }

        /// <summary>
        /// Changes the document's built-in Normal, Heading1, Heading2, Heading3 and Heading9 styles
        /// in place, so it has to run before any content is added that relies on those styles.
        /// </summary>
        private static void SetupDocumentStyle(Document document)
        {
            // Normal sets the 8 pt black Arial default that every paragraph without its own font
            // settings inherits, including the table cells filled below.
            Style style = document.Styles["Normal"];

            style.Font.Name = "Arial";
            style.Font.Size = 8;
            style.Font.Bold = false;
            style.Font.Color = Colors.Black;
            // Every style changed here is set to the body text outline level, so headings using
            // them are not treated as outline levels of their own.
            style.ParagraphFormat.OutlineLevel = OutlineLevel.BodyText;

            style = document.Styles["Heading1"];
            style.Font.Name = "Arial";
            style.Font.Size = 12;
            style.Font.Bold = true;
            style.Font.Color = Colors.Black;
            style.ParagraphFormat.SpaceBefore = Unit.FromMillimeter(3.0);
            style.ParagraphFormat.SpaceAfter = Unit.FromMillimeter(3.0);
            style.ParagraphFormat.OutlineLevel = OutlineLevel.BodyText; ;

            style = document.Styles["Heading2"];
            style.Font.Name = "Arial";
            style.Font.Size = 10;
            style.Font.Bold = true;
            style.Font.Color = Colors.Black;
            style.ParagraphFormat.SpaceBefore = Unit.FromMillimeter(3.0);
            style.ParagraphFormat.SpaceAfter = Unit.FromMillimeter(3.0);
            style.ParagraphFormat.OutlineLevel = OutlineLevel.BodyText; ;

            style = document.Styles["Heading3"];
            style.Font.Name = "Arial";
            style.Font.Size = 10;
            style.Font.Bold = true;
            style.Font.Color = Colors.Black;
            style.ParagraphFormat.SpaceBefore = Unit.FromMillimeter(3.0);
            style.ParagraphFormat.SpaceAfter = Unit.FromMillimeter(3.0);
            style.ParagraphFormat.OutlineLevel = OutlineLevel.BodyText;

            // Heading9 gets a small 6 pt gray font with 1 mm spacing, in contrast to the 12 and 10
            // pt black headings above.
            style = document.Styles["Heading9"];
            style.Font.Name = "Arial";
            style.Font.Size = 6;
            style.Font.Bold = false;
            style.Font.Color = Colors.Gray;
            style.ParagraphFormat.SpaceBefore = Unit.FromMillimeter(1.0);
            style.ParagraphFormat.SpaceAfter = Unit.FromMillimeter(1.0);
            style.ParagraphFormat.OutlineLevel = OutlineLevel.BodyText;
        }

        /// <summary>
        /// Writes a bold caption row followed by a five-column table holding one header row and
        /// then one row per calibration point, in the order the view model enumerates them.
        /// </summary>
        private void CreateCalibrationPointsTable(NorvatecStandardReportHeader standardHeader, Section section)
        {
            Paragraph paragraphCalibrationPoints = new Paragraph();
            paragraphCalibrationPoints.Format.Font.Size = 10;
            paragraphCalibrationPoints.Format.Font.Bold = true;
            paragraphCalibrationPoints.Format.Font.Name = "Arial";
            paragraphCalibrationPoints.Format.Alignment = ParagraphAlignment.Left;
            paragraphCalibrationPoints.Format.OutlineLevel = OutlineLevel.BodyText;
            paragraphCalibrationPoints.AddText(CalibrationText.ReportHeaderCalibrationPoints);

            // The caption sits in its own single-column, page-wide table, so it lines up with the
            // left edge of the data table below it.
            Table tableLineHeaderCalPoints = section.AddTable();
            tableLineHeaderCalPoints.AddColumn(Unit.FromMillimeter(standardHeader.PageWidthInMillimeters));
            Row rowLine = tableLineHeaderCalPoints.AddRow();
            rowLine.Cells[0].Add(paragraphCalibrationPoints.Clone());
            tableLineHeaderCalPoints.Format.SpaceBefore = Unit.FromMillimeter(5.0);

            Table table = section.AddTable();
            table.Borders.Width = Unit.FromPoint(0.14);
            table.Borders.Color = Colors.DarkGray;
            // Rows are fixed at exactly 7 mm, so text that needs more height than that is clipped
            // rather than wrapped into a taller row.
            table.Rows.HeightRule = RowHeightRule.Exactly;
            table.Rows.Height = Unit.FromMillimeter(7.0);
            table.Rows.Alignment = RowAlignment.Left;
            table.Rows.VerticalAlignment = VerticalAlignment.Center;
            table.Shading.Color = Colors.White;

            // The five fractions 0.10, 0.15, 0.25, 0.25 and 0.25 add up to the full page width;
            // with a 180 mm width the columns would be 18, 27, 45, 45 and 45 mm.
            table.AddColumn((double)Unit.FromMillimeter(standardHeader.PageWidthInMillimeters) * 0.10);
            table.AddColumn((double)Unit.FromMillimeter(standardHeader.PageWidthInMillimeters) * 0.15);
            table.AddColumn((double)Unit.FromMillimeter(standardHeader.PageWidthInMillimeters) * 0.25);
            table.AddColumn((double)Unit.FromMillimeter(standardHeader.PageWidthInMillimeters) * 0.25);
            table.AddColumn((double)Unit.FromMillimeter(standardHeader.PageWidthInMillimeters) * 0.25);

            Row row = table.AddRow();
            Cell cell = row.Cells[0];
            cell.AddParagraph(CalibrationText.ColumnHeaderPointNumber).Format.Font.Bold = true;
            cell = row.Cells[1];
            cell.AddParagraph(CalibrationText.ColumnHeaderMeasurementInterval).Format.Font.Bold = true;
            cell = row.Cells[2];

            // The unit of the upper temperature limit is used for both the actual and reference
            // column headers; a unit of °C turns the actual header into its resource text followed
            // by " [°C]".
            string temperatureUnit = TemperatureSensorCalibrationViewModel.TemperatureLimitHigh.Unit;

            var tempActual = string.Format(
                CalibrationText.ReportTemperatureCalibrationHeaderTemperatureActual + " [{0}]", temperatureUnit);

            cell.AddParagraph(tempActual).Format.Font.Bold = true;
            cell = row.Cells[3];

            var tempReference = string.Format(
                CalibrationText.ReportTemperatureCalibrationHeaderTemperatureReference + " [{0}]", temperatureUnit);

            cell.AddParagraph(tempReference).Format.Font.Bold = true;
            cell = row.Cells[4];

            cell.AddParagraph(CalibrationText.ReportCalibrationHeaderDeviationAsFound).Format.Font.Bold = true;

            // An empty point collection leaves only the header row, while a null collection throws
            // here.
            foreach (var point in TemperatureSensorCalibrationViewModel.CalibrationPoints)
            {
                row = table.AddRow();

                cell = row.Cells[0];
                cell.AddParagraph(point.PointNumber.ToString());

                cell = row.Cells[1];
                cell.AddParagraph(point.Measurement.Interval.ToString());

                cell = row.Cells[2];
                cell.AddParagraph(point.Measurement.Result.ToString());

                cell = row.Cells[3];
                cell.AddParagraph(point.ReferenceValue.ToString());

                cell = row.Cells[4];
                // The deviation is always printed with four decimals, so 1.5 becomes "1.5000" and
                // -0.02 becomes "-0.0200", using the current culture's decimal separator.
                cell.AddParagraph(String.Format("{0:0.0000}", point.Deviation));
            }
        }

        /// <summary>
        /// Builds the session header block: a titled underline row, then a four-column table of
        /// label and value pairs for sensor type and serial number, operating range, and customer
        /// and date.
        /// </summary>
        private void CreateTemperatureCalibrationReportHeader(NorvatecStandardReportHeader standardHeader,
            Section section)
        {
            // Institute and range are normalised to empty strings before being handed to the
            // standard header, so that object never receives null for them.
            if (CalibrationInstitute == null) CalibrationInstitute = string.Empty;
            if (CalibrationRange == null) CalibrationRange = string.Empty;
            // manuel eingegeben Beschreibung:

            if (Customer == null)
            {
                Customer = this.manualHeadDescription[1];
            }
            // The date shown comes from the manual list even though a CalibrationDateAndTime
            // property exists; the value stored here is read back for the last cell of this
            // method.
            standardHeader.CalibrationDateAndTime = this.manualHeadDescription[0];
            standardHeader.CalibrationInstitute = CalibrationInstitute;
            standardHeader.CalibrationRange = CalibrationRange;
            standardHeader.Customer = Customer;

            Paragraph paragraphCalibrationSession = new Paragraph();
            paragraphCalibrationSession.Format.Font.Size = 13;
            paragraphCalibrationSession.Format.Font.Bold = false;
            paragraphCalibrationSession.Format.Font.Name = "Arial";
            paragraphCalibrationSession.Format.Alignment = ParagraphAlignment.Left;
            paragraphCalibrationSession.Format.OutlineLevel = OutlineLevel.BodyText;
            paragraphCalibrationSession.AddText(CalibrationText.ReportTemperatureCalibrationHeaderCalibrationSession);
            Table tableLineCalibrationSession = section.AddTable();
            tableLineCalibrationSession.AddColumn(Unit.FromMillimeter(standardHeader.PageWidthInMillimeters));

            Row rowLine = tableLineCalibrationSession.AddRow();
            // The 0.2 mm bottom border under the session title acts as a horizontal rule
            // separating it from the label and value table.
            rowLine.Borders.Bottom.Width = Unit.FromMillimeter(0.2);
            rowLine.Borders.Bottom.Color = Colors.Black;
            rowLine.Cells[0].Add(paragraphCalibrationSession.Clone());
            tableLineCalibrationSession.Format.SpaceBefore = Unit.FromMillimeter(5.0);

            // The fractions 0.35, 0.15, 0.35 and 0.15 sum to 1.0 and give a wide label column
            // followed by a narrow value column, twice per row.
            Table tableHeaderNew = standardHeader.AddSimpleTable(section, new[] { 0.35, 0.15, 0.35, 0.15 }, ParagraphAlignment.Left, 9, "Arial");
            tableHeaderNew.Borders.Width = Unit.FromPoint(0.01);
            // Transparent borders make the grid invisible, so the label and value pairs read as
            // plain aligned text.
            tableHeaderNew.Borders.Color = Colors.Transparent;

            Row row = tableHeaderNew.AddRow();
            Cell cellName = row.Cells[0];
            cellName.AddParagraph(CalibrationText.LabelTemperatureSensorType).Format.Font.Bold = true;
            Cell cellValue = row.Cells[1];
            // The text of the range item whose key is the sensor type value.
            string description = new ValueInfoRangeTranslator().GetTranslatedRangeSelection(
                TemperatureSensorCalibrationViewModel.TemperatureSensorType);
            cellValue.AddParagraph(description);
            cellName = row.Cells[2];
            cellName.AddParagraph(CalibrationText.LabelTemperatureSensorSerialNumber).Format.Font.Bold =
                true;
            cellValue = row.Cells[3];
            // The serial number's Value is converted with ToString, so a null Value throws here
            // instead of leaving the cell empty.
            cellValue.AddParagraph(
                TemperatureSensorCalibrationViewModel.TemperatureSensorSerialNumber.Value.ToString());
            // Both limits are shown with the lower limit's unit, whereas the points table headers
            // use the upper limit's unit.
            string unitTemperature = TemperatureSensorCalibrationViewModel.TemperatureLimitLow.Unit;
            string lowTemperature =
                TemperatureSensorCalibrationViewModel.TemperatureLimitLow.Value.ToString();
            string highTemperature =
                TemperatureSensorCalibrationViewModel.TemperatureLimitHigh.Value.ToString();

            row = tableHeaderNew.AddRow();
            cellName = row.Cells[0];
            cellName.AddParagraph(CalibrationText.LabelTemperatureOperationRangeLow).Format.Font.Bold = true;
            cellValue = row.Cells[1];
            // Each limit is written as the value, a space and the unit, for example "-20 °C".
            cellValue.AddParagraph(lowTemperature + " " + unitTemperature);
            row.Shading.Color = Colors.Transparent;

            cellName = row.Cells[2];
            cellName.AddParagraph(CalibrationText.LabelTemperatureOperationRangeHigh).Format.Font.Bold = true;
            cellValue = row.Cells[3];
            cellValue.AddParagraph(highTemperature + " " + unitTemperature);

            row = tableHeaderNew.AddRow();

            // The Row indexer used from here on returns the same cells as Row.Cells in the rows
            // above.
            cellName = row[0];
            cellName.AddParagraph(DocumentPreViewerText.RepHeadCalibrationCustomer).Format.Font.Bold = true;
            cellValue = row[1];
            cellValue.AddParagraph(Customer);
            cellName = row[2];
            cellName.AddParagraph(DocumentPreViewerText.RepHeadCalibrationDateTime).Format.Font.Bold = true;
            cellValue = row[3];
            cellValue.AddParagraph(standardHeader.CalibrationDateAndTime);
        }

        protected string TestTemperature { get; set; }

        /// <summary>
        /// Appends a bold caption and a two-row table that lists the offset and the factor the
        /// device uses for temperature adjustment.
        /// </summary>
        private void CreateCorrectionCoefficientsTable(NorvatecStandardReportHeader standardHeader, 
            Section section)
        {
            Paragraph paragraphCalibrationPoints = new Paragraph();
            paragraphCalibrationPoints.Format.Font.Size = 10;
            paragraphCalibrationPoints.Format.Font.Bold = true;
            paragraphCalibrationPoints.Format.Font.Name = "Arial";
            paragraphCalibrationPoints.Format.Alignment = ParagraphAlignment.Left;
            paragraphCalibrationPoints.Format.OutlineLevel = OutlineLevel.BodyText;
            paragraphCalibrationPoints.AddText(CalibrationText.ReportCalibrationHeaderCorrectionCoefficients);

            Table tableLineHeaderCalPoints = section.AddTable();
            // The caption table spans half the page, which matches the two 25 % columns of the
            // coefficient table below.
            tableLineHeaderCalPoints.AddColumn(Unit.FromMillimeter(standardHeader.PageWidthInMillimeters * 0.5));
            Row rowLine = tableLineHeaderCalPoints.AddRow();
            rowLine.Cells[0].Add(paragraphCalibrationPoints.Clone());
            tableLineHeaderCalPoints.Format.SpaceBefore = Unit.FromMillimeter(5.0);

            Table table = section.AddTable();
            table.Borders.Width = Unit.FromPoint(0.14);
            table.Borders.Color = Colors.DarkGray;
            table.Rows.HeightRule = RowHeightRule.Exactly;
            table.Rows.Height = Unit.FromMillimeter(7.0);
            table.Rows.Alignment = RowAlignment.Left;
            table.Rows.VerticalAlignment = VerticalAlignment.Center;
            table.Shading.Color = Colors.White;

            Column col = null;

            col = table.AddColumn((double)Unit.FromMillimeter(standardHeader.PageWidthInMillimeters) * 0.25);
            col.Format.Alignment = ParagraphAlignment.Left;

            col = table.AddColumn((double)Unit.FromMillimeter(standardHeader.PageWidthInMillimeters) * 0.25);
            // Labels align left and coefficient values align right, so numbers of different
            // lengths line up on their last digit.
            col.Format.Alignment = ParagraphAlignment.Right;

            Row row = table.AddRow();
            Cell cell = row.Cells[0];
            cell.AddParagraph(CalibrationText.ReportTemperatureCalibrationAdjustOffset).Format.Font.Bold = true;
            cell = row.Cells[1];
            // The offset is converted to a single-precision float before formatting, so only about
            // seven significant digits reach the formatter.
            cell.AddParagraph(PolynomialFormatter.FormatCoefficient(Convert.ToSingle(TemperatureSensorCalibrationViewModel.TemperatureAdjustOffsetInDevice)));

            row = table.AddRow();
            cell = row.Cells[0];
            cell.AddParagraph(CalibrationText.ReportTemperatureCalibrationAdjustFactor).Format.Font.Bold = true;
            cell = row.Cells[1];
            cell.AddParagraph(PolynomialFormatter.FormatCoefficient(Convert.ToSingle(TemperatureSensorCalibrationViewModel.TemperatureAdjustFactorInDevice)));
        }

        /// <summary>
        /// Creates the standard report header and fills it from the bound header view model, so it
        /// depends on ReportHeaderViewModel having been set first.
        /// </summary>
        private NorvatecStandardReportHeader CreateStandardReportHeader()
        {
            var standardReportHeader = new NorvatecStandardReportHeader();

            this.PageWidth = standardReportHeader.PageWidthInMillimeters;

            // header-text
            standardReportHeader.ReportHeadText = CalibrationText.ReportTemperatureCalibrationReportHead;
            standardReportHeader.ReportSubheaderText =
                CalibrationText.ReportTemperatureCalibrationReportSubHeader;
            // Convert.ToInt32 throws when the serial value cannot be converted or is out of Int32
            // range, and in that case no document is produced.
            standardReportHeader.SerialNumber = Convert.ToInt32(this.ReportHeaderViewModel.DeviceSerial.Value);
            standardReportHeader.FirmwareVersion =
                FirmwareVersionConverter.
                    FormatFirmwareversion(Convert.ToInt32(this.ReportHeaderViewModel.FirmwareVersion.Value));
            // The X04 format gives upper-case hexadecimal padded to at least four digits, so
            // 0x1a2b prints as "0x1A2B" and 255 as "0x00FF", while larger values print all their
            // digits.
            standardReportHeader.FirmwareCRC =
                string.Format(
                    "0x{0:X04}",
                    Convert.ToUInt32(this.ReportHeaderViewModel.FirmwareCRC.Value));
            standardReportHeader.AdjustCRC =
                string.Format(
                    "0x{0:X04}",
                    Convert.ToUInt32(this.ReportHeaderViewModel.ParameterAdjustCRC.Value));
            standardReportHeader.MetrologyCRC =
                string.Format("0x{0:X04}",
                              Convert.ToUInt32(this.ReportHeaderViewModel.MetrologyCRC.Value));

            // The clock's time of day is added to the date value; if that value is at midnight and
            // the time is 14:30:00, the result is that day at 14:30. Both values must be boxed
            // DateTime instances, or the casts throw.
            standardReportHeader.ReportCreateDateTime =
                ((DateTime) this.ReportHeaderViewModel.RtcDate.Value).Add(
                    ((DateTime) this.ReportHeaderViewModel.RtcTime.Value).TimeOfDay);

            standardReportHeader.NominalDiameter =
                this.ReportHeaderViewModel.DeviceTypeDecoded.NominalDiameterCartridge;
            standardReportHeader.Device =
                this.ReportHeaderViewModel.DeviceTypeDecoded.DeviceType;
            standardReportHeader.DeviceType =
                CalibrationText.ReportCalibrationDeviceType;
            // The key is taken as its string form, while the nominal diameter and device type
            // above come from the decoded device type object.
            standardReportHeader.DeviceTypeKey =
                (this.ReportHeaderViewModel.DeviceTypeKey.Value).ToString();

            return standardReportHeader;
        }

        #endregion
    }
}
