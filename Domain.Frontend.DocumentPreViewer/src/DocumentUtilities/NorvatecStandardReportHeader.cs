/*
 * Builds the header section of a MigraDocCore report: a centered logo and title, an optional
 * subheader, an underlined identification line and a four-column table of label and value pairs.
 * Callers fill the public properties first and then call CreateReportHeader. It appends a new
 * section to the document, picks the table layout from ReportType and returns the section even if
 * building stops part way. The static constructor installs an ImageSharp-backed image source so
 * the logo file can be loaded. AddSimpleTable and GrayLine size their tables from the fixed 170 mm
 * page width, and SetupDocumentStyle sets fonts and spacing of named document styles.
 */
using System;
using System.IO;
using System.Windows;
using MigraDocCore.DocumentObjectModel.Shapes;
using Norvatec.FlowGate500.Domain.Frontend.DocumentPreViewer.Resources;
using Norvatec.FlowGate500.Infrastructure.GlobalNames;
using Norvatec.FlowGate500.Infrastructure.Trace;
using Table = MigraDocCore.DocumentObjectModel.Tables.Table;
using Image = MigraDocCore.DocumentObjectModel.Shapes.Image;
using Section = MigraDocCore.DocumentObjectModel.Section;
using Row = MigraDocCore.DocumentObjectModel.Tables.Row;
using Document = MigraDocCore.DocumentObjectModel.Document;
using Colors = MigraDocCore.DocumentObjectModel.Colors;
using ParagraphAlignment = MigraDocCore.DocumentObjectModel.ParagraphAlignment;
using Font = MigraDocCore.DocumentObjectModel.Font;
using Unit = MigraDocCore.DocumentObjectModel.Unit;
using VerticalAlignment = MigraDocCore.DocumentObjectModel.Tables.VerticalAlignment;
using RowHeightRule = MigraDocCore.DocumentObjectModel.Tables.RowHeightRule;
using Paragraph = MigraDocCore.DocumentObjectModel.Paragraph;
using Column = MigraDocCore.DocumentObjectModel.Tables.Column;
using ImageSource = MigraDocCore.DocumentObjectModel.MigraDoc.DocumentObjectModel.Shapes.ImageSource;

namespace Norvatec.FlowGate500.Domain.Frontend.DocumentPreViewer.DocumentUtilities
{
    /// <summary>
    /// Creates the printing header of a report.
    /// </summary>
    public class NorvatecStandardReportHeader
    {
        /// <summary>
        /// Usable width in millimetres that every table in this class is sized from; AddSimpleTable
        /// multiplies its column fractions by it, and PageWidthInMillimeters exposes it read-only.
        /// </summary>
        int pageWidthInMillimeters = 170;
        NorvatecStandardReportHeader.ReportTypes reportType;

        /// <summary>
        /// Only CartridgeReport selects its own table layout in CreateReportHeader; every other
        /// value, including Standard, produces the default layout.
        /// </summary>
        public enum ReportTypes
        {
            [IODescription("Standard")]
            Standard,
            [IODescription("CalibrationReport")]
            CalibrationReport,
            [IODescription("ParameterReport")]
            ParameterReport,
            [IODescription("Databook")]
            DataBook,
            [IODescription("CartridgeReport")]
            CartridgeReport
        }

        /// <summary>
        /// MigraDocCore reads images through ImageSource.ImageSourceImpl; it is set once here.
        /// </summary>
        static NorvatecStandardReportHeader()
        {
            // The null check keeps an implementation that was already installed elsewhere; the
            // static constructor runs before the first instance exists, so the logo can be loaded
            // later in CreateReportHeader.
            if (ImageSource.ImageSourceImpl == null) {
                ImageSource.ImageSourceImpl = new PdfSharpCore.Utils.ImageSharpImageSource<SixLabors.ImageSharp.PixelFormats.Rgba32>();
            }
        }

        /// <summary>
        /// Initializes a new instance of the NorvatecStandardReportHeader class.
        /// </summary>
        public NorvatecStandardReportHeader()
        {
            // AdjustCRC, Device, FirmwareCRC, FirmwareVersion, MetrologyCRC and
            // ReportSubheaderText stay null; the header methods test values with IsNullOrEmpty, so
            // null and empty both leave a blank cell. ReportCreateDateTime is local time at
            // construction, not at rendering.
            ReportType = ReportTypes.Standard;
            ReportHeadText = "FLOWSIC500 Report";
            ReportCreateDateTime = DateTime.Now;
            NominalDiameter = "";
            DeviceTypeKey = "";
            DeviceType = "";
            Customer = "";
            CalibrationRange = "";
            CalibrationInstitute = "";
            CalibrationDateAndTime = "";
        }

