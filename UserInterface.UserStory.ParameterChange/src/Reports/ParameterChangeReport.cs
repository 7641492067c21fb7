/*
 * Builds a printable parameter change report as a MigraDoc document from device values held in a
 * view model, which starts data binding when the report object is constructed. CreateDocument
 * fills the standard report header and sets the page styles, footers and column heading line. It
 * then lays out grouped five-column tables through the private helpers AddHeader, AddTable,
 * AddRow, AddSpacing and AddPageBreak. The temperature, pressure, volume corrector and data
 * registration groups appear only when viewModel.IsEvc is true. All widths are fractions of
 * pageWidth, which CreateDocument copies from the header before any helper runs, so the helpers
 * depend on that order.
 */
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Shapes;
using MigraDocCore.DocumentObjectModel.Tables;
using Norvatec.FlowGate500.Domain.Frontend.DocumentPreViewer.DocumentUtilities;
using Norvatec.FlowGate500.UserInterface.UserStory.Base;
using Norvatec.FlowGate500.UserInterface.UserStory.ParameterChange.Resources;
using System;
using System.Data;
using System.IO;
using ImageSource = MigraDocCore.DocumentObjectModel.MigraDoc.DocumentObjectModel.Shapes.ImageSource;

namespace Norvatec.FlowGate500.UserInterface.UserStory.ParameterChange.Reports
{
    /// <summary>
    /// Implementation of parameter change report.
    /// </summary>
    public class ParameterChangeReport
    {
        #region private attributes
        /// <summary>
        /// Printable width in millimetres, copied from the report header at the start of
        /// CreateDocument. Every helper scales its columns from it, so until that assignment it is
        /// zero and the columns would get no width.
        /// </summary>
        private int pageWidth;
        /// <summary>
        /// Source of every device value on the report. It is created and bound once in the
        /// constructor and read throughout CreateDocument.
        /// </summary>
        private ParameterChangeReportFileViewModel viewModel;
        #endregion

        #region public member

        /// <summary>
        /// Starts data binding on a new view model under the key "ParameterChangeReport", so each
        /// report instance reads its own bound values in CreateDocument.
        /// </summary>
        public ParameterChangeReport()
        {
            this.viewModel = new ParameterChangeReportFileViewModel();
            this.viewModel.StartDataBinding("ParameterChangeReport");
        }

        /// <summary>
        /// Gets / sets the values table.
        /// </summary>
        public DataTable ValuesTable { get; set; }

        #endregion

