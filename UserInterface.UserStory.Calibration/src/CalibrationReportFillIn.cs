/*
 * Declares CalibrationReportFillIn, a public class whose only member is a parameterless
 * constructor with an empty body, so it holds no state and creating an instance has no side
 * effects.
 */
namespace Norvatec.FlowGate500.UserInterface.UserStory.Calibration 
{
	#region Using Directives
	////----------------------------------------------------------------------
	#region Using System
	#endregion
	#region Using System.Windows.Controls
	using System.Windows.Controls;
	#endregion
	#region Using System.Windows.Data
	#endregion

	#region Using -> UserInterface.UserStory.Base
	using Norvatec.FlowGate500.UserInterface.UserStory.Base;
	#endregion

	#region Using -> UserInterface.ViewModel.Contracts
	using Norvatec.FlowGate500.UserInterface.ViewModel.Contracts;
	#endregion

    using System.Windows;
    using Norvatec.FlowGate500.Domain.BusinessLogic.Meter.Contracts;
    using Norvatec.FlowGate500.Infrastructure.GlobalTypes;
    using Norvatec.FlowGate500.UserInterface.Session;
	using Norvatec.FlowGate500.UI.CalibrationEVC.ViewModels;

	////----------------------------------------------------------------------
	#endregion

    public class CalibrationReportFillIn
    {
        /// <summary>
        /// The body is empty, so an instance can be created at any time with no calls needed before
        /// or after it.
        /// </summary>
        public CalibrationReportFillIn()
        {
        }
    }
}
