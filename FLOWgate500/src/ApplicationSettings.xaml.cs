/*
 * Provides the settings screen where the user edits the meter export root folder and the user
 * interface language. It stores both through AppSettingsService and offers an application restart
 * when the language changes. UserControlLoaded loads the stored values and records the starting
 * language. After that, IsSettingsChanged is polled through CanExecuteSave to enable the save
 * button and to show or hide the restart panel. ExecuteSave writes the folder itself and lets
 * ApplicationSettingsViewModel.CommitChanges write and persist the language. It then offers the
 * restart.
 */
#region

using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Norvatec.FlowGate500.Domain.Frontend.I18n;
using Norvatec.FlowGate500.FLOWgate500.Resources;
using Norvatec.FlowGate500.Infrastructure.AppSettings;
using Norvatec.FlowGate500.Infrastructure.GlobalNames;
using Norvatec.FlowGate500.Infrastructure.GlobalTypes;
using Norvatec.FlowGate500.UserInterface.UserStory.Base;
using Norvatec.FlowGate500.UserInterface.ViewModelBase;
using Application = System.Windows.Forms.Application;
using MessageBox = System.Windows.Forms.MessageBox;

#endregion

namespace Norvatec.FlowGate500.FLOWgate500
{
    /// <summary>
    ///     Defines possible settings in HMI software.
    /// </summary>
    public partial class ApplicationSettings
    {
        public static RoutedCommand BrowseFolder = new RoutedCommand();
        public static RoutedCommand SaveCommand = new RoutedCommand();

        /// <summary>
        /// One converter is shared by every instance; it translates strings looked up in the
        /// ApplicationSettingsText resource set.
        /// </summary>
        private static TranslatingTextConverter textTranslator = new TranslatingTextConverter
            {
                Translator =
                    new TextTranslator(I18N.GetResourceManager("Resources.ApplicationSettingsText"))
            };

        /// <summary>
        /// The toolbar's first finish button saves and the second closes; the save button is
        /// enabled only while CanExecuteSave, and so IsSettingsChanged, returns true.
        /// </summary>
        public ApplicationSettings(MainFrame mainFrame)
        {
            InitializeComponent();
            CommandBinding cbReportFolder = new CommandBinding(
                BrowseFolder, ExecuteBrowse, CanExecuteBrowse);
            CommandBindings.Add(cbReportFolder);
            // Attach commands to ApplicationSettingsToolBar
            ApplicationSettingsToolBar.FinishFunction1ButtonHeader = ApplicationSettingsText.ButtonSave;
            ApplicationSettingsToolBar.FinishFunction1 = new RelayCommand((param) => ExecuteSave(), CanExecuteSave);
            ApplicationSettingsToolBar.FinishFunction2ButtonHeader = ApplicationSettingsText.ButtonClose;
            ApplicationSettingsToolBar.FinishFunction2 = new RelayCommand((param) => ExecuteClose(), CanExecuteClose);
            this.mainFrame = mainFrame;
        }

        public event EventHandler NavigateToHome;

        /// <summary>
        ///     Translator is the IValueConverter used in Tooltips of textblocks and items of comboboxes.
        /// </summary>
        public static IValueConverter Translator
        {
            get { return textTranslator; }
        }

        private readonly List<string> unitSystemContent;
        private int initUnitIndex;
        /// <summary>
        /// Captured once when the control is created, so it holds the culture the running process
        /// uses, not the one selected later.
        /// </summary>
        private string currentLanguage = Thread.CurrentThread.CurrentUICulture.Name;
        /// <summary>
        /// Set in UserControlLoaded to the stored language; a later selection is compared against
        /// it to detect a change that needs a restart.
        /// </summary>
        private string initialLanguage;
        private MainFrame mainFrame;
        /// <summary>
        /// Set by ExecuteSave when a saved language differs from initialLanguage, so the restart
        /// panel stays visible after saving.
        /// </summary>
        private bool restartRequired;

        /// <summary>
        ///     Gets IsSettingsChanged.
        /// </summary>
        public bool IsSettingsChanged
        {
            // Besides computing the result, this getter shows or hides RestartStackPanel as a side
            // effect, so the panel is refreshed each time the save state is queried.
            get
            {
                bool isSettingsChanged = false;
                isSettingsChanged = initialLanguage != ViewModel.UserLanguage;

                RestartStackPanel.Visibility = Visibility.Collapsed;

                if (restartRequired || !currentLanguage.Equals(initialLanguage))
                {
                    RestartStackPanel.Visibility = Visibility.Visible;
                }

                // A folder that does not exist never counts as a change, so a path that is still
                // being typed keeps the save button disabled until it names a real directory.
                if (Directory.Exists(FolderText.Text))
                {
                    if (AppSettingsService.AppSettings[Names.MeterExportRootPath].Value as string != FolderText.Text)
                    {
                        isSettingsChanged = true;
                    }
                }

                return isSettingsChanged;
            }
        }

        /// <summary>
        /// Raises NavigateToHome only when a handler is attached; ExecuteClose passes a null
        /// sender.
        /// </summary>
        public void InvokeNavigateToHome(object sender, EventArgs e)
        {
            if (NavigateToHome != null)
            {
                NavigateToHome(sender, e);
            }
        }