        /// <summary>
        /// Creates a ParameterChange report document.
        /// </summary>
        public Document CreateDocument()
        {
            // Translations
            ValueInfoRangeTranslator rangeTranslator = new ValueInfoRangeTranslator();

            // Create a new document
            Document document = new Document();

            // Set document attributes.
            document.Info.Title = ParameterChangeText.DataBookTitle;
            document.Info.Subject = ParameterChangeText.DataBookSubject;
            document.Info.Author = ParameterChangeText.DataBookAuthor;

            // Create a header object
            NorvatecStandardReportHeader header = new NorvatecStandardReportHeader();
            // pageWidth must be taken here, before any table is built, because AddTable, AddHeader
            // and AddPageBreak all size their columns from it.
            this.pageWidth = header.PageWidthInMillimeters;
            header.ReportHeadText = ParameterChangeText.ParameterChangeReportDataBookHeader;
            header.ReportSubheaderText = ParameterChangeText.ParameterChangeReportSubHeader;
            // Convert.ToInt32 turns a null value into 0. A value that cannot be converted throws,
            // and that ends document creation.
            header.SerialNumber = Convert.ToInt32(viewModel.DeviceSerial.Value);
            header.FirmwareVersion = FirmwareVersionConverter.FormatFirmwareversion(Convert.ToInt32(viewModel.FirmwareVersion.Value));
            // Checksums are shown as hexadecimal with at least four upper-case digits: 4660 gives
            // 0x1234 and 255 gives 0x00FF. Values above 0xFFFF simply print more digits, so 74565
            // gives 0x12345.
            header.FirmwareCRC = String.Format("0x{0:X04}", Convert.ToUInt32(viewModel.FirmwareCRC.Value));
            header.AdjustCRC = String.Format("0x{0:X04}", Convert.ToUInt32(viewModel.ParameterAdjustCRC.Value));
            header.MetrologyCRC = String.Format("0x{0:X04}", Convert.ToUInt32(viewModel.MetrologyCRC.Value));

            // Create Header
            DateTime reportDate = (DateTime)viewModel.RtcDate.Value;
            // Clock date and clock time are held separately, so the header timestamp is the date
            // value plus only the time-of-day part of the time value. A date at midnight plus a
            // time of 14:30 gives 14:30 on that date. Both casts throw unless the values hold
            // DateTime.
            header.ReportCreateDateTime = reportDate.Add(
                ((DateTime)viewModel.RtcTime.Value).TimeOfDay
            );
            header.NominalDiameter = viewModel.DeviceTypeDecoded.NominalDiameterCartridge;
            header.Device = viewModel.DeviceTypeDecoded.DeviceType;
            header.DeviceType = ParameterChangeText.ParameterChangeReportUltrasonicMeter;
            header.DeviceTypeKey = (viewModel.DeviceTypeKey.Value).ToString();
            header.ReportType = NorvatecStandardReportHeader.ReportTypes.ParameterReport;
            // Set some default styles

            Style style = document.Styles[StyleNames.Normal];

            // Normal is centred, so every table cell that does not set its own alignment is
            // centred, such as the unit and value columns. Captions and headings override this to
            // left.
            style.Font.Name = "Arial";
            style.Font.Size = 9;
            style.Font.Bold = false;
            style.Font.Color = Colors.Black;
            style.ParagraphFormat.Alignment = ParagraphAlignment.Center;

            // Heading1 is used for group bands, column headings and the notes title. OutlineLevel
            // BodyText keeps those paragraphs out of the document outline even though they use a
            // heading style.
            style = document.Styles["Heading1"];
            style.Font.Name = "Arial";
            style.Font.Size = 10;
            style.Font.Bold = true;
            style.Font.Color = Colors.Black;
            style.ParagraphFormat.Alignment = ParagraphAlignment.Center;
            style.ParagraphFormat.OutlineLevel = OutlineLevel.BodyText;

            // The header object creates the section that receives all further content, including
            // the pages started by AddPageBreak. Margins and footers set on this section therefore
            // apply to the whole report.
            Section section = header.CreateReportHeader(document);
            section.PageSetup.TopMargin = Unit.FromCentimeter(1);
            section.PageSetup.BottomMargin = Unit.FromCentimeter(1);

            // With separate odd and even headers and footers, even pages take their footer from
            // EvenPage. That is why the footer below is added to both Primary and EvenPage;
            // otherwise even pages would print without it.
            section.PageSetup.OddAndEvenPagesHeaderFooter = true;
            section.PageSetup.StartingNumber = 1;

            Paragraph paragraph = new Paragraph();
            paragraph.Format.Alignment = ParagraphAlignment.Left;
            paragraph.Format.OutlineLevel = OutlineLevel.BodyText;
            paragraph.Style = StyleNames.Normal;

            // The footer is a two-column table, each column half the page width. The report title
            // sits on the left and the page number field on the right, counting from
            // StartingNumber 1.
            Table table = new Table();
            table.Rows.Alignment = RowAlignment.Left;
            table.Rows.VerticalAlignment = VerticalAlignment.Center;
            table.Shading.Color = Colors.White;

            table.AddColumn(
                Unit.FromMillimeter(this.pageWidth) * 0.5
            );
            table.AddColumn(
                Unit.FromMillimeter(this.pageWidth) * 0.5
            );

            Row row = table.AddRow();
            // The left cell sets left alignment explicitly because the Normal style would
            // otherwise centre the title.
            row.Cells[0].AddParagraph(ParameterChangeText.ParameterChangeReportDataBookHeader).Format.Alignment = ParagraphAlignment.Left;
            paragraph = row.Cells[1].AddParagraph();
            paragraph.Format.Alignment = ParagraphAlignment.Right;
            paragraph.AddPageField();

            // Each footer receives its own clone, so the two footers do not share one table
            // object.
            section.Footers.Primary.Add(
                table.Clone()
            );
            section.Footers.EvenPage.Add(
                table.Clone()
            );

            // Report title paragraph at 13 pt. It is built standalone and inserted as a clone into
            // a one-column table whose 0.2 mm black bottom border draws a rule under the title.
            Paragraph paragraphStyle = new Paragraph();
            paragraphStyle.Format.Font.Size = 13;
            paragraphStyle.Format.Font.Bold = false;
            paragraphStyle.Format.Font.Name = "Arial";
            paragraphStyle.Format.Alignment = ParagraphAlignment.Left;
            paragraphStyle.Format.OutlineLevel = OutlineLevel.BodyText;
            paragraphStyle.AddText(
                ParameterChangeText.ParameterChangeReportHeaderParameter
            );

            table = section.AddTable();
            table.AddColumn(
                Unit.FromMillimeter(this.pageWidth)
                );
            row = table.AddRow();
            row.Borders.Bottom.Width = Unit.FromMillimeter(0.2);
            row.Borders.Bottom.Color = Colors.Black;
            row.Cells[0].Add(
                paragraphStyle.Clone()
            );
            table.Format.SpaceBefore = Unit.FromMillimeter(5);

            // The column heading line uses the same five-column layout as every data table and
            // leaves the caption column empty. This places the unit, value, changed value and
            // date/signature headings above the matching columns of the rows added later.
            // AddPageBreak repeats this line on the new page.
            AddSpacing(section);
            AddHeaderLine(
                section,
                ParameterChangeText.ParameterChangeReportHeaderUnit,
                ParameterChangeText.ParameterChangeReportHeaderValue,
                ParameterChangeText.ParameterChangeReportHeaderChangedValue,
                ParameterChangeText.ParameterChangeReportHeaderDateOfChange +
                Environment.NewLine +
                ParameterChangeText.ParameterChangeReportHeaderSignature
            );

            // Start with Identification -----------------

            AddHeader(
                section,
                ParameterChangeText.ParameterChangeReportIdentification
            );

            // Identification rows have no unit, so the unit column shows a dash. The firmware and
            // checksum texts are formatted the same way as in the report header.
            table = AddTable(section);

            // AddRow puts its fourth argument in the changed-value column. Every call in this
            // method passes an empty string there, and AddRow never fills the fifth column, so on
            // every row the changed-value and date/signature columns stay blank.
            AddRow(
                table,
                ParameterChangeText.ParameterChangeReportFirmwareVersion,
                "-",
                FirmwareVersionConverter.FormatFirmwareversion(Convert.ToInt32(viewModel.FirmwareVersion.Value)), ""
            );
            AddRow(
                table,
                ParameterChangeText.ParameterChangeReportFirmwareCRC,
                "-",
                String.Format("0x{0:X04}", Convert.ToUInt32(viewModel.FirmwareCRC.Value)), ""
            );
            AddRow(
                table,

                ParameterChangeText.ParameterChangeReportMetrologyCRC,
                "-",
                String.Format("0x{0:X04}", Convert.ToUInt32(viewModel.MetrologyCRC.Value)), ""
            );

            AddSpacing(section);

            // Meter Body ------------- 

            AddHeader(
                section,
                ParameterChangeText.ParameterChangeReportMeterBody
            );

            table = AddTable(section);

            // The meter body group prints the same two-line caption three times with an empty
            // value. The line break makes each caption take two lines inside the fixed 8 mm row
            // height set by AddTable.
            AddRow(
                table,
                ParameterChangeText.ParameterChangeReportSerialNumber + Environment.NewLine +
                ParameterChangeText.ParameterChangeReportInstallationLocation,
                "-",
                string.Empty, ""
            );
            AddRow(
                table,
                ParameterChangeText.ParameterChangeReportSerialNumber + Environment.NewLine +
                ParameterChangeText.ParameterChangeReportInstallationLocation,
                "-",
                string.Empty, ""
            );
            AddRow(
                table,
                ParameterChangeText.ParameterChangeReportSerialNumber + Environment.NewLine +
                ParameterChangeText.ParameterChangeReportInstallationLocation,
                "-",
                string.Empty, ""
            );

            // Two spacing calls give a 0.4 cm gap before the next group, twice the usual spacing.
            AddSpacing(section);
            AddSpacing(section);

            // Only when IsEvc is true are the sensor, volume corrector and data registration
            // groups added. Otherwise the report goes straight from the meter body to the notes.
            if (viewModel.IsEvc)
            {
                // Temperature sensor

                AddHeader(
                    section,
                    ParameterChangeText.ParameterChangeReportTemperatureSensor
                );

                table = AddTable(section);

                // Selection values are passed through the range translator, and its returned text
                // is printed instead of the raw value.
                AddRow(
                    table,
                    ParameterChangeText.ParameterChangeReportSensorType,
                    "-",
                    rangeTranslator.GetTranslatedRangeSelection(viewModel.TemperatureSensorType), ""
                );
                AddRow(
                    table,
                    ParameterChangeText.ParameterChangeReportSerialNumber,
                    "-",
                    (viewModel.TemperatureSerial.Value).ToString(), ""
                );
                // The range is one string built from both limits with three decimals, and the row
                // shows the unit of the upper limit. Limits of -20 and 60 give "-20.000 - 60.000".
                // F formatting follows the current culture, so the decimal separator can be a
                // comma.
                AddRow(
                    table,
                    ParameterChangeText.ParameterChangeReportMeasurementRange,
                    viewModel.TemperatureMeasurementRangeHigh.Unit,
                    $"{viewModel.TemperatureMeasurementRangeLow.Value:F3}" +
                    " - " +
                    $"{viewModel.TemperatureMeasurementRangeHigh.Value:F3}", ""
                );

                // Alarm limits, replacement values and trim values use three fixed decimals, so 5
                // prints as 5.000 and 12.3456 rounds to 12.346.
                AddRow(
                    table,
                    ParameterChangeText.ParameterChangeReportHighTemperatureAlarm,
                    viewModel.TemperatureLimitHigh.Unit,
                    $"{(viewModel.TemperatureLimitHigh.Value):F3}", ""
                );
                AddRow(
                    table,
                    ParameterChangeText.ParameterChangeReportLowTemperatureAlarm,
                    viewModel.TemperatureLimitLow.Unit,
                    $"{(viewModel.TemperatureLimitLow.Value):F3}", ""
                );
                AddRow(
                    table,
                    ParameterChangeText.ParameterChangeReportReplacementTemperature,
                    viewModel.TemperatureDefault.Unit,
                    $"{(viewModel.TemperatureDefault.Value):F3}", ""
                );
                AddRow(
                    table,
                    ParameterChangeText.ParameterChangeReportTemperatureTrimOffset,
                    viewModel.TemperatureTripOffset.Unit,
                    $"{(viewModel.TemperatureTripOffset.Value):F3}", ""
                );
                AddRow(
                    table,
                    ParameterChangeText.ParameterChangeReportTemperatureTrimSpan,
                    viewModel.TemperatureTrimSpan.Unit,
                    $"{viewModel.TemperatureTrimSpan.Value:F3}", ""
                );
                AddSpacing(section);

                // A page break after the temperature group makes the pressure group start on a new
                // page. AddPageBreak also draws the logo there and repeats the column heading
                // line.
                AddPageBreak(section);

                AddHeader(
                    section,
                    ParameterChangeText.ParameterChangeReportPressureSensor
                );

                // Pressure sensor
                table = AddTable(section);

                AddRow(
                    table,
                    ParameterChangeText.ParameterChangeReportSensorType,
                    "-",
                    rangeTranslator.GetTranslatedRangeSelection(viewModel.PressureSensorType), ""
                );
                AddRow(
                    table,
                    ParameterChangeText.ParameterChangeReportSerialNumber,
                    "-",
                    (viewModel.PressureSerial.Value).ToString(), ""
                );
                // Built like the temperature range: both limits with three decimals in one cell,
                // with the unit taken from the upper limit.
                AddRow(
                    table,
                    ParameterChangeText.ParameterChangeReportMeasurementRange,
                    viewModel.PressureMeassurementRangeHigh.Unit,
                    $"{viewModel.PressureMeassurementRangeLow.Value:F3}" +
                    " - " +
                    $"{(viewModel.PressureMeassurementRangeHigh.Value):F3}", ""
                );
                AddRow(
                    table,
                    ParameterChangeText.ParameterChangeReportHighPressureAlarm,
                    viewModel.PressureLimitHigh.Unit,
                    $"{(viewModel.PressureLimitHigh.Value):F3}", ""
                );
                AddRow(
                    table,
                    ParameterChangeText.ParameterChangeReportLowPressureAlarm,
                    viewModel.PressureLimitLow.Unit,
                    $"{(viewModel.PressureLimitLow.Value):F3}", ""
                );
                AddRow(
                    table,
                    ParameterChangeText.ParameterChangeReportReplacementPressure,
                    viewModel.PressureDefault.Unit,
                    $"{(viewModel.PressureDefault.Value):F3}", ""
                );
                AddRow(
                    table,
                    ParameterChangeText.ParameterChangeReportPressureTrimOffset,
                    viewModel.PressureTrimOffset.Unit,
                    $"{(viewModel.PressureTrimOffset.Value):F3}", ""
                );
                AddRow(
                    table,
                    ParameterChangeText.ParameterChangeReportPressureTrimSpan,
                    viewModel.PressureTrimSpan.Unit,
                    $"{(viewModel.PressureTrimSpan.Value):F3}", ""
                );

                AddSpacing(section);

                // Volume corrector ------------------

                AddHeader(
                    section,
                    ParameterChangeText.ParameterChangeReportVolumeCorrector
                );

                table = AddTable(section);

                AddRow(
                    table,
                    ParameterChangeText.ParameterChangeReportCompressibilityCalcMethod,
                    "-",
                    rangeTranslator.GetTranslatedRangeSelection(viewModel.EvcAlgorithm), ""
                );
                // The fixed compressibility value is converted to float and printed with four
                // decimals, so 1 becomes 1.0000. Convert.ToSingle throws if the value cannot be
                // converted.
                AddRow(
                    table,
                    ParameterChangeText.ParameterChangeReportCompressibilityFixedValue,
                    viewModel.EvcCompressDefault.Unit,
                    $"{Convert.ToSingle(viewModel.EvcCompressDefault.Value):F4}", ""
                );
                AddRow(
                    table,
                    ParameterChangeText.ParameterChangeReportEVCNormTemperature,
                    viewModel.EvcNormTemperature.Unit,
                    $"{viewModel.EvcNormTemperature.Value:F3}", ""
                );
                // Norm pressure uses five decimals, so 1.01325 stays 1.01325, where three decimals
                // would show 1.013.
                AddRow(
                    table,
                    ParameterChangeText.ParameterChangeReportEVCNormPressure,
                    viewModel.EvcNormPressure.Unit,
                    $"{viewModel.EvcNormPressure.Value:F5}", ""
                );
                // Gas composition and gas property values use plain ToString. Their number of
                // decimals therefore depends on the value rather than being fixed as in the rows
                // above.
                AddRow(
                    table,
                    ParameterChangeText.ParameterChangeReportCO2,
                    viewModel.CO2.Unit,
                    (viewModel.CO2.Value).ToString(), ""
                );
                AddRow(
                    table,
                    ParameterChangeText.ParameterChangeReportH2,
                    viewModel.H2.Unit,
                    (viewModel.H2.Value).ToString(), ""
                );
                AddRow(
                    table,
                    ParameterChangeText.ParameterChangeReportN2,
                    viewModel.N2.Unit,
                    (viewModel.N2.Value).ToString(), ""
                );
                AddRow(
                    table,
                    ParameterChangeText.ParameterChangeReportDensity,
                    viewModel.Density.Unit,
                    (viewModel.Density.Value).ToString(), ""
                );
                AddRow(
                    table,
                    ParameterChangeText.ParameterChangeReportRelativeDensity,
                    viewModel.RelativeDensity.Unit,
                    (viewModel.RelativeDensity.Value).ToString(), ""
                );
                AddRow(
                    table,
                    ParameterChangeText.ParameterChangeReportCalorificValue,
                    viewModel.CalorificValue.Unit,
                    (viewModel.CalorificValue.Value).ToString(), ""
                );

                AddSpacing(section);

                // Data registration --------------

                AddHeader(
                    section,
                    ParameterChangeText.ParameterChangeReportDataRegistration
                );

                table = AddTable(section);

                // Data registration values also print through plain ToString, each with the unit
                // supplied by its view model entry.
                AddRow(
                    table,
                    ParameterChangeText.ParameterChangeReportGasHour,
                    viewModel.GasHour.Unit,
                    (viewModel.GasHour.Value).ToString(), ""
                );
                AddRow(
                    table,
                    ParameterChangeText.ParameterChangeReportMeasurementPeriod,
                    viewModel.MeasurementPeriod.Unit,
                    (viewModel.MeasurementPeriod.Value).ToString(), ""
                );

                AddSpacing(section);
            }

            // The notes title uses Heading1 with its centring overridden to left, and has 0.1 cm
            // of space after it before the box.
            paragraph = section.AddParagraph(
                ParameterChangeText.ParameterChangeReportNotes,
                StyleNames.Heading1
            );
            paragraph.Format.SpaceAfter = "0.1cm";
            paragraph.Format.Alignment = ParagraphAlignment.Left;

            // The notes box is a one-column, full-width table with black 0.2 pt borders and a
            // single empty row 3.5 cm high, leaving a framed blank area.
            table = section.AddTable();

            table.Borders.Width = Unit.FromPoint(0.2);
            table.Borders.Color = Colors.Black;

            table.AddColumn(
                Unit.FromMillimeter(this.pageWidth)
            );

            row = table.AddRow();
            row.Height = Unit.FromCentimeter(3.5);

            // The returned document has not been rendered; rendering or display is left to the
            // caller.
            return document;
        }

