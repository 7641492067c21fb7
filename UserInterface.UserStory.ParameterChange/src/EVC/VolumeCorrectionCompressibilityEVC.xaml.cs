/*
 * Shows only the gas-composition and density inputs that the selected compressibility algorithm
 * and density source use, and reverts each input it hides. The constructor subscribes to
 * PropertyChanged on the view model's CompressibilityAlgorithm and DensitySource values and
 * collects the toggled elements in ElementList. DisplaySpecializedCompressibilityView collapses
 * all listed elements, shows those the algorithm needs and reverts the rest. It then calls
 * DisplaySpecializedDensity, which narrows RelativeDensity and DensityBase to the one matching the
 * density source. Both methods re-post themselves to the dispatcher when called off the UI thread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Norvatec.FlowGate500.UserInterface.UserStory.Base;
using Norvatec.FlowGate500.UserInterface.ViewModel.Contracts;

namespace Norvatec.FlowGate500.UserInterface.UserStory.ParameterChange.EVC
{
    public partial class VolumeCorrectionCompressibilityEVC : ChildViewBase
    {
        public VolumeCorrectionCompressibilityEVC()
        {
            InitializeComponent();
            base.ViewModel = ViewModel;

            ViewModel.CompressibilityAlgorithm.PropertyChanged += CompressibilityAlgorithmOnPropertyChanged;
            ViewModel.DensitySource.PropertyChanged += DensitySourceOnPropertyChanged;

            // ElementList holds every element the algorithm switch toggles. An element missing
            // here would keep its markup visibility and would never be reverted when hidden.
            ElementList = new List<FrameworkElement>
                                    {
                                        Compressibility,
                                        RangeCheck,
                                        CO2,
                                        N2,
                                        H2,
                                        DensitySource,
                                        DensityBase,
                                        RelativeDensity,
                                        HeatValue,
                                        ReferenceConditions
                                    };

            // Runs once at construction, so the initial layout matches the algorithm value already
            // present.
            DisplaySpecializedCompressibilityView();
        }

        #region Events

        private void CompressibilityAlgorithmOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // The sender is cast directly, so a sender that is not a ValueInfo throws. A null
            // Value is ignored and leaves the current layout in place.
            ValueInfo valueInfo = (ValueInfo)sender;
            if (valueInfo != null && valueInfo.Value != null)
            {
                DisplaySpecializedCompressibilityView();
            }
        }

        private void DensitySourceOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ValueInfo valueInfo = (ValueInfo)sender;
            if (valueInfo != null && valueInfo.Value != null)
            {
                DisplaySpecializedDensity();
            }
        }

        #endregion

        #region private Methods

        private void DisplaySpecializedCompressibilityView()
        {
            // CheckAccess is false on a non-UI thread. BeginInvoke queues the same method and
            // returns at once, so the update happens later and visibility cannot be read right
            // after the call.
            if (!CheckAccess())
            {
                Dispatcher.BeginInvoke(new Action(DisplaySpecializedCompressibilityView), new object[0]);
                return;
            }
            // Everything starts collapsed, so each case below lists only what to show.
            foreach (var element in ElementList)
            {
                element.Visibility = Visibility.Collapsed;
            }

            // With no algorithm value, all listed elements stay collapsed and nothing is reverted.
            if (ViewModel.CompressibilityAlgorithm.Value == null)
            {
                return;
            }

            // The value goes through its string form, so it must be integer text, e.g. a value of
            // 3 selects AGA8Gross2. Non-numeric text makes int.Parse throw FormatException. A
            // number outside the enum matches no case, so every listed element stays collapsed and
            // is then reverted.
            CompressibilityTypes type = (CompressibilityTypes)int.Parse(ViewModel.CompressibilityAlgorithm.Value.ToString());
            switch (type)
            {
                // Fixed values need only the compressibility and the reference conditions; every
                // gas-composition input stays hidden.
                case CompressibilityTypes.FixedValues:
                    Compressibility.Visibility = Visibility.Visible;
                    ReferenceConditions.Visibility = Visibility.Visible;
                    break;
                // SGERG88 and AGA8Gross1 show the same set of inputs.
                case CompressibilityTypes.SGERG88:
                    RangeCheck.Visibility = Visibility.Visible;
                    CO2.Visibility = Visibility.Visible;
                    H2.Visibility = Visibility.Visible;
                    DensitySource.Visibility = Visibility.Visible;
                    DensityBase.Visibility = Visibility.Visible;
                    RelativeDensity.Visibility = Visibility.Visible;
                    HeatValue.Visibility = Visibility.Visible;
                    ReferenceConditions.Visibility = Visibility.Visible;
                    break;
                case CompressibilityTypes.AGA8Gross1:
                    RangeCheck.Visibility = Visibility.Visible;
                    CO2.Visibility = Visibility.Visible;
                    H2.Visibility = Visibility.Visible;
                    DensitySource.Visibility = Visibility.Visible;
                    DensityBase.Visibility = Visibility.Visible;
                    RelativeDensity.Visibility = Visibility.Visible;
                    HeatValue.Visibility = Visibility.Visible;
                    ReferenceConditions.Visibility = Visibility.Visible;
                    break;
                // Compared with AGA8Gross1, this adds N2 and leaves HeatValue hidden.
                case CompressibilityTypes.AGA8Gross2:
                    RangeCheck.Visibility = Visibility.Visible;
                    CO2.Visibility = Visibility.Visible;
                    H2.Visibility = Visibility.Visible;
                    N2.Visibility = Visibility.Visible;
                    RelativeDensity.Visibility = Visibility.Visible;
                    DensitySource.Visibility = Visibility.Visible;
                    DensityBase.Visibility = Visibility.Visible;
                    ReferenceConditions.Visibility = Visibility.Visible;
                    break;
                // NX19 and GERG91_GOST show the same set of inputs.
                case CompressibilityTypes.NX19:
                    CO2.Visibility = Visibility.Visible;
                    N2.Visibility = Visibility.Visible;
                    RelativeDensity.Visibility = Visibility.Visible;
                    DensitySource.Visibility = Visibility.Visible;
                    DensityBase.Visibility = Visibility.Visible;
                    ReferenceConditions.Visibility = Visibility.Visible;
                    break;
                case CompressibilityTypes.GERG91_GOST:
                    CO2.Visibility = Visibility.Visible;
                    N2.Visibility = Visibility.Visible;
                    RelativeDensity.Visibility = Visibility.Visible;
                    DensitySource.Visibility = Visibility.Visible;
                    DensityBase.Visibility = Visibility.Visible;
                    ReferenceConditions.Visibility = Visibility.Visible;
                    break;
                // Both modified NX19 variants share one case, which is the NX19 set plus
                // HeatValue.
                case CompressibilityTypes.NX19mod:
                case CompressibilityTypes.NX19modGOST:
                    CO2.Visibility = Visibility.Visible;
                    N2.Visibility = Visibility.Visible;
                    DensitySource.Visibility = Visibility.Visible;
                    DensityBase.Visibility = Visibility.Visible;
                    RelativeDensity.Visibility = Visibility.Visible;
                    HeatValue.Visibility = Visibility.Visible;
                    ReferenceConditions.Visibility = Visibility.Visible;
                    break;
            }

            // Each element left hidden is reverted, so values edited under a previous algorithm do
            // not stay on fields that no longer apply. Example: switching to FixedValues keeps
            // Compressibility and ReferenceConditions and reverts the other eight.
            foreach (var element in ElementList)
            {
                if (element.Visibility != Visibility.Visible)
                {
                    TryRevertValue(element);
                }
            }

            // The switch may show both RelativeDensity and DensityBase; the density pass then
            // hides the one the density source does not select.
            DisplaySpecializedDensity();
        }

        private void DisplaySpecializedDensity()
        {
            if (!CheckAccess())
            {
                Dispatcher.BeginInvoke(new Action(DisplaySpecializedDensity), new object[0]);
                return;
            }
            // Both density inputs are hidden first. If DensitySource is hidden or has no value,
            // neither shows and neither is reverted here.
            RelativeDensity.Visibility = Visibility.Collapsed;
            DensityBase.Visibility = Visibility.Collapsed;

            if (DensitySource.Visibility == Visibility.Visible && ViewModel.DensitySource.Value != null)
            {
                // Example: a DensitySource value of 1 shows DensityBase and reverts
                // RelativeDensity. A value other than 0 or 1 leaves both hidden without reverting
                // either.
                DensitySourceTypes type = (DensitySourceTypes)int.Parse(ViewModel.DensitySource.Value.ToString());
                switch (type)
                {
                    case DensitySourceTypes.RelativeDensity:
                        RelativeDensity.Visibility = Visibility.Visible;
                        TryRevertValue(DensityBase);
                        break;
                    case DensitySourceTypes.AbsoluteDensity:
                        DensityBase.Visibility = Visibility.Visible;
                        TryRevertValue(RelativeDensity);
                        break;
                }
            }
        }

        private void TryRevertValue(FrameworkElement frameworkElement)
        {
            // Works through the element's DataContext. An element whose DataContext is not a
            // ValueInfo is skipped without error.
            ValueInfo valueInfo = frameworkElement.DataContext as ValueInfo;
            if (valueInfo != null)
            {
                valueInfo.RevertValue();
            }
        }

        #endregion

        #region CompressibilityTypes

        /// <summary>
        /// These numbers must equal the integers the view model reports for the algorithm. Values 5
        /// and 6 share one layout.
        /// </summary>
        private enum CompressibilityTypes
        {
            FixedValues = 0,
            SGERG88 = 1,
            AGA8Gross1 = 2,
            AGA8Gross2 = 3,
            NX19 = 4,
            NX19mod = 5,
            NX19modGOST = 6,
            GERG91_GOST = 7
        }
        #endregion

        #region DensitySourceTypes

        /// <summary>
        /// The integers the view model reports for the density source: 0 selects relative density
        /// and 1 selects absolute density.
        /// </summary>
        private enum DensitySourceTypes
        {
            RelativeDensity = 0,
            AbsoluteDensity = 1
        }
        #endregion

        /// <summary>
        /// Assigned in the constructor before the first display call, because
        /// DisplaySpecializedCompressibilityView iterates it.
        /// </summary>
        private IList<FrameworkElement> ElementList;
    }
}
