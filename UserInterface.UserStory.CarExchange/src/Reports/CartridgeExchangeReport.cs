/*
 * Builds a MigraDoc report of a cartridge exchange that compares the old and new cartridge and
 * lists each transferred register. The constructor stores both cartridge data sets and the
 * transfer list. CreateDocument then sets the document styles, adds the standard header section
 * and appends the identification and transfer tables through the private helpers. Those helpers
 * size every column from the pageWidth field, which CreateDocument copies from the report header
 * before building any table, so they only work correctly after that step. Section headers, spacing
 * paragraphs and tables are appended to one section in the order they are called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Tables;
using Norvatec.FlowGate500.Domain.Frontend.DocumentPreViewer;
using Norvatec.FlowGate500.Domain.Frontend.DocumentPreViewer.DocumentUtilities;
using Norvatec.FlowGate500.Infrastructure.GlobalTypes;
using Norvatec.FlowGate500.UserInterface.UserStory.CarExchange.Resources;
using Document = MigraDocCore.DocumentObjectModel.Document;
using Style = MigraDocCore.DocumentObjectModel.Style;
using Norvatec.FlowGate500.UserInterface.UserStory.ViewModel;

namespace Norvatec.FlowGate500.UserInterface.UserStory.CarExchange.Reports
{
    internal class CartridgeExchangeReport
    {
        private readonly CartridgeData cartridgeDataNew;
        private readonly CartridgeData cartridgeDataOld;
        /// <summary>
        /// Usable page width in millimetres. It stays zero until CreateDocument copies it from the
        /// report header, and every column width is a fraction of it.
        /// </summary>
        private int pageWidth;

        /// <summary>
        /// Registers printed in the transfer table, one row each, in list order.
        /// </summary>
        private List<RegisterTransferInfo> registerTransferInfos;

        public CartridgeExchangeReport(CartridgeData cartridgeDataOld, CartridgeData cartridgeDataNew, List<RegisterTransferInfo> registerTransferInfos)
        {
            this.cartridgeDataOld = cartridgeDataOld;
            this.cartridgeDataNew = cartridgeDataNew;
            this.registerTransferInfos = registerTransferInfos;
        }

        /// <summary>
        ///     Gets or sets the serial number.
        /// </summary>
        /// <value>The serial number.</value>
        public int SerialNumber { get; set; }

        /// <summary>
        ///     Creates the document.
        /// </summary>
        public Document CreateDocument(MeterViewModel meterViewModel)
        {
            // Create a new MigraDoc document
            Document document = new Document();
            document.Info.Title = CartridgeExchangeText.ReportDescriptionTitle;
            document.Info.Subject = CartridgeExchangeText.ReportDescriptionSubject;
            document.Info.Author = CartridgeExchangeText.ReportDescriptionAuthor;
            // int.Parse throws a FormatException when the new cartridge's serial number is not a
            // plain integer string, so the report cannot be built for such serials.
            NorvatecStandardReportHeader reportHeader =
                new NorvatecStandardReportHeader
                {
                    ReportHeadText = CartridgeExchangeText.ReportHeader,
                    NominalDiameter = meterViewModel.GetCacheDeviceTypeKey().NominalDiameterCartridge,
                    ReportType = NorvatecStandardReportHeader.ReportTypes.CartridgeReport,
                    ReportSubheaderText = CartridgeExchangeText.ReportSubHeader,
                    SerialNumber = int.Parse(cartridgeDataNew.SerialNumber)
                }; 

            reportHeader.Device = meterViewModel.GetCacheDeviceTypeKey().DeviceType;
            reportHeader.DeviceType = CartridgeExchangeText.ReportUltrasonicMeter;
            reportHeader.DeviceTypeKey = meterViewModel.MeterValues[Norvatec.FlowGate500.Infrastructure.GlobalNames.RegKey.REG_DEVICE_TYPEKEY].Value.ToString();
            // This must run before any table is added, because AddTable, AddHeaderLine and
            // AddSectionHeader read pageWidth to set column widths.
            pageWidth = reportHeader.PageWidthInMillimeters;
            // Get the predefined style Normal.
            Style style = document.Styles["Normal"];
            // Because all styles are derived from Normal, the next line changes the 
            // font of the whole document. Or, more exactly, it changes the font of
            // all styles and paragraphs that do not redefine the font.
            style.Font.Name = "Arial";
            style.Font.Size = 8;
            style.Font.Bold = false;
            style.Font.Color = Colors.Black;


            // Heading1 is used for table header cells, and the BodyText outline level keeps these
            // paragraphs from acting as outline headings.
            style = document.Styles["Heading1"];
            style.Font.Name = "Arial";
            style.Font.Size = 10;
            style.Font.Bold = true;
            style.Font.Color = Colors.Black;
            style.ParagraphFormat.OutlineLevel = OutlineLevel.BodyText;
            


            // The section returned here receives all following content, so everything below
            // follows the header in the same section.
            Section section = reportHeader.CreateReportHeader(document);
            AddSpacing(section);
            AddSectionHeader(section, CartridgeExchangeText.ReportHeaderIdentification);
            AddSpacing(section);


            // The first column of this caption table is left blank so the old and new cartridge
            // titles sit above the value columns of the identification table below. Each column
            // takes one third of pageWidth, e.g. 60 mm for a 180 mm page.
            Table table = section.AddTable();
            table.Borders.Width = Unit.FromPoint(0.2);
            table.Borders.Color = Colors.DarkGray;
            // Exactly fixes each row at 8 mm whatever its content, so long text does not make a
            // row taller.
            table.Rows.HeightRule = RowHeightRule.Exactly;
            table.Rows.Height = Unit.FromMillimeter(8);
            table.Rows.Alignment = RowAlignment.Left;
            table.Rows.VerticalAlignment = VerticalAlignment.Center;
            table.Shading.Color = Colors.White;
            table.AddColumn(Unit.FromMillimeter(pageWidth) * 1.0f/3.0f);
            table.AddColumn(Unit.FromMillimeter(pageWidth) * 1.0f / 3.0f);
            table.AddColumn(Unit.FromMillimeter(pageWidth) * 1.0f / 3.0f);
            // This later assignment replaces the white shading, so the caption row is light gray.
            table.Shading.Color = Colors.LightGray;
            Row row = table.AddRow();
            row[1].AddParagraph(CartridgeExchangeText.ReportHeaderOldCartridge).Style = "Heading1";
            row[2].AddParagraph(CartridgeExchangeText.ReportHeaderNewCartridge).Style = "Heading1";

            
            // A separate white three-column table with the same widths, so its columns line up
            // under the caption table.
            table = section.AddTable();
            table.Borders.Width = Unit.FromPoint(0.2);
            table.Borders.Color = Colors.DarkGray;
            table.Rows.HeightRule = RowHeightRule.Exactly;
            table.Rows.Height = Unit.FromMillimeter(8);
            table.Rows.Alignment = RowAlignment.Left;
            table.Rows.VerticalAlignment = VerticalAlignment.Center;
            table.Shading.Color = Colors.White;
            table.AddColumn(Unit.FromMillimeter(pageWidth) * 1.0f / 3.0f);
            table.AddColumn(Unit.FromMillimeter(pageWidth) * 1.0f / 3.0f);
            table.AddColumn(Unit.FromMillimeter(pageWidth) * 1.0f / 3.0f);
            
            // AddRow is called here without value3, so only the three existing cells are filled.
            AddRow(table, CartridgeExchangeText.ReportHeaderSerialNumber, cartridgeDataOld.SerialNumber, cartridgeDataNew.SerialNumber);
            AddRow(table, CartridgeExchangeText.ReportHeaderTypeKey, cartridgeDataOld.TypeKey, cartridgeDataNew.TypeKey);
            // X04 prints uppercase hex padded to at least four digits, e.g. 4660 becomes 0x1234
            // and 171 becomes 0x00AB. Values above 0xFFFF print more digits.
            AddRow(table, CartridgeExchangeText.ReportHeaderUserParameterCRC, string.Format("0x{0:X04}", cartridgeDataOld.UserParameterCRC), string.Format("0x{0:X04}", cartridgeDataNew.UserParameterCRC));
            AddRow(table, CartridgeExchangeText.ReportHeaderMetrologyCRC, string.Format("0x{0:X04}", cartridgeDataOld.MetrologyCRC), string.Format("0x{0:X04}", cartridgeDataNew.MetrologyCRC));
            AddRow(table, CartridgeExchangeText.ReportHeaderFirmwareCRC, string.Format("0x{0:X04}", cartridgeDataOld.FirmwareCRC), string.Format("0x{0:X04}", cartridgeDataNew.FirmwareCRC));


            AddSpacing(section);
            AddSectionHeader(section, CartridgeExchangeText.ReportHeaderCartridgeReplacementData);
            AddSpacing(section);
            // The empty first header leaves the description column unlabeled. This header table
            // and the body table from AddTable share the same 40/10/25/25 column split, so they
            // align.
            AddHeaderLine(section, "", CartridgeExchangeText.Unit, CartridgeExchangeText.Value, CartridgeExchangeText.TransferStatus);
            string value;
            table = AddTable(section);

            // An empty list leaves only the header line under this section.
            foreach (var item in registerTransferInfos)
            {
                // Convert.ToString gives an empty string for a null Value and formats numbers with
                // the current culture.
                value = Convert.ToString(item.Value);
                
                // The match is case-sensitive, and any key containing PASSWORD has its value
                // replaced by the placeholder text so the stored value is not printed. A null Key
                // would throw here.
                if (item.Key.Contains("PASSWORD"))
                {
                    value = CartridgeExchangeText.PlaceholderPassword; ;
                }

                // Unit goes before value, matching the Unit/Value order of the header line.
                AddRow(table, item.Description, item.Unit, value, item.TransferSuccessful ? CartridgeExchangeText.TransferSuccessful : CartridgeExchangeText.TransferFailed);    
            }

            return document;
        }


        /// <summary>
        ///     Sections the header.
        /// </summary>
        /// <param name="section">The section.</param>
        /// <param name="headerText">The header text.</param>
        private void AddHeader(Section section, string headerText)
        {
            // Builds a single full-width, light-gray row, 7 mm high, holding the header text in
            // Heading1 style.
            Table table = section.AddTable();
            table.Rows.HeightRule = RowHeightRule.Exactly;
            table.Rows.Height = Unit.FromMillimeter(7);
            table.Rows.Alignment = RowAlignment.Left;
            table.Rows.VerticalAlignment = VerticalAlignment.Center;
            table.Shading.Color = Colors.LightGray;
            table.AddColumn(Unit.FromMillimeter(pageWidth));
            Row headerRow = table.AddRow();
            var headerParagraph = headerRow[0].AddParagraph(headerText);
            headerParagraph.Style = "Heading1";
            headerParagraph.Format.Alignment = ParagraphAlignment.Left;
            headerParagraph.Format.OutlineLevel = OutlineLevel.BodyText;
        }

        private void AddHeaderLine(Section section, string header1, string header2, string header3 = "", string header4 = "")
        {
            // Setting the shading after AddTable replaces its white default, so the header row is
            // light gray.
            Table table = AddTable(section);
            table.Shading.Color = Colors.LightGray;

            Row headerRow = table.AddRow();
            headerRow[0].AddParagraph(header1).Style = "Heading1";
            headerRow[1].AddParagraph(header2).Style = "Heading1";

            // An empty header3 or header4 leaves that cell blank instead of adding an empty
            // paragraph.
            if (header3 != "")
            {
                headerRow[2].AddParagraph(header3).Style = "Heading1";
            }

            if (header4 != "")
            {
                headerRow[3].AddParagraph(header4).Style = "Heading1";
            }
        }
         
        private void AddRow(Table table, string caption, string value1, string value2,string value3 = "")
        {
            Row regRow = table.AddRow();
            // Only the caption paragraph is explicitly left-aligned with the body-text outline
            // level; the value cells rely on the Normal style alone.
            var regRowParagraph = regRow[0].AddParagraph(caption);
            regRowParagraph.Style = "Normal";
            regRowParagraph.Format.Alignment = ParagraphAlignment.Left;
            regRowParagraph.Format.OutlineLevel = OutlineLevel.BodyText;
            regRow[1].AddParagraph(value1).Style = "Normal";
            regRow[2].AddParagraph(value2).Style = "Normal";
            // value3 defaults to empty, which skips the fourth cell. This lets three-column tables
            // use this helper, while four-column tables from AddTable get all their cells filled.
            if (value3 != string.Empty)
            {
                regRow[3].AddParagraph(value3).Style = "Normal";
            }
        }


        /// <summary>
        ///     Sections the header.
        /// </summary>
        /// <param name="section">The section.</param>
        /// <param name="headerText">The header text.</param>
        private void AddSectionHeader(Section section, string headerText)
        {
            // first a paragraph containing only the section caption.
            Paragraph paragraph = new Paragraph();
            // Formatting is set directly on the paragraph at 13 pt, larger than the Normal and
            // Heading1 styles set in CreateDocument.
            paragraph.Format.Font.Size = 13;
            paragraph.Format.Font.Bold = false;
            paragraph.Format.Font.Name = "Arial";
            paragraph.Format.Alignment = ParagraphAlignment.Left;
            paragraph.Format.OutlineLevel = OutlineLevel.BodyText;
            // add the caption to the paragraph
            paragraph.AddText(headerText);

            // now add to the document a table containing the above paragraph
            // and underline this paragraph with a line.
            Table table = section.AddTable();
            // One full-width column whose row has a 0.2 mm black bottom border, which draws a rule
            // under the caption.
            table.AddColumn(Unit.FromMillimeter(pageWidth));
            Row row = table.AddRow();
            row.Borders.Bottom.Width = Unit.FromMillimeter(0.2);
            row.Borders.Bottom.Color = Colors.Black;

            // A clone of the built paragraph goes into the cell; the local paragraph itself is
            // never added to the document.
            row.Cells[0].Add(paragraph.Clone());

            // finally define the space above the table
            table.Format.SpaceBefore = Unit.FromMillimeter(5);
        }

        private void AddSpacing(Section section)
        {
            // An empty paragraph with 0.2 cm of space before it serves as a vertical gap between
            // blocks.
            section.AddParagraph().Format.SpaceBefore = "0.2cm";
        }

        /// <summary>
        /// Returns an empty four-column table with fixed 8 mm rows. Column widths are 40, 10, 25
        /// and 25 percent of pageWidth, e.g. 72, 18, 45 and 45 mm for a 180 mm page. Callers fill
        /// it through AddRow or AddHeaderLine.
        /// </summary>
        private Table AddTable(Section section)
        {
            Table table = section.AddTable();
            table.Borders.Width = Unit.FromPoint(0.2);
            table.Borders.Color = Colors.DarkGray;
            table.Rows.HeightRule = RowHeightRule.Exactly;
            table.Rows.Height = Unit.FromMillimeter(8);
            table.Rows.Alignment = RowAlignment.Left;
            table.Rows.VerticalAlignment = VerticalAlignment.Center;
            table.Shading.Color = Colors.White;
            table.AddColumn(Unit.FromMillimeter(pageWidth) * 0.4);
            table.AddColumn(Unit.FromMillimeter(pageWidth) * 0.1);
            table.AddColumn(Unit.FromMillimeter(pageWidth) * 0.25);
            table.AddColumn(Unit.FromMillimeter(pageWidth) * 0.25);

            return table;
        }
    }
}
