/*
 * Writes the archive rows between the view model's oldest and newest entry dates to a txt file
 * stored under the connected meter's serial number, then hides the control. ArchiveType and Data
 * pass straight through to the view model, which also supplies the file name and the filtered
 * table. Cancel only hides the control.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using Norvatec.FlowGate500.Driver.Contracts;
using Norvatec.FlowGate500.Infrastructure.GlobalNames;
using Norvatec.FlowGate500.Infrastructure.StorageService;
using Norvatec.FlowGate500.UserInterface.Session;

namespace Norvatec.FlowGate500.UserInterface.UserStory.Archive
{
    /// <summary>
    /// Exports the rows of the archive table inside the chosen date range to a file in the
    /// meter's folder.
    /// </summary>
    public partial class ArchiveExport : UserControl
    {
        public ArchiveExport()
        {
            InitializeComponent();
        }

        public ArchiveType ArchiveType
        {
            get { return ViewModel.ArchiveType; }
            set { ViewModel.ArchiveType = value; }
        }

        public DataTable Data
        {
            get { return ViewModel.Data; }
            set { ViewModel.Data = value; }
        }

        public void ExportArchive()
        {
            // The serial number from the meter's cache decides where the file is stored. If it
            // cannot be converted to an int, this line throws and the control stays visible,
            // because hiding comes last.
            int serialNumber = Convert.ToInt32(UserSession.ConnectedMeter.GetCacheValue(RegKey.REG_DEVICE_SERIAL).ActualValue);
            FileStorageService.StoreCsv(serialNumber, ViewModel.GetArchiveFileName(ViewModel.ArchiveType), "txt",
                                        ViewModel.GetDataTable(ViewModel.DateOldestEntry, ViewModel.DateNewestEntry));
            Visibility = Visibility.Hidden;
        }

        private void ExportClick(object sender, RoutedEventArgs e)
        {
            ExportArchive();
        }

        private void CancelClick(object sender, RoutedEventArgs e)
        {
            Visibility = Visibility.Hidden;
        }
    }
}
