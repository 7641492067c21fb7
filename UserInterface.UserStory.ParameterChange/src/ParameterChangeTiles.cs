/*
 * Drives the tiles screen of the parameter change story. The toolbar gets three commands: data
 * book report, config mode change and close. A single left click on a tile builds a child view and
 * hands it, with a header text, to the ParameterChange held in DataContext. Loading starts the
 * data binding of the control's own view model and of every preview view under one story name,
 * then finalizes it; unloading clears only the own view model's binding. A separate converter
 * turns a value stored as ddMMyyyy digits into a short date string.
 */
namespace Norvatec.FlowGate500.UserInterface.UserStory.ParameterChange
{
    using System;
    using System.Timers;
    using System.Windows;
    using System.Windows.Input;
    using System.CodeDom.Compiler;
    using System.Windows.Controls;
    using System.Globalization;
    using System.Windows.Data;

    using Norvatec.FlowGate500.UI.ParameterModification.ViewModels;
    using Norvatec.FlowGate500.Infrastructure.GlobalTypes;
    using Norvatec.FlowGate500.Infrastructure.Trace;
    using Norvatec.FlowGate500.UserInterface.UserStory.Contracts;

    using Base;
    using EVC;

    using ParameterChangeText = Norvatec.FlowGate500.UserInterface.UserStory.ParameterChange.Resources.ParameterChangeText;


    /// <summary>
    /// Interaction logic for the usercontrol ParameterChangeTiles.xaml
    /// </summary>
    public sealed partial class ParameterChangeTiles : ChildViewBase, IView
    {
        #region Fields

        /// <summary>
        /// Created together with the control, so IsEVC and CanChangeToConfigMode can already be
        /// read in the constructor and by the command checks, before any binding has started.
        /// </summary>
        private readonly ParameterChangeTilesViewModel ViewModel =
            new ParameterChangeTilesViewModel();

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ParameterChangeTiles"/> class.
        /// </summary>
        public ParameterChangeTiles()
        {
            // Must run first, because the toolbar and the click areas used below only exist after
            // the XAML is loaded.
            this.InitializeComponent();

            // Each CanExecute lambda ignores its parameter and passes null. Report and close are
            // always enabled, while config mode follows the view model's CanChangeToConfigMode.
            this.ParameterChangesToolBar.FinishFunction1 = new RelayCommand(param => ExecuteParameterReport(), p => CanExecuteParameterReport(null));
            this.ParameterChangesToolBar.ToolbarAFunction1 = new RelayCommand(param => ExecuteChangeConfigMode(), p => CanExecuteChangeConfigMode(null));
            this.ParameterChangesToolBar.FinishFunction5 = new RelayCommand(param => ExecuteClose(), p => CanExecuteClose(null));
            this.ParameterChangesToolBar.FinishFunction1ButtonHeader = ParameterChangeText.DataBookTitle;
            this.ParameterChangesToolBar.ToolbarAFunction1ButtonHeader = ParameterChangeText.ToolBarButtonChangeConfigMode;
            this.ParameterChangesToolBar.FinishFunction5ButtonHeader = ParameterChangeText.ToolBarButtonClose;

            // IsEVC is read only once, here, so the EVC volume correction tile stays visible or
            // collapsed for the control's whole lifetime.
            if (!ViewModel.IsEVC)
            {
                this.ClickAreaVolumeCorrectionEVC.Visibility = System.Windows.Visibility.Collapsed;
            }
        }



        #endregion Constructors

        #region Methods

        /// <summary>
        /// userStoryLoaded function
        /// </summary>
        /// <param name="sender">controll that invoked the function</param>
        /// <param name="e">routed event args</param>
        public void UserStoryLoaded(
            object sender,
            RoutedEventArgs e)
        {
            // The own view model and all preview views register under the story name before the
            // view model is finalized.
            this.StartDataBinding();

            this.ViewModel.FinalizeDataBinding();
        }

        private void AlarmSettingsLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The event is marked handled on every click, double clicks included, so it never
            // reaches parent elements. Only the first click of a sequence opens a view, so a
            // double click opens one view, not two.
            e.Handled = true;

            if (e.ClickCount == 1)
            {
                // DataContext must be a ParameterChange. Any other type throws
                // InvalidCastException, and a null DataContext leads to a NullReferenceException
                // on the next call.
                var parameterChange = (ParameterChange)DataContext;
                parameterChange.DisplayChildView(new AlarmSettings(), ParameterChangeText.TileHeaderAlarmSettings);
            }
        }


        private void CommunicationLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            e.Handled = true;