        /// <summary>
        /// Starts a new page within the same section and rebuilds the top of a page. It adds a
        /// full-width table with transparent near-zero borders holding the centred logo, then
        /// spacing and the column heading line, so the continuation page carries the same headings
        /// as the first.
        /// </summary>
        private void AddPageBreak(Section section)
        {
            section.AddPageBreak();
            // The logo lies in Images\NORVATECLogo.png beside the program.
            string imagePath = Path.Combine(AppContext.BaseDirectory, "Images", "NORVATECLogo.png");
            Table table2 = section.AddTable();
            table2.Borders.Width = Unit.FromPoint(0.01);
            table2.Borders.Color = Colors.Transparent;

            // Column für Logo
            Column columnImage =
                            table2.AddColumn(
                                Unit.FromMillimeter(this.pageWidth)
                            );
            columnImage.Format.Alignment = ParagraphAlignment.Center;

            // Row
            Row row = table2.AddRow();
            row.Shading.Color = Colors.White;
            Cell cell2 = row.Cells[0];
            cell2.Format.Alignment = ParagraphAlignment.Center;
            // When the logo file does not exist, the cell stays empty and the rest of the page is
            // still built.
            if (new FileInfo(imagePath).Exists)
            {
                Paragraph paragraphImage = cell2.AddParagraph();
                paragraphImage.Format.Alignment = ParagraphAlignment.Center;
                //Add the image
                Image image = paragraphImage.AddImage(ImageSource.FromFile(imagePath));
                // The image is scaled to 3.8 cm wide, and 0.2 cm of space follows it before the
                // heading line.
                image.Width = "3.8cm";
                paragraphImage.Format.SpaceAfter = Unit.FromCentimeter(.2);
            }
            AddSpacing(section);
            AddHeaderLine(
                section,
                ParameterChangeText.ParameterChangeReportHeaderUnit,
                ParameterChangeText.ParameterChangeReportHeaderValue,
                ParameterChangeText.ParameterChangeReportHeaderChangedValue,
                ParameterChangeText.ParameterChangeReportHeaderDateOfChange +
                Environment.NewLine + ParameterChangeText.ParameterChangeReportHeaderSignature
            );
        }

