/*
 * Combines the alarm settings view model with an embedded EVC view so that commit, change checks,
 * validation and data binding each cover both parts. On Loaded, binding is started for the view
 * model and the EVC view under "AlarmSettings" before the view model is finalized; on Unloaded
 * only the view model's binding is cleared.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using Norvatec.FlowGate500.UserInterface.UserStory.Base;
using Norvatec.FlowGate500.UserInterface.UserStory.ParameterChange.Resources;
using ViewModel = Norvatec.FlowGate500.UI.ParameterModification.ViewModels.AlarmSettingsViewModel;

namespace Norvatec.FlowGate500.UserInterface.UserStory.ParameterChange
{
	/// <summary>
	/// Interaction logic for AlarmSettings.xaml
	/// </summary>
	[SuppressMessage("byMeasure", "SimplifyCode", Justification="Some lines of code cannot be omitted due to xaml")]
	public partial class AlarmSettings 
	{
		public AlarmSettings()
		{
			this.InitializeComponent();
			this.Title = ParameterChangeText.TileHeaderAlarmSettings;
			this.UserStoryName = "AlarmSettings";
			// Hands the typed view model generated from the XAML to the base class property, so
			// the base class methods called below work on it.
			base.ViewModel = this.ViewModel;
		}

		public override void CommitChanges()
		{
			base.CommitChanges();
			this.AlarmSettingsEVCView.CommitChanges();
		}

		public override bool ContainsUnwrittenChanges
		{
			get
			{
				// The view counts as changed if either the view model or the embedded EVC view has
				// unwritten changes.
				return this.ViewModel.ContainsUnwrittenChanges ||
				       this.AlarmSettingsEVCView.ContainsUnwrittenChanges;
			}
		}

		public override bool ContainsWritableValues
		{
			get
			{
				return this.ViewModel.ContainsWritableValues ||
				       this.AlarmSettingsEVCView.ContainsWritableValues;
			}
		}

		public override bool HasValidationErrors
		{
			get
			{
				// The view is invalid if Validator rejects this view or the embedded EVC view
				// reports its own errors.
				return !Validator.IsValid(this) || 
				       this.AlarmSettingsEVCView.HasValidationErrors;
			}
		}

		public override void StartDataBinding(string userStoryName)
		{
			base.StartDataBinding(userStoryName);
			this.AlarmSettingsEVCView.StartDataBinding(userStoryName);
		}

		private void AlarmSettings_OnLoaded(object sender, RoutedEventArgs e)
		{
			// Starts the view model and the embedded EVC viewer under this view's name.
			this.StartDataBinding(this.UserStoryName);
			// Finalizing comes after binding has been started on both parts.
			this.ViewModel.FinalizeDataBinding();
		}

		private void AlarmSettings_OnUnloaded(object sender, RoutedEventArgs e)
		{
			// The embedded EVC view's binding is not cleared here.
			this.ViewModel.ClearDataBinding();
		}



	}
}