        public string AdjustCRC { get; set; }

        public string CalibrationDateAndTime { get; set; }

        public string CalibrationInstitute { get; set; }

        public string CalibrationRange { get; set; }

        public string Customer { get; set; }

        public string Device { get; set; }

        public string DeviceType { get; set; }

        public string DeviceTypeKey { get; set; }

        public string FirmwareCRC { get; set; }

        public string FirmwareVersion { get; set; }

        public string HmiSoftwareVersion {
            // Built on each read from HmiProductVersion; because of the separating space the
            // result is never null or empty.
            get { return (HmiProductVersion.HmiName + " " + HmiProductVersion.HmiVersionNumber); }
        }

        public string Manufacturer {
            // Read-only text from the DocumentPreViewerText resources; it cannot be set per
            // report.
            get { return DocumentPreViewerText.RepHeaderNORVATECEngeineeringGmbH; }
        }

        public string MetrologyCRC { get; set; }

        public string NominalDiameter { get; set; }

        public int PageWidthInMillimeters {
            get { return pageWidthInMillimeters; }
        }

        public DateTime ReportCreateDateTime { get; set; }

        public string ReportHeadText { get; set; }

        public string ReportSubheaderText { get; set; }

        /// <summary>
        /// Type of the report.
        /// </summary>
        public ReportTypes ReportType {
            get {
                return reportType;
            }
            set {
                reportType = value;
            }
        }

        /// <summary>
        /// Printed zero-padded to eight digits, so 1234 appears as 00001234 and an unset value as
        /// 00000000.
        /// </summary>
        public int SerialNumber { get; set; }

        #region Methods

        /// <summary>
        /// Adds a table whose borders have width but no visible colour, with one column per entry.
        /// The entries are fractions of PageWidthInMillimeters, not percentages: 0.25 gives 170 ×
        /// 0.25 = 42.5 mm. Each column gets the given alignment, font size in points and font name;
        /// the caller adds the rows.
        /// </summary>
        public Table AddSimpleTable(Section section, double[] columnsWidthInPercent, ParagraphAlignment alignment, double fontSize, string fontName)
        {
            Table table = section.AddTable();
            table.Borders.Width = Unit.FromPoint(0.2);
            table.Borders.Color = Colors.Transparent;
            // Every row is exactly 5 mm high and does not grow for longer content.
            table.Rows.HeightRule = RowHeightRule.Exactly;
            table.Rows.Height = Unit.FromMillimeter(5);
            table.Rows.VerticalAlignment = VerticalAlignment.Center;
            table.Shading.Color = Colors.Transparent;
            foreach (double percent in columnsWidthInPercent) {
                double workPercent = percent;
                Column column = table.AddColumn(Unit.FromMillimeter(PageWidthInMillimeters * workPercent));
                column.Format.Alignment = alignment;
                // A double converted to Unit is taken as points, so 9.0 means 9 pt.
                column.Format.Font.Size = (Unit)fontSize;
                column.Format.Font.Name = fontName;
                // Body-text outline level keeps these paragraphs from counting as headings in the
                // document outline.
                column.Format.OutlineLevel = MigraDocCore.DocumentObjectModel.OutlineLevel.BodyText;
            }
            return table;
        }

