/*
 * A WPF user control that previews a MigraDoc report. SetDocument keeps the document, name and
 * serial number, converts the sections into a FlowDocument, writes that to a temporary XPS file
 * and hands the file to ShowXps, which opens it into the Viewer. The shown XpsDocument stays open
 * in shownXps until ShowXps replaces it. Saving as XPS writes whatever the viewer shows. Saving as
 * PDF renders a clone of the stored MigraDoc document; loading an XPS file clears that document
 * and disables the PDF button. Only paragraph text, a paragraph's bold flag and tables are carried
 * into the preview.
 */
using System;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Xps.Packaging;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.Rendering;
using Norvatec.FlowGate500.Infrastructure.StorageService;
using Document = MigraDocCore.DocumentObjectModel.Document;
using FormattedText = MigraDocCore.DocumentObjectModel.FormattedText;
using Section = MigraDocCore.DocumentObjectModel.Section;
using MigraParagraph = MigraDocCore.DocumentObjectModel.Paragraph;
using MigraTable = MigraDocCore.DocumentObjectModel.Tables.Table;
using MigraColumn = MigraDocCore.DocumentObjectModel.Tables.Column;
using MigraRow = MigraDocCore.DocumentObjectModel.Tables.Row;
using Paragraph = System.Windows.Documents.Paragraph;
using Table = System.Windows.Documents.Table;

namespace Norvatec.FlowGate500.Domain.Frontend.DocumentPreViewer
{
    /// <summary>
    /// Preview of a report, laid over the view that made it: close, print, save as PDF or XPS,
    /// load an XPS file and zoom. The preview shows the text and tables of the MigraDoc document
    /// as an XPS document; the PDF is rendered by MigraDocCore.
    /// </summary>
    public partial class DocumentPreviewWindow : UserControl
    {
        /// <summary>
        /// Kind of the document; all kinds are shown alike.
        /// </summary>
        public enum Doctype
        {
            Report,
            DataBook,
            FLOW_CALIBRATION_REPORT,
            MigraDoc
        }

        /// <summary>
        /// The MigraDoc document behind the preview, used only for PDF output; null after an XPS
        /// file is loaded.
        /// </summary>
        private Document document;
        private string documentName;
        /// <summary>
        /// Handed to the storage service's file dialogs together with documentName.
        /// </summary>
        private int serialNumber;
        /// <summary>
        /// Open package of the shown file, kept open while the viewer pages through its fixed
        /// document sequence and closed only when ShowXps shows the next file.
        /// </summary>
        private XpsDocument shownXps;

        public DocumentPreviewWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Raised after the close button has hidden the preview.
        /// </summary>
        public event EventHandler OnCloseButton;

        /// <summary>
        /// Shows the document. The name and serial number propose the file name when saving.
        /// </summary>
        public void SetDocument(Document doc, Doctype type, string name, int serial = 0)
        {
            document = doc;
            documentName = name;
            serialNumber = serial;
            // A fresh GUID in each temporary name (format N, 32 hex digits), so a repeated preview
            // of the same report does not target the file that shownXps still holds open.
            string fileName = Path.Combine(Path.GetTempPath(), name + "_" + Guid.NewGuid().ToString("N") + ".xps");
            // The preview comes from the converted flow document, not from MigraDoc's own layout,
            // so page size, font and spacing follow CreateFlowDocument.
            WriteXps(((IDocumentPaginatorSource)CreateFlowDocument(doc)).DocumentPaginator, fileName);
            ShowXps(fileName);
            // Turned back on here because LoadXpsClick turns it off.
            ButtonSavePdf.IsEnabled = true;
        }

        private void CloseClick(object sender, RoutedEventArgs e)
        {
            // The control is only collapsed, and the event is raised after that, so handlers see
            // it already hidden.
            Visibility = Visibility.Collapsed;
            if (OnCloseButton != null) {
                OnCloseButton(this, EventArgs.Empty);
            }
        }

        private void PrintClick(object sender, RoutedEventArgs e)
        {
            Viewer.Print();
        }

        private void SavePdfClick(object sender, RoutedEventArgs e)
        {
            // An empty name means there is no file to write, and nothing is rendered.
            string fileName = FileStorageService.GetStoreFileName(serialNumber, documentName, new[] { "pdf" });
            if (fileName != string.Empty) {
                // A MigraDoc document can be bound to one renderer only, so each save renders a copy.
                PdfDocumentRenderer renderer = new PdfDocumentRenderer(true);
                renderer.Document = document.Clone();
                renderer.RenderDocument();
                // RenderDocument must run first; it lays out the pages that PdfDocument then
                // holds.
                renderer.PdfDocument.Save(fileName);
            }
        }

        private void SaveXpsClick(object sender, RoutedEventArgs e)
        {
            string fileName = FileStorageService.GetStoreFileName(serialNumber, documentName, new[] { "xps" });
            if (fileName != string.Empty) {
                // Writes the viewer's current pages, so after LoadXpsClick this copies the loaded
                // file rather than the MigraDoc document.
                WriteXps(Viewer.Document.DocumentPaginator, fileName);
            }
        }

        private void LoadXpsClick(object sender, RoutedEventArgs e)
        {
            string fileName = FileStorageService.GetLoadFileName(serialNumber, new[] { "xps" });
            if (fileName != string.Empty) {
                // A loaded XPS file has no MigraDoc document to save as PDF.
                document = null;
                ButtonSavePdf.IsEnabled = false;
                ShowXps(fileName);
            }
        }