        /// <summary>
        /// Draws a group title as a full-width light grey band. The band is a one-column table
        /// whose rows are exactly 7 mm high, and the title uses Heading1 aligned left.
        /// </summary>
        private void AddHeader(Section section, string header)
        {
            Table table = section.AddTable();
            table.Rows.HeightRule = RowHeightRule.Exactly;
            table.Rows.Height = Unit.FromMillimeter(7);
            table.Rows.Alignment = RowAlignment.Left;
            table.Rows.VerticalAlignment = VerticalAlignment.Center;
            table.Shading.Color = Colors.LightGray;
            table.AddColumn(
                Unit.FromMillimeter(this.pageWidth)
            );

            Row row2 = table.AddRow();
            Paragraph paragraph2 = row2[0].AddParagraph(header);
            paragraph2.Style = StyleNames.Heading1;
            paragraph2.Format.Alignment = ParagraphAlignment.Left;
            paragraph2.Format.OutlineLevel = OutlineLevel.BodyText;
        }

        /// <summary>
        /// Add the header line.
        /// </summary>
        private void AddHeaderLine(
            Section section, string header1, string header2, string header3, string header4)
        {
            // The heading line reuses AddTable so its five columns line up with the data rows.
            // Grey shading replaces the white set by AddTable, and cell 0 above the captions is
            // left empty.
            var table = AddTable(section);
            table.Shading.Color = Colors.LightGray;
            var row = table.AddRow();
            // This changes the document-wide Heading1 style on each call, so it affects every
            // Heading1 paragraph in the document, not just this row.
            var style = section.Document.Styles[StyleNames.Heading1];
            style.ParagraphFormat.OutlineLevel = OutlineLevel.BodyText;
            row[1].AddParagraph(header1).Style = StyleNames.Heading1;
            row[2].AddParagraph(header2).Style = StyleNames.Heading1;
            row[3].AddParagraph(header3).Style = StyleNames.Heading1;
            row[4].AddParagraph(header4).Style = StyleNames.Heading1;
        }