        /// <summary>
        /// Generates head of printing document with given data.
        /// </summary>
        /// <param name="document"> MigraDoc document by default xps-document. (if using on WPF) </param>
        /// <returns> Printing header section. </returns>
        public Section CreateReportHeader(Document document)
        {
            // The section is added before the try block, so it stays in the document and is
            // returned even when a later step throws; it then holds whatever had been added up to
            // that point.
            Section section = document.AddSection();
            try {
                // Font size in points and font name for the data table built by AddSimpleTable
                // below.
                double fontSizeText = 9.0;
                string fontNameText = "Arial";

				// The logo lies in Images\ReportLogo.png beside the program.
				String rootPath = Path.Combine(AppContext.BaseDirectory, "Images", "ReportLogo.png");

                //logo, heading, date  with logo --------------------------------------------------------------------
                Table tableTitle = section.AddTable();
                {
                    // Title table: one full-width column with invisible borders, holding a row for
                    // the logo, one for the head text and an optional one for the subheader.
                    tableTitle.Borders.Width = Unit.FromPoint(0.01);
                    tableTitle.Borders.Color = Colors.Transparent;
                    Column colTitle = tableTitle.AddColumn(Unit.FromMillimeter(PageWidthInMillimeters));
                    colTitle.Format.Alignment = ParagraphAlignment.Center;
                    // This first row is always added; when the logo file is missing it stays empty
                    // apart from its white shading.
                    Row rowTitle = tableTitle.AddRow();
                    rowTitle.Shading.Color = Colors.White;
                    MigraDocCore.DocumentObjectModel.Tables.Cell cellTitle = rowTitle.Cells[0];
                    cellTitle.Format.Alignment = ParagraphAlignment.Center;
                    if (new FileInfo(rootPath).Exists) {
                        Paragraph imageParagraph = cellTitle.AddParagraph();
                        imageParagraph.Format.Alignment = ParagraphAlignment.Center;
                        // ImageSource.FromFile depends on the ImageSourceImpl installed by the
                        // static constructor; the existence check above means a missing logo is
                        // skipped instead of reaching FromFile.
                        Image img = imageParagraph.AddImage(ImageSource.FromFile(rootPath));
                        img.Width = "3.8cm";
                        imageParagraph.Format.SpaceAfter = Unit.FromCentimeter(.20);
                    }

                    // Second row: the head text. The font is set on the cell format after the
                    // paragraph is added; the paragraph takes it from the cell because it has no
                    // font of its own.
                    cellTitle = tableTitle.AddRow().Cells[0];
                    cellTitle.AddParagraph(this.ReportHeadText);
                    cellTitle.Format.Font.Size = 14;
                    cellTitle.Format.Font.Bold = true;
                    cellTitle.Format.Font.Name = "Arial";
                    cellTitle.VerticalAlignment = VerticalAlignment.Bottom;
                    // The subheader row exists only for non-empty text, so the title table has two
                    // or three rows.
                    if (!string.IsNullOrEmpty(this.ReportSubheaderText)) {
                        cellTitle = tableTitle.AddRow().Cells[0];
                        cellTitle.Format.Font.Size = 10;
                        cellTitle.AddParagraph(this.ReportSubheaderText);
                    }
                }

                //identifaction -------------------------------------------------------------------------------------
                Paragraph paragraphDeviceName = new Paragraph();
                // The identification paragraph is built outside the document and copied into the
                // divider table below.
                paragraphDeviceName.Format.Font.Size = 13;
                paragraphDeviceName.Format.Font.Bold = false;
                paragraphDeviceName.Format.Font.Name = "Arial";
                paragraphDeviceName.Format.Alignment = ParagraphAlignment.Left;
                paragraphDeviceName.Format.OutlineLevel = MigraDocCore.DocumentObjectModel.OutlineLevel.BodyText;

                paragraphDeviceName.AddText(DocumentPreViewerText.repHeadIdentification);

                //line divider --------------------------------------------------------------------------------------
                tableTitle = section.AddTable();
                // tableTitle is reused for a second table; the title table is already part of the
                // section, so reassigning the variable does not remove it.
                tableTitle.AddColumn(Unit.FromMillimeter(pageWidthInMillimeters));
                {
                    Row row = tableTitle.AddRow();
                    // The bottom border of this single row draws the line under the identification
                    // text across the full 170 mm.
                    row.Borders.Bottom.Width = Unit.FromMillimeter(0.2);
                    row.Borders.Bottom.Color = Colors.Black;
                    // Clone adds an independent copy; the paragraph built above never becomes part
                    // of the document itself.
                    row.Cells[0].Add(paragraphDeviceName.Clone());
                }

                // This is the table-level default paragraph format, applied to the cell's
                // paragraph when the document is rendered, so setting it after the row was added
                // still takes effect.
                tableTitle.Format.SpaceBefore = Unit.FromMillimeter(5);

                // Table ------------------------------------------------------------------------------------------
                Table table = AddSimpleTable(section, new double[] { 0.2, 0.4, 0.25, 0.2 }, ParagraphAlignment.Left,
                                             fontSizeText, fontNameText);

                // The data table has columns of 34, 68, 42.5 and 34 mm (fractions 0.2, 0.4, 0.25
                // and 0.2 of 170 mm); only the cartridge layout fills it differently.
                switch (ReportType) {
                    case ReportTypes.CartridgeReport:
                        GenerateCartridgeReportHeader(table);
                        break;
                    default:
                        GenerateDefaultHeader(table);
                        break;
                }
            }
            catch (Exception ex) {

                // Any failure is only logged as a warning with the exception message; the caller
                // still receives the section and cannot tell from the return value that the header
                // is incomplete.
                Tracer.Trace(TraceFilterLevel.Warn, "NorvatecStandardReportHeader", "CreateReportHeader", "Reportkopf konnte nicht erzeugt werden:" + ex.Message);

            }

            return section;
        }

