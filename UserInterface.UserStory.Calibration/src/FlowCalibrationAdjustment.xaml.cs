/*
 * Code-behind for a WPF calibration view. It provides a shared converter that translates enum
 * descriptions through the calibration text resources. It also handles Ctrl+V on the calibration
 * points grid: the clipboard is parsed into a list of string arrays and handed to the view model
 * along with the current cell's column and row. Nothing is pasted unless DataContext is a
 * FlowCalibrationViewModel and the grid has a current column.
 */
using System.Collections.Generic;
using System.Windows.Data;
using System.Windows.Input;
using Norvatec.FlowGate500.Domain.Frontend.I18n;
using Norvatec.FlowGate500.Infrastructure.GlobalTypes;
using Norvatec.FlowGate500.UI.CalibrationEVC.ViewModels;
using Norvatec.FlowGate500.UserInterface.UserStory.Base;

namespace Norvatec.FlowGate500.UserInterface.UserStory.Calibration
{
    /// <summary>
    ///     Interaction logic for FlowCalibrationAdjustment.xaml
    /// </summary>
    public partial class FlowCalibrationAdjustment
    {
        private static readonly ExtendedResourceManager ResourceManager =
            I18N.GetResourceManager("Norvatec.FlowGate500", "Resources.CalibrationText");

         private static readonly TextTranslator Translator = new TextTranslator(ResourceManager);

         /// <summary>
         /// Static and settable, so assigning a new converter changes it for every instance of this
         /// view.
         /// </summary>
         private static IValueConverter translatedEnumDescriptionConverter = new TranslatingEnumDescriptionConverter { Translator = Translator };

        public static IValueConverter TranslatedEnumDescriptionConverter
        {
            get { return translatedEnumDescriptionConverter; }
            set { translatedEnumDescriptionConverter = value; }
        }

        public FlowCalibrationAdjustment()
        {
            InitializeComponent();
        }

        private void DataGridCalibrationPoints_OnKeyDown(object sender, KeyEventArgs e)
        {
            var viewModel = DataContext as FlowCalibrationViewModel;

            if (viewModel != null)
            {
                // The bitwise test only checks that Control is held, so Ctrl+Shift+V also triggers
                // the paste.
                var controlVPressed = (e.Key == Key.V ) && ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control);

                if (controlVPressed)
                {
                    List<string[]> clipboardData = ClipboardHelper.ParseClipboardData();

                    if (DataGridCalibrationPoints.CurrentColumn == null)
                    {
                        return;
                    }

                    // DisplayIndex is the column's on-screen position, which can differ from its
                    // declaration order if columns are reordered.
                    var selectedColumn = DataGridCalibrationPoints.CurrentColumn.DisplayIndex;
                    var selectedRow = DataGridCalibrationPoints.ItemContainerGenerator.IndexFromContainer(
                        DataGridCalibrationPoints.ItemContainerGenerator.ContainerFromItem(DataGridCalibrationPoints.CurrentCell.Item));

                    viewModel.PasteCalibrationPointsData(selectedColumn,selectedRow, clipboardData);
                }
            }
        }
    }
}
