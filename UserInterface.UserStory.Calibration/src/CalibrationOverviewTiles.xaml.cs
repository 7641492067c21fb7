namespace Norvatec.FlowGate500.UserInterface.UserStory.Calibration
{
	#region Using directives.
	// ----------------------------------------------------------------------------
	#region using System;
	using System;
	#endregion

	#region using System.Windows;
	using System.Windows;
	#endregion
	#region using System.Windows.Controls;
	using System.Windows.Controls;
	#endregion
	#region using System.Windows.Input;
	using System.Windows.Input;
	#endregion

	#region using UserInterface.Session
	using Norvatec.FlowGate500.UserInterface.Session;
	#endregion
	#region using UserInterface.UserStory.Base;
	using Norvatec.FlowGate500.UserInterface.UserStory.Base;
	#endregion
	#region using UserInterface.UserStory.Calibration.Resources;
	using Norvatec.FlowGate500.UserInterface.UserStory.Calibration.Resources;
	using Norvatec.FlowGate500.Infrastructure.GlobalTypes;
	using Norvatec.FlowGate500.Domain.Security;
	using System.Collections.Generic;
	using Norvatec.FlowGate500.Domain.BusinessLogic.Meter.Contracts;
	using Norvatec.FlowGate500.UserInterface.ViewModelBase;

	#endregion
	// ----------------------------------------------------------------------------
	#endregion

	/// <summary>
	/// Interaction logic for CalibrationOverviewTiles.xaml
	/// </summary>
	public sealed partial class CalibrationOverviewTiles : IViewModelContainer
	{
		#region Constructor.
		// ----------------------------------------------------------------------------
		/// <summary>
		/// Initializes a new instance of the <see cref="CalibrationOverviewTiles"/> class.
		/// Initializes the visual components of the user story.
		/// </summary>
		public CalibrationOverviewTiles()
		{
			// ----------------------------------------
			userStoryName = "CalibrationTiles";

			// ----------------------------------------
			Title = CalibrationText.TitleCalibration;

			// ----------------------------------------
			AccessGrantedForRoles = new List<UserRole>()
			{
				UserRole.Expert,
				UserRole.Calibrator,
				UserRole.AdvancedOperator,
				UserRole.Operator
			};
			// ----------------------------------------
			InitializeComponent();

			// The toolbar offers only a Close action. Edit controls stay hidden because this
			// screen holds no writable values.
			CommandToolBar toolbar = CalibrationEntryToolBar;

			toolbar.FinishToolBarHeader = CalibrationText.ToolBarHeaderFinish;
            toolbar.FinishFunction1ButtonHeader = CalibrationText.BtnClose;
			toolbar.FinishFunction1 = new RelayCommand((param) => Close(), CanExecuteClose);
			toolbar.FinishFunction1ButtonStyle = (Style)Application.Current.Resources["IconButtonClose"];
			toolbar.ToolbarEditVisibility = System.Windows.Visibility.Hidden;

			// ----------------------------------------
		}
		// ----------------------------------------------------------------------------
		#endregion

		#region Fields.
		// ----------------------------------------------------------------------------
		private readonly string userStoryName;

		/// <summary>
		/// This is the calibration view hosted over the tiles. It is null while the tiles are
		/// shown, and at most one view is hosted at a time.
		/// </summary>
		private FrameworkElement currentUiCalibrationElement;

		// ----------------------------------------------------------------------------
		#endregion

		#region Override ViewBase
		// ----------------------------------------------------------------------------
		/// <summary>
		/// Gets a value indicating whether this instance contains unwritten changes.
		/// Unwitten changes are masked values which where changed and not yet written
		/// to the connected meter.
		/// </summary>
		/// <value>
		///   <c>true</c> if this instance contains unwritten changes; otherwise, <c>false</c>.
		/// </value>
		public override bool ContainsUnwrittenChanges
		{
			// The tile screen holds no masked values, so there is never anything to write back to
			// the meter.
			get { return false; }
		}

		/// <summary>
		/// Gets a value indicating whether this instance contains writable values. Writable values
		/// are masked values, the user can interact with.
		/// </summary>
		/// <value>
		///   <c>true</c> if this instance contains writable values; otherwise, <c>false</c>.
		/// </value>
		public override bool ContainsWritableValues
		{
			// There are no editable values here; editing happens only inside the hosted
			// calibration views.
			get { return false; }
		}

		/// <summary>
		/// Clears the data binding.
		/// </summary>
		public void ClearDataBinding()
		{ }

		/// <summary>
		/// Commits the changes.
		/// </summary>
		public override void CommitChanges()
		{ }

		/// <summary>
		/// Finalizes the data binding.
		/// Activates the data binding operation.
		/// </summary>
		public void FinalizeDataBinding()
		{ }

		// ----------------------------------------------------------------------------
		#endregion

		#region Overriding Methods
		// ----------------------------------------------------------------------------
		/// <summary>
		/// Returns true when the story can be closed.
		/// </summary>
		/// <returns></returns>
		public override bool Stop()
		{
			// This detaches and removes any hosted calibration view before the story closes.
			ShowCalibrationStory(null);

			// Closing is never refused.
			return true;
		} // Stop()
		// ----------------------------------------------------------------------------
		#endregion

		#region Callbacks
		// ----------------------------------------------------------------------------
		/// <summary>
		/// The close me handler of calibration entry ev.
		/// </summary>
		/// <param name="sender">
		/// The sender.
		/// </param>
		/// <param name="e">
		/// The e.
		/// </param>
		private void CalibrationEntryEvcInvokeCloseMe(object sender, EventArgs e)
		{
			// Escape from a hosted view returns to the tiles, or goes home for a meter without a
			// volume corrector. Only here: going home stops this story, and Stop removes the view
			// again, so navigating from ShowCalibrationStory(null) would never end.
			ShowCalibrationStory(null);
			if (!UserSession.ConnectedMeter.IsEVC)
			{
				InvokeNavigateToHome(this, new EventArgs());
			}
		} // CalibrationEntryEvcInvokeCloseMe()
		// ----------------------------------------------------------------------------
		/// <summary>
		/// When returns true the command is enabled.
		/// </summary>
		/// <param name="obj">The parameter object as defined in the command 
		/// binding declarations.</param>
		/// <returns></returns>
		private bool CanExecuteClose(object obj)
		{
			// Close is always enabled.
			return true;
		}
		// ----------------------------------------------------------------------------
		#region ClickAreaMouseEnter(object sender, MouseEventArgs e)
		/// <summary>
		/// Clicks the area mouse enter.
		/// </summary>
		/// <param name="sender">
		/// The sender.
		/// </param>
		/// <param name="e">
		/// The e.
		/// </param>
		private void ClickAreaMouseEnter(object sender, MouseEventArgs e)
		{ }
		#endregion
		// ----------------------------------------------------------------------------
		#region ClickAreaMouseLeave(object sender, MouseEventArgs e)
		/// <summary>
		/// Clicks the area mouse leave.
		/// </summary>
		/// <param name="sender">
		/// The sender.
		/// </param>
		/// <param name="e">
		/// The e.
		/// </param>
		private void ClickAreaMouseLeave(object sender, MouseEventArgs e)
		{ }
		#endregion
		// ----------------------------------------------------------------------------
		#region Close()
		/// <summary>
		/// Close Method
		/// </summary>
		private void Close()
		{
			// The hosted view is detached and its navigation entry popped before leaving, so no
			// Escape handler stays subscribed.
			ShowCalibrationStory(null);
			InvokeNavigateToHome(this, new EventArgs());
		} // Close
		#endregion
		// ----------------------------------------------------------------------------
		#region HandleCalibrationTileClick(object sender, MouseButtonEventArgs e)
		/// <summary>
		/// Handles the calibration tile click.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.Windows.Input.MouseButtonEventArgs"/> instance containing the event data.</param>
		private void HandleCalibrationTileClick(object sender, MouseButtonEventArgs e)
		{
			// Marking the click handled stops it bubbling to the enclosing grids.
			e.Handled = true;

			// Only the first press of a multi-click opens a view, so a double click does not stack
			// a second calibration view.
			if (e.ClickCount == 1)
			{
				// Dispatch uses the x:Name of the click-area grid. Renaming one in the XAML makes
				// its tile silently do nothing, since there is no default case.
				switch ((sender as FrameworkElement).Name)
				{
					case "ClickAreaMeterIdentificationEvent":

						ShowCalibrationStory(new FlowCalibration());
						// Index 1 is the navigation level directly under the tile screen.
						// ShowCalibrationStory(null) removes the same index.
						OnNavigationStackAdd(new ViewNavigationEventArgs { Index = 1, Title = CalibrationText.TitleFlowCalibration });

						break;
					case "ClickAreaPressureIdentificationEvent":
						// The pressure view is hosted the same way as the flow view, one level
						// deep.
						ShowCalibrationStory(new PressureSensorCalibration());
						OnNavigationStackAdd(new ViewNavigationEventArgs { Index = 1, Title = CalibrationText.TitlePressureCalibration });
						break;
					case "ClickAreaTemperatureIdentificationEvent":
						// The temperature view is hosted the same way, one level deep.
						ShowCalibrationStory(new TemperatureSensorCalibration());
						OnNavigationStackAdd(new ViewNavigationEventArgs { Index = 1, Title = CalibrationText.TitleTemperatureCalibration });
						break;
				} // switch
			}
		} // HandleCalibrationTileClick
		#endregion
		// ----------------------------------------------------------------------------
		#region ShowCalibrationStory(FrameworkElement element)
		/// <summary>
		/// Shows the calibration story.
		/// </summary>
		/// <param name="element">The element.</param>
		private void ShowCalibrationStory(FrameworkElement element)
		{
			// Every existing child, including the tile grid, is hidden while a view is shown and
			// made visible again when it is removed. The hosted view is added after this loop, so
			// it is not affected.
			foreach (FrameworkElement child in CalibrationEntryPanel.Children)
			{
				if (element != null)
				{
					child.Visibility = System.Windows.Visibility.Hidden;
				}
				else
				{
					child.Visibility = System.Windows.Visibility.Visible;
				}
			}

			if (element != null)
			{
				// The view is added to the outer grid, so it covers the whole tile area.
				CalibrationEntryPanel.Children.Add(element);

				currentUiCalibrationElement = element;
				currentUiCalibrationElement.Visibility = System.Windows.Visibility.Visible;

				((INavigatingView)currentUiCalibrationElement).Escape += CalibrationEntryEvcInvokeCloseMe;
			}
			else
			{
				// The null check makes repeated Stop, Close or Escape calls harmless: the view is
				// removed and the navigation entry popped only once.
				if (currentUiCalibrationElement != null)
				{
					currentUiCalibrationElement.Visibility = System.Windows.Visibility.Hidden;
					CalibrationEntryPanel.Children.Remove(currentUiCalibrationElement);
					((INavigatingView)currentUiCalibrationElement).Escape -= CalibrationEntryEvcInvokeCloseMe;
					currentUiCalibrationElement = null;
					OnNavigationStackRemove(new ViewNavigationEventArgs { Index = 1 });
				}
			}
		} // ShowCalibrationStory(FrameworkElement element)
		#endregion
		// ----------------------------------------------------------------------------
		#region UserStoryLoaded(object sender, RoutedEventArgs e)
		/// <summary>
		/// Handles the Loaded event of the UserStory control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
		private void UserStoryLoaded(object sender, RoutedEventArgs e)
		{
			// Meters without a volume corrector hide the pressure and temperature tiles and open
			// flow calibration directly.
			if (!UserSession.IsEvcMeter)
			{
				PressureCalibrationTile.Visibility = System.Windows.Visibility.Hidden;
				ClickAreaPressureIdentificationEvent.Visibility = System.Windows.Visibility.Hidden;

				TemperatureCalibrationTile.Visibility = System.Windows.Visibility.Hidden;
				ClickAreaTemperatureIdentificationEvent.Visibility = System.Windows.Visibility.Hidden;
                // The flow view is added on load, so the tile grid is never seen for these meters.
                ShowCalibrationStory(new FlowCalibration());
				OnNavigationStackAdd(new ViewNavigationEventArgs { Index = 1, Title = CalibrationText.TitleFlowCalibration });
			}
			else
			{
				// Convert.ToInt16 throws if the sensor type value is null or not numeric.
				IValueInfoSet pressureIvs = UserSession.ConnectedMeter.GetPressureSensorType();
				// For pressure sensor type 3, both the pressure and temperature tiles are disabled
				// rather than hidden. Their click areas are hidden so that clicks cannot open
				// them.
				if (3 == Convert.ToInt16(pressureIvs.Value))
				{
					PressureCalibrationTile.IsEnabled = false;
					ClickAreaPressureIdentificationEvent.Visibility = System.Windows.Visibility.Hidden;

					TemperatureCalibrationTile.IsEnabled = false;
					ClickAreaTemperatureIdentificationEvent.Visibility = System.Windows.Visibility.Hidden;
				}
			}
		}
		#endregion
		// ----------------------------------------------------------------------------
		#endregion
    } // UserStory
}