        /// <summary>
        /// Fills four rows of label and value pairs: bold labels in columns 0 and 2, values in
        /// columns 1 and 3. A null or empty value leaves its cell without a paragraph. Unlike the
        /// default layout it shows no firmware or CRC fields and puts the serial number in column
        /// 3.
        /// </summary>
        private void GenerateCartridgeReportHeader(Table table)
        {
            Row row;
            row = table.AddRow();
            var cell = row.Cells[0];
            cell.AddParagraph(DocumentPreViewerText.RepHeadDevice).Format.Font.Bold = true;
            cell = row.Cells[1];
            if (!string.IsNullOrEmpty(this.Device)) {
                cell.AddParagraph(this.Device);
            }
            cell = row.Cells[2];
            cell.AddParagraph(DocumentPreViewerText.RepHeadDeviceTyp).Format.Font.Bold = true;
            cell = row.Cells[3];
            if (!string.IsNullOrEmpty(this.DeviceType)) {
                cell.AddParagraph(this.DeviceType);
            }

            row = table.AddRow();
            cell = row.Cells[0];
            cell.AddParagraph(DocumentPreViewerText.RepHeadDeviceTypeKey).Format.Font.Bold = true;
            cell = row.Cells[1];
            if (!string.IsNullOrEmpty(this.DeviceTypeKey)) {
                cell.AddParagraph(this.DeviceTypeKey);
            }
            cell = row.Cells[2];
            cell.AddParagraph(DocumentPreViewerText.RepHeadSerialNumber).Format.Font.Bold = true;
            cell = row.Cells[3];
            // D08 pads to at least eight digits: 1234 becomes 00001234, a nine-digit number is
            // printed in full, and -5 becomes -00000005.
            cell.AddParagraph("" + string.Format("{0:D08}", this.SerialNumber) + "");


            row = table.AddRow();
            cell = row.Cells[0];
            cell.AddParagraph(DocumentPreViewerText.RepHeadManufactor).Format.Font.Bold = true;
            cell = row.Cells[1];
            if (!string.IsNullOrEmpty(this.Manufacturer)) {
                cell.AddParagraph(this.Manufacturer);
            }
            cell = row.Cells[2];
            cell.AddParagraph(DocumentPreViewerText.RepHeadDocDate).Format.Font.Bold = true;
            cell = row.Cells[3];
            // Short date and short time use the current culture, so the printed format depends on
            // the machine's regional settings.
            cell.AddParagraph(this.ReportCreateDateTime.ToShortDateString() + " " + this.ReportCreateDateTime.ToShortTimeString());

            row = table.AddRow();
            cell = row.Cells[0];
            cell.AddParagraph(DocumentPreViewerText.RepHeadNominalDiameter).Format.Font.Bold = true;
            cell = row.Cells[1];
            if (!string.IsNullOrEmpty(this.NominalDiameter)) {
                cell.AddParagraph(this.NominalDiameter);
            }
            cell = row.Cells[2];
            cell.AddParagraph(DocumentPreViewerText.RepHeadDocApplicationVersion).Format.Font.Bold = true;
            cell = row.Cells[3];
            // Set on the cell, so the version paragraph added next uses 7 pt instead of the
            // column's 9 pt.
            cell.Format.Font.Size = 7;
            if (!string.IsNullOrEmpty(this.HmiSoftwareVersion)) {
                cell.AddParagraph(this.HmiSoftwareVersion);
            }
        }