            if (e.ClickCount == 1)
            {
                var parameterChange = (ParameterChange)DataContext;
                parameterChange.DisplayChildView(new Communication(), ParameterChangeText.TileHeaderCommunication);
            }
        }


        private void DataArchiveSettingsLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            e.Handled = true;

            if (e.ClickCount == 1)
            {
                var parameterChange = (ParameterChange)DataContext;
                parameterChange.DisplayChildView(new DataArchiveSettings(), ParameterChangeText.TileHeaderDataArchiveSettings);
            }
        }

        /// <summary>
        /// The argument is unused; the result comes straight from the view model.
        /// </summary>
        private bool CanExecuteChangeConfigMode(object obj)
        {
            return ViewModel.CanChangeToConfigMode;
        }

        private bool CanExecuteClose(object obj)
        {
            return true;
        }

        private bool CanExecuteParameterReport(object obj)
        {
            return true;
        }

        private void ExecuteChangeConfigMode()
        {
            ViewModel.ExecuteChangeConfigMode();
        }

        private void ExecuteClose()
        {
            // Closing is delegated to the owning ParameterChange, which needs the same DataContext
            // precondition as the tile handlers.
            var parameterChange = (ParameterChange)DataContext;
            parameterChange.CloseTilesPreview();
        }

        private void ExecuteParameterReport()
        {
            // The data book is generated by the ParameterChange, not by this control or its view
            // model.
            ParameterChange parameterChanges = (ParameterChange)this.DataContext;
            parameterChanges.GenerateDataBook();
        }


        private void IdentificationLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            e.Handled = true;

            if (e.ClickCount == 1)
            {
                var parameterChange = (ParameterChange)DataContext;
                parameterChange.DisplayChildView(new Identification(), ParameterChangeText.TileHeaderIdentification);
            }
        }

        /// <summary>
        /// Regestrates all binding partners and starts the data binding.
        /// </summary>
        private void StartDataBinding()
        {
            // The view model registers first, then each preview view under the same name, so they
            // all share one story.
            this.ViewModel.StartDataBinding(this.userStoryName);

            this.IdentificationDeviceInfoPreviewView.StartDataBinding(this.userStoryName);
            this.AlarmSettingsPreviewView.StartDataBinding(this.userStoryName);
            this.VolumeCorrectionEVCPreviewView.StartDataBinding(this.userStoryName);
            this.DataArchiveSettingsPreviewView.StartDataBinding(this.userStoryName);
            this.CommunicationPreviewView.StartDataBinding(this.userStoryName);
            // Last: the alarm, archive and communication view models start the story's reads
            // anew, which would drop the clock's continuous reads registered before them.
            this.SystemSettingsPreviewView.StartDataBinding(this.userStoryName);
        }

        private void SystemSettingsLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            e.Handled = true;

            if (e.ClickCount == 1)
            {
                var parameterChange = (ParameterChange)DataContext;
                parameterChange.DisplayChildView(new SystemSettings(), ParameterChangeText.TileHeaderSystem);
            }
        }

        /// <summary>
        /// userstoryUnloaded function
        /// </summary>
        /// <param name="sender">controll that invoked the function</param>
        /// <param name="e">routed event args</param>
        private void UserStoryUnloaded(
            object sender,
            RoutedEventArgs e)
        {
            this.ViewModel.ClearDataBinding();
        }


        private void VolumeCorrectionEVCLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            e.Handled = true;

            if (e.ClickCount == 1)
            {
                var parameterChange = (ParameterChange)DataContext;
                // The EVC volume correction view is named by its full type name and passed as a
                // string, not created as an instance here.
                parameterChange.DisplayChildView(new ConditionalEVCControlViewer
                {
                    FullyQualifiedClassName = "Norvatec.FlowGate500.UserInterface.UserStory.ParameterChange.EVC.VolumeCorrectionEVC"
                }, ParameterChangeText.TileHeaderVolumeCorrection);
            }
        }

        private void ResetCountersLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Unlike the tiles above, these views go through the helper, which also starts their
            // binding.
            this.DisplayStartedChildView(e, () => new ResetCounters(), ParameterChangeText.TileHeaderResetCounters);
        }

        private void ClearLogsLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DisplayStartedChildView(e, () => new ClearLogs(), ParameterChangeText.TileHeaderClearLogs);
        }

        private void CommunicationTestLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DisplayStartedChildView(e, () => new CommunicationTest(), ParameterChangeText.TileHeaderCommunicationTest);
        }

        /// <summary>
        /// These views do not start their binding when loaded, so it is started here under the
        /// tiles' name.
        /// </summary>
        private void DisplayStartedChildView(MouseButtonEventArgs e, Func<ChildViewBase> createView, string title)
        {
            // Clicks are handled the same way as in the other tile handlers: every click is marked
            // handled, and only a single click acts.
            e.Handled = true;

            if (e.ClickCount == 1)
            {
                // The factory is called only on a single click, so no view is built for the later
                // clicks of a double click.
                var view = createView();
                // Binding starts under this control's story name before the view is displayed. So
                // these child views join the tiles' story instead of one of their own.
                view.StartDataBinding(this.userStoryName);
                ((ParameterChange)DataContext).DisplayChildView(view, title);
            }
        }
        #endregion Methods

        /// <summary>
        /// Instance field initializers run before the constructor body, so the name is set before
        /// any binding call, even though it is declared last.
        /// </summary>
        private readonly string userStoryName = "ParameterChangeTiles";
    }



    /// <summary>
    /// One-way converter: it turns ddMMyyyy digits into the current culture's short date text.
    /// </summary>
    public class StringToDateConverter : IValueConverter
    {
        #region Methods

        /// <summary>
        /// Converts DDMMYYYY in DateTime
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static DateTime DdmmyyyyToDate(object value)
        {
            if (value != null)
            {
                // The eight-zero custom format pads an integer to eight digits, so a seven-digit
                // value gains a leading zero and the day keeps two digits. A string argument does
                // not implement IFormattable, so it is passed through unpadded.
                var date = string.Format("{0:00000000}", value);
                // ParseExact throws FormatException if the text is not exactly eight digits or
                // names an impossible day or month.
                return DateTime.ParseExact(date, "ddMMyyyy", CultureInfo.InvariantCulture);
            }

            // A null value yields DateTime's default, the minimum date, instead of throwing.
            return default(DateTime);
        }

        /// <summary>
        /// converter
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // ToShortDateString formats with the current thread culture; the culture argument is
            // not used.
            return DdmmyyyyToDate(value).ToShortDateString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Edits cannot be written back through this converter, so the binding has to stay
            // one-way.
            throw new NotSupportedException();
        }

        #endregion Methods
    }
}