        private void ZoomPlusClick(object sender, RoutedEventArgs e)
        {
            Viewer.IncreaseZoom();
        }

        private void ZoomMinusClick(object sender, RoutedEventArgs e)
        {
            Viewer.DecreaseZoom();
        }

        private void OrgSizeClick(object sender, RoutedEventArgs e)
        {
            Viewer.Zoom = 100;
        }

        private void ShowXps(string fileName)
        {
            // The previous package is closed first, which releases its file before the viewer gets
            // the new sequence.
            if (shownXps != null) {
                shownXps.Close();
            }
            shownXps = new XpsDocument(fileName, FileAccess.Read);
            Viewer.Document = shownXps.GetFixedDocumentSequence();
        }

        private static void WriteXps(DocumentPaginator paginator, string fileName)
        {
            // An existing package would be opened and added to, so it is replaced.
            File.Delete(fileName);
            // The using block closes the package, so the file is complete before ShowXps opens it
            // for reading.
            using (XpsDocument xps = new XpsDocument(fileName, FileAccess.ReadWrite)) {
                XpsDocument.CreateXpsDocumentWriter(xps).Write(paginator);
            }
        }

        /// <summary>
        /// Converts the paragraphs and tables of the document to an A4 flow document.
        /// </summary>
        private static FlowDocument CreateFlowDocument(Document doc)
        {
            FlowDocument flow = new FlowDocument();
            // Sizes are in device-independent pixels, 96 per inch, so millimetres are multiplied
            // by 96 / 25.4: 210 mm gives about 793.7 wide and 297 mm about 1122.5 high, which is
            // A4.
            flow.PageWidth = 96 * 210 / 25.4;
            flow.PageHeight = 96 * 297 / 25.4;
            // One column as wide as the page, so the flow document does not split the text into
            // several columns.
            flow.ColumnWidth = flow.PageWidth;
            // A 20 mm margin on every side, 96 * 20 / 25.4, which is about 75.6 pixels.
            flow.PagePadding = new Thickness(96 * 20 / 25.4);
            flow.FontFamily = new FontFamily("Arial");
            flow.FontSize = 12;
            // Only each section's body elements are read; headers and footers are not carried
            // over.
            foreach (Section section in doc.Sections) {
                AddElements(flow.Blocks, section.Elements);
            }
            return flow;
        }

        private static void AddElements(BlockCollection blocks, DocumentElements elements)
        {
            foreach (DocumentObject element in elements) {
                // Each element is tried as a paragraph and as a table; any other kind of element
                // is skipped.
                MigraParagraph paragraph = element as MigraParagraph;
                MigraTable table = element as MigraTable;
                if (paragraph != null) {
                    // The whole paragraph becomes a single Run, so character formatting inside it
                    // is lost. Only the paragraph format's bold flag is applied below.
                    Paragraph block = new Paragraph(new Run(GetText(paragraph.Elements)));
                    block.Margin = new Thickness(0, 2, 0, 2);
                    if (paragraph.Format.Font.Bold) {
                        block.FontWeight = FontWeights.Bold;
                    }
                    blocks.Add(block);
                }
                else if (table != null) {
                    Table block = new Table();
                    foreach (MigraColumn column in table.Columns) {
                        // MigraDoc widths are points, 72 per inch, and they become pixels at 96
                        // per inch, so a 72 pt column is 96 px wide. A column without a width
                        // sizes to its content.
                        block.Columns.Add(new TableColumn { Width = column.Width.IsEmpty ? GridLength.Auto : new GridLength(column.Width.Point * 96 / 72) });
                    }
                    TableRowGroup rows = new TableRowGroup();
                    foreach (MigraRow row in table.Rows) {
                        TableRow tableRow = new TableRow();
                        // Cells are read by column index up to the column count, so each row gets
                        // one cell per column and merged cells are not reproduced.
                        for (int i = 0; i < table.Columns.Count; i++) {
                            TableCell cell = new TableCell();
                            // Cell contents pass through the same conversion, so paragraphs and
                            // tables nested in cells are converted as well.
                            AddElements(cell.Blocks, row.Cells[i].Elements);
                            tableRow.Cells.Add(cell);
                        }
                        rows.Rows.Add(tableRow);
                    }
                    block.RowGroups.Add(rows);
                    blocks.Add(block);
                }
            }
        }

        private static string GetText(ParagraphElements elements)
        {
            StringBuilder text = new StringBuilder();
            // Only Text, FormattedText and Character elements add text; any other paragraph
            // element adds nothing.
            foreach (DocumentObject element in elements) {
                if (element is Text) {
                    text.Append(((Text)element).Content);
                }
                else if (element is FormattedText) {
                    // Formatted text is flattened recursively, so its words stay but its
                    // formatting is dropped.
                    text.Append(GetText(((FormattedText)element).Elements));
                }
                else if (element is Character) {
                    // A Character element becomes spaces whatever character it stands for, at
                    // least one: a Count of 0 gives one space and a Count of 3 gives three.
                    text.Append(' ', Math.Max(1, ((Character)element).Count));
                }
            }
            return text.ToString();
        }
    }
}