        /// <summary>
        /// Fills six rows, pairing Device with firmware version, device type with firmware CRC,
        /// type key with metrology CRC, serial number with adjust CRC, manufacturer with document
        /// date, and nominal diameter with application version. Labels are bold in columns 0 and 2;
        /// a null or empty value leaves its cell without a paragraph.
        /// </summary>
        private void GenerateDefaultHeader(Table table)
        {
            Row row;
            row = table.AddRow();
            var cell = row.Cells[0];
            cell.AddParagraph(DocumentPreViewerText.RepHeadDevice).Format.Font.Bold = true;
            cell = row.Cells[1];
            if (!string.IsNullOrEmpty(this.Device)) {
                cell.AddParagraph(this.Device);
            }
            cell = row.Cells[2];
            cell.AddParagraph(DocumentPreViewerText.RepHeadFirmwareVersion).Format.Font.Bold = true;
            cell = row.Cells[3];

            if (!string.IsNullOrEmpty(this.FirmwareVersion)) {
                cell.AddParagraph(this.FirmwareVersion);
            }

            row = table.AddRow();
            cell = row.Cells[0];
            cell.AddParagraph(DocumentPreViewerText.RepHeadDeviceTyp).Format.Font.Bold = true;
            cell = row.Cells[1];
            if (!string.IsNullOrEmpty(this.DeviceType)) {
                cell.AddParagraph(this.DeviceType);
            }
            cell = row.Cells[2];
            cell.AddParagraph(DocumentPreViewerText.RepHeadFirmwareCRC).Format.Font.Bold = true;
            cell = row.Cells[3];
            if (!string.IsNullOrEmpty(this.FirmwareCRC)) {
                cell.AddParagraph(this.FirmwareCRC);
            }

            row = table.AddRow();
            cell = row.Cells[0];
            cell.AddParagraph(DocumentPreViewerText.RepHeadDeviceTypeKey).Format.Font.Bold = true;
            cell = row.Cells[1];
            if (!string.IsNullOrEmpty(this.DeviceTypeKey)) {
                cell.AddParagraph(this.DeviceTypeKey);
            }
            cell = row.Cells[2];
            cell.AddParagraph(DocumentPreViewerText.RepHeadMetrologyCRC).Format.Font.Bold = true;
            cell = row.Cells[3];
            if (!string.IsNullOrEmpty(this.MetrologyCRC)) {
                cell.AddParagraph(this.MetrologyCRC);
            }

            row = table.AddRow();
            cell = row.Cells[0];
            cell.AddParagraph(DocumentPreViewerText.RepHeadSerialNumber).Format.Font.Bold = true;
            cell = row.Cells[1];
            // Here the serial number is a value in column 1, whereas the cartridge layout prints
            // it in column 3.
            cell.AddParagraph("" + string.Format("{0:D08}", this.SerialNumber) + "");
            cell = row.Cells[2];
            cell.AddParagraph(DocumentPreViewerText.RepHeadAdjustCRC).Format.Font.Bold = true;
            cell = row.Cells[3];
            if (!string.IsNullOrEmpty(this.AdjustCRC)) {
                cell.AddParagraph(this.AdjustCRC);
            }

            row = table.AddRow();
            cell = row.Cells[0];
            cell.AddParagraph(DocumentPreViewerText.RepHeadManufactor).Format.Font.Bold = true;
            cell = row.Cells[1];
            if (!string.IsNullOrEmpty(this.Manufacturer)) {
                cell.AddParagraph(this.Manufacturer);
            }

            cell = row.Cells[2];
            cell.AddParagraph(DocumentPreViewerText.RepHeadDocDate).Format.Font.Bold = true;
            cell = row.Cells[3];
            // Same culture-dependent date and time text as in the cartridge layout.
            cell.AddParagraph(this.ReportCreateDateTime.ToShortDateString() + " " + this.ReportCreateDateTime.ToShortTimeString());

            row = table.AddRow();
            cell = row.Cells[0];
            cell.AddParagraph(DocumentPreViewerText.RepHeadNominalDiameter).Format.Font.Bold = true;
            cell = row.Cells[1];
            if (!string.IsNullOrEmpty(this.NominalDiameter)) {
                cell.AddParagraph(this.NominalDiameter);
            }
            cell = row.Cells[2];
            cell.AddParagraph(DocumentPreViewerText.RepHeadDocApplicationVersion).Format.Font.Bold = true;

            cell = row.Cells[3];
            // As in the cartridge layout, the version text is printed at 7 pt; since
            // HmiSoftwareVersion is never empty, the paragraph is always added.
            cell.Format.Font.Size = 7;
            if (!string.IsNullOrEmpty(this.HmiSoftwareVersion)) {
                cell.AddParagraph(this.HmiSoftwareVersion);
            }
        }

