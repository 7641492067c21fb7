namespace Norvatec.FlowGate500.UserInterface.UserStory.Calibration {
    using Norvatec.FlowGate500.Domain.Frontend.DocumentPreViewer;
    using Norvatec.FlowGate500.UI.CalibrationEVC.ViewModels;
    using Norvatec.FlowGate500.UserInterface.UserStory.Base;
    using NORVATEC.WPFUserControlLibrary.Charts;
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;
    
    
    /// <summary>
    /// PressureSensorCalibration
    /// </summary>
    [GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
    public sealed partial class PressureSensorCalibration : ViewBase, INotifyPropertyChanged, System.Windows.Markup.IComponentConnector {
        
        internal Norvatec.FlowGate500.UI.CalibrationEVC.ViewModels.PressureSensorCalibrationViewModel ViewModel;
        
        internal System.Windows.Controls.Grid RootGrid;
        
        internal System.Windows.Controls.DockPanel ToolbarDockPanel;
        
        internal Norvatec.FlowGate500.UserInterface.UserStory.Base.CommandToolBar CommandToolBar;
        
        internal System.Windows.Controls.Expander Expander;
        
        internal System.Windows.Controls.Grid CurrentMeasurementRow;
        
        internal System.Windows.Controls.DataGrid CalibrationPointsGrid;
        
        internal System.Windows.Controls.StackPanel RowFunctionsPanel;
        
        internal System.Windows.Controls.Button ButtonRemoveRow;
        
        internal System.Windows.Controls.Button ButtonClearRows;
        
        internal System.Windows.Controls.StackPanel NewAdjustValues;
        
        internal System.Windows.Controls.Button ButtonAdjust;
        
        internal System.Windows.Controls.StackPanel PressureErrorGrid;
        
        internal NORVATEC.WPFUserControlLibrary.Charts.DynamicLineChart CalibrationChart;
        
        internal System.Windows.Controls.StackPanel CurrentAdjustPanel;
        
        internal System.Windows.Controls.StackPanel PanelAdjustFactorInDevice;
        
        internal System.Windows.Controls.TextBox FactorUnitDisplay;
        
        internal System.Windows.Controls.TextBox FactorValueDisplay;
        
        internal System.Windows.Controls.TextBlock FactorLabelDisplay;
        
        internal System.Windows.Controls.StackPanel PanelAdjustOffsetInDevice;
        
        internal System.Windows.Controls.TextBox OffsetUnitDisplay;
        
        internal System.Windows.Controls.TextBox OffsetValueDisplay;
        
        internal System.Windows.Controls.TextBlock OffsetLabelDisplay;
        
        internal System.Windows.Controls.Button ButtonFactoryDefault;
        
        internal Norvatec.FlowGate500.UserInterface.UserStory.Base.ValueInfoDisplay PressureSensorOffset;

        internal Norvatec.FlowGate500.Domain.Frontend.DocumentPreViewer.DocumentPreviewWindow ReportScreen;

        internal Norvatec.FlowGate500.UserInterface.UserStory.Base.MessageUserCtrl MessageScreen;
        
        internal Norvatec.FlowGate500.UserInterface.UserStory.Base.DialogFormularUserCtrl CalibrationReportFillIn;
        
        private bool _contentLoaded;
        
        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/UserInterface.UserStory.Calibration;component/pressuresensorcalibration.xaml", System.UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocater);
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            this.Loaded += new System.Windows.RoutedEventHandler(this.UserStoryLoaded);
            this.Unloaded += new System.Windows.RoutedEventHandler(this.UserStoryUnloaded);
            return;
            case 2:
            this.ViewModel = ((Norvatec.FlowGate500.UI.CalibrationEVC.ViewModels.PressureSensorCalibrationViewModel)(target));
            return;
            case 3:
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.AdjustCanExecute);
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.AdjustExecuted);
            return;
            case 4:
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.SetFactoryDefaultCanExecute);
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.SetFactoryDefaultExecuted);
            return;
            case 5:
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.RemoveSelectedRowCanExecute);
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.RemoveSelectedRowExecuted);
            return;
            case 6:
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.RemoveAllRowsCanExecute);
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.RemoveAllRowsExecuted);
            return;
            case 7:
            this.RootGrid = ((System.Windows.Controls.Grid)(target));
            return;
            case 8:
            this.ToolbarDockPanel = ((System.Windows.Controls.DockPanel)(target));
            return;
            case 9:
            this.CommandToolBar = ((Norvatec.FlowGate500.UserInterface.UserStory.Base.CommandToolBar)(target));
            return;
            case 10:
            this.Expander = ((System.Windows.Controls.Expander)(target));
            return;
            case 11:
            this.CurrentMeasurementRow = ((System.Windows.Controls.Grid)(target));
            return;
            case 12:
            this.CalibrationPointsGrid = ((System.Windows.Controls.DataGrid)(target));
            this.CalibrationPointsGrid.CellEditEnding += new System.EventHandler<System.Windows.Controls.DataGridCellEditEndingEventArgs>(this.CalibrationPointsGridOnCellEditEnding);
            return;
            case 13:
            this.RowFunctionsPanel = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 14:
            this.ButtonRemoveRow = ((System.Windows.Controls.Button)(target));
            return;
            case 15:
            this.ButtonClearRows = ((System.Windows.Controls.Button)(target));
            return;
            case 16:
            this.NewAdjustValues = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 17:
            this.ButtonAdjust = ((System.Windows.Controls.Button)(target));
            return;
            case 18:
            this.PressureErrorGrid = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 19:
            this.CalibrationChart = ((NORVATEC.WPFUserControlLibrary.Charts.DynamicLineChart)(target));
            return;
            case 20:
            this.CurrentAdjustPanel = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 21:
            this.PanelAdjustFactorInDevice = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 22:
            this.FactorUnitDisplay = ((System.Windows.Controls.TextBox)(target));
            return;
            case 23:
            this.FactorValueDisplay = ((System.Windows.Controls.TextBox)(target));
            return;
            case 24:
            this.FactorLabelDisplay = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 25:
            this.PanelAdjustOffsetInDevice = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 26:
            this.OffsetUnitDisplay = ((System.Windows.Controls.TextBox)(target));
            return;
            case 27:
            this.OffsetValueDisplay = ((System.Windows.Controls.TextBox)(target));
            return;
            case 28:
            this.OffsetLabelDisplay = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 29:
            this.ButtonFactoryDefault = ((System.Windows.Controls.Button)(target));
            return;
            case 30:
            this.PressureSensorOffset = ((Norvatec.FlowGate500.UserInterface.UserStory.Base.ValueInfoDisplay)(target));
            return;
            case 31:
            this.ReportScreen = ((Norvatec.FlowGate500.Domain.Frontend.DocumentPreViewer.DocumentPreviewWindow)(target));
            return;
            case 32:
            this.MessageScreen = ((Norvatec.FlowGate500.UserInterface.UserStory.Base.MessageUserCtrl)(target));
            return;
            case 33:
            this.CalibrationReportFillIn = ((Norvatec.FlowGate500.UserInterface.UserStory.Base.DialogFormularUserCtrl)(target));
            return;
            }
            this._contentLoaded = true;
        }
    }
}