        /// <summary>
        /// Add a row.
        /// </summary>
        private void AddRow(
            Table table, string caption, string value1, string value2, string value3 = "")
        {
            // Fills the row by position: the caption goes in column 0, aligned left, then value1
            // in column 1, value2 in column 2 and value3 in column 3. Column 4 is left empty. The
            // row height is fixed by AddTable, so text taller than 8 mm does not make the row
            // grow.
            var row = table.AddRow();
            var paragraph = row[0].AddParagraph(caption);
            paragraph.Style = StyleNames.Normal;
            paragraph.Format.Alignment = ParagraphAlignment.Left;

            row[1].AddParagraph(value1).Style = StyleNames.Normal;
            row[2].AddParagraph(value2).Style = StyleNames.Normal;
            row[3].AddParagraph(value3).Style = StyleNames.Normal;
        }

        /// <summary>
        /// Adds an empty paragraph whose 0.2 cm SpaceBefore acts as a vertical gap between blocks;
        /// calling it twice doubles the gap.
        /// </summary>
        private void AddSpacing(Section section)
        {
            Paragraph paragraph = section.AddParagraph();
            paragraph.Format.SpaceBefore = "0.2cm";
        }

        /// <summary>
        /// Returns an empty five-column data table with dark grey 0.2 pt borders and rows fixed at
        /// exactly 8 mm. Column widths are 35, 8, 13, 19 and 25 percent of pageWidth, which sum to
        /// the full width. With a 180 mm page width the columns are 63, 14.4, 23.4, 34.2 and 45 mm.
        /// Changing one share without another makes the table narrower or wider than the page.
        /// </summary>
        private Table AddTable(Section section)
        {
            var table = section.AddTable();
            table.Borders.Width = Unit.FromPoint(0.2);
            table.Borders.Color = Colors.DarkGray;
            table.Rows.HeightRule = RowHeightRule.Exactly;
            table.Rows.Height = Unit.FromMillimeter(8);
            table.Rows.Alignment = RowAlignment.Left;
            table.Rows.VerticalAlignment = VerticalAlignment.Center;
            table.Shading.Color = Colors.White;

            table.AddColumn(
                Unit.FromMillimeter(this.pageWidth) * 0.35
            );
            table.AddColumn(
                Unit.FromMillimeter(this.pageWidth) * 0.08
            );
            table.AddColumn(
                Unit.FromMillimeter(this.pageWidth) * 0.13
            );
            table.AddColumn(
                Unit.FromMillimeter(this.pageWidth) * 0.19
            );
            table.AddColumn(
                Unit.FromMillimeter(this.pageWidth) * 0.25
            );
            return table;
        }

        /// <summary>
        /// Adds a new section to the document instead of using the report section. Its page
        /// numbering restarts at 1, and it gets the report title as plain text in its Primary
        /// footer and a clone of it in its EvenPage footer.
        /// </summary>
        private void DefineFooter(Document document)
        {
            Section section = document.AddSection();
            section.PageSetup.OddAndEvenPagesHeaderFooter = true;
            section.PageSetup.StartingNumber = 1;

            Paragraph paragraph = new Paragraph();
            paragraph.Format.OutlineLevel = OutlineLevel.BodyText;
            paragraph.AddText(
                ParameterChangeText.ParameterChangeReportDataBookHeader
            );

            section.Footers.Primary.Add(
                paragraph
            );

            section.Footers.EvenPage.Add(
                paragraph.Clone()
            );
        }
    }
}