        /// <summary>
        /// Adds a full-width table of three rows (4 mm transparent, 0.5 mm light gray, 4 mm
        /// transparent), which prints as a thin gray rule with space above and below.
        /// </summary>
        public void GrayLine(Section section)
        {
            Table table = section.AddTable();
            table.Borders.Width = Unit.FromPoint(0.01);
            table.Borders.Color = Colors.Transparent;
            table.AddColumn(Unit.FromMillimeter(PageWidthInMillimeters));
            Row row = table.AddRow();
            row.Height = Unit.FromMillimeter(4);
            // The near-zero font size keeps the empty row's line height from pushing the row above
            // its set height, which matters most for the 0.5 mm gray band.
            row.Format.Font.Size = Unit.FromPoint(0.01);
            row.Shading.Color = Colors.Transparent;

            row = table.AddRow();
            row.Height = Unit.FromMillimeter(.5);
            row.Format.Font.Size = Unit.FromPoint(0.01);
            row.Shading.Color = Colors.LightGray;

            row = table.AddRow();
            row.Height = Unit.FromMillimeter(4);
            row.Format.Font.Size = Unit.FromPoint(0.01);
            row.Shading.Color = Colors.Transparent;
        }

        /// <summary>
        /// Sets basic style for whole document.
        /// </summary>
        /// <param name="document"> MigraDoc document tree this style will be set on. </param>
        static void SetupDocumentStyle(Document document)
        {
            // Changes the built-in styles looked up by name; paragraphs that use these styles, or
            // inherit from Normal, pick up the changes at rendering.
            MigraDocCore.DocumentObjectModel.Style style;

            //Default style--------------------------------------------------------------------------------------
            style = document.Styles["Normal"];
            // Normal is the base of the other built-in styles, so its 8 pt Arial applies wherever
            // a style or paragraph sets nothing of its own.
            style.Font.Name = "Arial";
            style.Font.Size = (Unit)8;
            style.Font.Bold = false;
            style.Font.Color = Colors.Black;
            style.ParagraphFormat.OutlineLevel = MigraDocCore.DocumentObjectModel.OutlineLevel.BodyText;

            //Heading1 ------------------------------------------------------------------------------------------
            style = document.Styles["Heading1"];
            // Every heading level keeps the body-text outline level, so paragraphs in these styles
            // are not counted as outline entries.
            style.Font.Name = "Arial";
            style.Font.Size = 12;
            style.Font.Bold = true;
            style.Font.Color = Colors.Black;
            style.ParagraphFormat.SpaceBefore = Unit.FromMillimeter(3);
            style.ParagraphFormat.SpaceAfter = Unit.FromMillimeter(3);
            style.ParagraphFormat.OutlineLevel = MigraDocCore.DocumentObjectModel.OutlineLevel.BodyText;

            //Heading2 ------------------------------------------------------------------------------------------
            style = document.Styles["Heading2"];
            // Heading2 and Heading3 get identical settings, 10 pt bold with 3 mm before and after,
            // so they print alike.
            style.Font.Name = "Arial";
            style.Font.Size = 10;
            style.Font.Bold = true;
            style.Font.Color = Colors.Black;
            style.ParagraphFormat.SpaceBefore = Unit.FromMillimeter(3);
            style.ParagraphFormat.SpaceAfter = Unit.FromMillimeter(3);
            style.ParagraphFormat.OutlineLevel = MigraDocCore.DocumentObjectModel.OutlineLevel.BodyText;

            //Heading3 ------------------------------------------------------------------------------------------
            style = document.Styles["Heading3"];
            style.Font.Name = "Arial";
            style.Font.Size = 10;
            style.Font.Bold = true;
            style.Font.Color = Colors.Black;
            style.ParagraphFormat.SpaceBefore = Unit.FromMillimeter(3);
            style.ParagraphFormat.SpaceAfter = Unit.FromMillimeter(3);
            style.ParagraphFormat.OutlineLevel = MigraDocCore.DocumentObjectModel.OutlineLevel.BodyText;

            //Header-Footer--------------------------------------------------------------------------------------
            style = document.Styles["Heading9"];
            // Heading9 is the smallest style here, 6 pt gray, two points below the 8 pt Normal
            // text.
            style.Font.Name = "Arial";
            style.Font.Size = 6;
            style.Font.Bold = false;
            style.Font.Color = Colors.Gray;
            style.ParagraphFormat.SpaceBefore = Unit.FromMillimeter(1);
            style.ParagraphFormat.SpaceAfter = Unit.FromMillimeter(1);
            style.ParagraphFormat.OutlineLevel = MigraDocCore.DocumentObjectModel.OutlineLevel.BodyText;
        }
        #endregion
    }
}