        private void CanExecuteBrowse(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private bool CanExecuteClose(object obj)
        {
            return true;
        }

        private bool CanExecuteSave(object parameter)
        {
            // Save button activated on the basis of IsSettingsChanged property.
            return IsSettingsChanged;
        }

        private void ExecuteBrowse(object sender, ExecutedRoutedEventArgs e)
        {
            // The dialog opens at the path currently in the text box; cancelling leaves the text
            // unchanged.
            var fbd = new System.Windows.Forms.FolderBrowserDialog { SelectedPath = FolderText.Text };

            if (fbd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                FolderText.Text = fbd.SelectedPath;
            }
        }

        private void ExecuteClose()
        {
            // The control is hidden before the home navigation event is raised.
            Visibility = Visibility.Collapsed;
            InvokeNavigateToHome(null, EventArgs.Empty);
        }

        private void ExecuteSave()
        {
            restartRequired = false;

            // This must be computed before CommitChanges, while the comparison still reflects the
            // unsaved selection against the loaded language.
            restartRequired = initialLanguage != ViewModel.UserLanguage;
            // The folder is written straight to the settings store, while the language is written
            // by the view model in CommitChanges.
            AppSettingsService.AppSettings[Names.MeterExportRootPath].Value = FolderText.Text;

            ViewModel.CommitChanges();
            ShowActualSettings();

            if (restartRequired)
            {
                // Index 0 is the first button, Restart; on cancel the settings stay saved and
                // restartRequired keeps the restart panel visible so the user can restart later.
                if (
                    AppSettingsMessageScreen.ShowMessageScreen(
                        ApplicationSettingsText.RestartMessage,
                        MessageType.Question,
                        ApplicationSettingsText.btRestart,
                        ApplicationSettingsText.btCancel) == 0) //Restart
                {
                    //Save MainWindow position
                    mainFrame.SaveWindowPosition();
                    //Close connections to Logger and AppSettings
                    AppSettingsService.Dispose();
                    //Start the application again and close the old one
                    Application.Restart();
                    // The settings service is disposed before the restart so the new process does
                    // not start while the old one still holds it.
                    App.ShutdownApplication();
                }
            }
        }

        private void ShowActualSettings()
        {
            // An unset path is stored as DBNull; casting that to string would throw, so the text
            // box keeps its current content instead.
            if ((AppSettingsService.AppSettings[Names.MeterExportRootPath].Value) != DBNull.Value)
            {
                FolderText.Text = (string)AppSettingsService.AppSettings[Names.MeterExportRootPath].Value;
            }

            SoftwareVersion.Text = HmiProductVersion.HmiVersionNumber;
        }

        private void UserControlLoaded(object sender, RoutedEventArgs e)
        {
            ShowActualSettings();
            // StartDataBinding sets UserLanguage from the stored setting before initialLanguage is
            // taken, so loading the combo box is not seen as a language change.
            ViewModel.StartDataBinding("ApplicationSettings");

            // We don't want to restart on first time 
            // just because we had to initialize the language ComboBox.            
            initialLanguage = ViewModel.UserLanguage;
        }

        /// <summary>
        /// Restarts without saving, so unsaved edits on this screen are lost.
        /// </summary>
        private void RestartButton_Click(object sender, RoutedEventArgs e)
        {
            Application.Restart();
            App.ShutdownApplication();
        }
    }

    /// <summary>
    ///     Application Settings ViewModel.
    ///     In this class the data to be shown is defined and the conversion is done
    ///     from properties to strings if needed.
    /// </summary>
    public class ApplicationSettingsViewModel : ViewModelContainerBase
    {
        /// <summary>
        /// Holds the language tag selected in the combo box until CommitChanges writes it to
        /// Names.Language.
        /// </summary>
        private string userLanguage;

        /// <summary>
        /// Values are the language tags UserLanguage stores; the keys, translated, are shown in the
        /// combo box.
        /// </summary>
        public IDictionary<string, string> AvailableLanguages
        {
            get { return Languages.AvailableLanguages; }
        }

        /// <summary>
        /// Raises PropertyChanged on every set, even when the value is unchanged.
        /// </summary>
        public string UserLanguage
        {
            get { return userLanguage; }
            set
            {
                userLanguage = value;
                OnPropertyChanged("UserLanguage");
            }
        }

        /// <summary>
        /// The base commit runs first, then the language is stored and the current user's settings
        /// are saved.
        /// </summary>
        public override void CommitChanges()
        {
            base.CommitChanges();

            AppSettingsService.AppSettings[Names.Language].Value = UserLanguage;
            AppSettingsService.SaveCurrentUserSettings();
        }

        /// <summary>
        /// The base binding runs first, then the stored language tag is loaded; a null value in the
        /// store becomes a null UserLanguage.
        /// </summary>
        public override void StartDataBinding(string userStoryName)
        {
            base.StartDataBinding(userStoryName);
            UserLanguage = (string)AppSettingsService.AppSettings[Names.Language].Value;
        }
    }
}
