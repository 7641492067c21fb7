/*
 * Stores a data set to a file and loads it back, exports tables as a zip archive, checks the
 * shipped status recommendations and renders a report header to PDF. Each storage test first calls
 * NewRoot, which loads factory settings and creates a new meters root. FileNameDialog is then
 * replaced by a lambda that returns a fixed path, so no dialog opens and the test knows where the
 * file lands.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Threading;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.Rendering;
using Norvatec.FlowGate500.Domain.Frontend.DocumentPreViewer.DocumentUtilities;
using Norvatec.FlowGate500.Domain.Frontend.UserGuidance;
using Norvatec.FlowGate500.Domain.Math;
using Norvatec.FlowGate500.Infrastructure.AppSettings;
using Norvatec.FlowGate500.Infrastructure.StorageService;
using Xunit;

namespace FlowGate500.Tests
{
    [Collection("AppSettings")]
    public class StorageAndReportTests
    {
        /// <summary>
        /// Each call gives a newly created root under the temp folder, so files from other tests or
        /// earlier runs are never found.
        /// </summary>
        private static string NewRoot()
        {
            AppSettingsService.LoadFactorySettings();
            FileStorageService.CreateMetersRootDirectory(Path.GetTempPath());
            string root = Path.Combine(Path.GetTempPath(), "fg500-export-" + Guid.NewGuid().ToString("N"));
            // The old root exists, the new one is still to be created.
            Assert.Equal(root, FileStorageService.CreateMetersRootDirectory(root));
            return root;
        }

        private static DataSet NewDataSet()
        {
            DataSet data = new DataSet("Meter");
            DataTable table = data.Tables.Add("Registers");
            table.Columns.Add("Key");
            table.Columns.Add("Value");
            table.Rows.Add("REG_A", "42");
            return data;
        }

        [Fact]
        public void DataSet_IsStoredAndLoadedBack()
        {
            string file = Path.Combine(NewRoot(), "Config.xml");
            // The lambda ignores folder, proposal and extensions and always answers with the same
            // file.
            FileStorageService.FileNameDialog = (folder, proposal, extensions) => file;

            // The same number is passed to Store and Load, so the load finds the file stored for
            // it.
            Assert.True(FileStorageService.Store(1234, "Config", "xml", NewDataSet()));
            DataSet loaded = FileStorageService.Load(1234, new[] { "xml" });

            Assert.Equal("42", loaded.Tables["Registers"].Rows[0]["Value"]);
        }

        [Fact]
        public void ZipExport_HoldsOneFilePerTable_AndRemovesTheSources()
        {
            string root = NewRoot();
            FileStorageService.FileNameDialog = (folder, proposal, extensions) => Path.Combine(root, "Diagnostic.zip");
            var instructions = new Dictionary<string, TableStoreInstruction>
            {
                { "Registers", new TableStoreInstruction { FileExtension = "csv", ListSeperator = ';' } }
            };

            Assert.True(FileStorageService.StoreDataSetByExtension(1234, "Diagnostic", true, NewDataSet(), instructions));
            // The source file is named after the table, then "_SN" and the number, as the zip
            // entry below shows.
            string source = Path.Combine(root, "Registers_SN1234.csv");
            // The sources are removed after the call has returned, so the test polls up to 100
            // times at 100 ms, about 10 seconds.
            for (int i = 0; i < 100 && File.Exists(source); i++)
            {
                Thread.Sleep(100);
            }

            Assert.False(File.Exists(source));
            using (ZipArchive zip = ZipFile.OpenRead(Path.Combine(root, "Diagnostic.zip")))
            using (StreamReader reader = new StreamReader(Assert.Single(zip.Entries, e => e.Name == "Registers_SN1234.csv").Open()))
            {
                // The header row comes first, then the data row, each joined with the ';' from the
                // instruction.
                Assert.Equal("Key;Value", reader.ReadLine());
                Assert.Equal("REG_A;42", reader.ReadLine());
            }

            // An archive that cannot be saved, here because a folder holds its name, keeps the sources.
            Directory.CreateDirectory(Path.Combine(root, "Taken.zip"));
            FileStorageService.FileNameDialog = (folder, proposal, extensions) => Path.Combine(root, "Taken.zip");
            // The call still reports true when the archive cannot be saved; only the kept source
            // file shows the failure.
            Assert.True(FileStorageService.StoreDataSetByExtension(1234, "Diagnostic", true, NewDataSet(), instructions));
            // The test waits a fixed second, long enough for a removal to have happened had it
            // taken place.
            Thread.Sleep(1000);
            Assert.True(File.Exists(source));
        }

        [Fact]
        public void ShippedRecommendations_NameTheEventOfASetStatusBit()
        {
            ulong status = 1UL << 8;

            // Assert.Single demands exactly one shipped recommendation on bit 8; none or two both
            // fail.
            StatusEvent triggered = Assert.Single(RecommendationsService.CurrentStatusRecommendations,
                recommendation => BitHelper.IsBitSet(status, recommendation.BitPosition));

            Assert.Equal("HardwareLockOpen", triggered.Event);
            Assert.Equal("HardwareLockOpenHowTo", triggered.Recommendation);
        }

        [Fact]
        public void ReportHeader_IsRenderedToPdf_WithTheSerialNumber()
        {
            Document document = new Document();
            new NorvatecStandardReportHeader { SerialNumber = 4711 }.CreateReportHeader(document);
            // Without unicode and compression the text stands as it is in the content stream.
            PdfDocumentRenderer renderer = new PdfDocumentRenderer(false) { Document = document };
            renderer.RenderDocument();
            // The options are set after rendering but before Save, when the streams are written
            // out.
            renderer.PdfDocument.Options.NoCompression = true;
            renderer.PdfDocument.Options.CompressContentStreams = false;
            string file = Path.Combine(Path.GetTempPath(), "fg500-header-" + Guid.NewGuid().ToString("N") + ".pdf");
            renderer.PdfDocument.Save(file);

            // The serial number is zero-padded to eight digits, so 4711 becomes "00004711". Latin1
            // maps each byte to one character, so the PDF operator can be found as text.
            Assert.Contains("(00004711) Tj", File.ReadAllText(file, Encoding.Latin1));
        }
    }
}
