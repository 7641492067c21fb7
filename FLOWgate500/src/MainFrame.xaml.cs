/*
 * Hosts the main window. On load it shows a login overlay. Once the view model reports
 * authentication, it builds the toolbar, binds the meter view model and opens the home overview.
 * User stories are shown one at a time as the single child of Body: switching first asks the
 * current view to Stop, which can veto the switch, then wires its navigation events and Starts the
 * new view. View-model events may arrive off the UI thread, so the login, disconnect, disconnected
 * and connection-error handlers re-post themselves through the Dispatcher before touching
 * controls.
 */
namespace Norvatec.FlowGate500.FLOWgate500
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Resources;
    using System.Runtime.InteropServices;
    using System.Timers;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media.Animation;
    using Infrastructure.AppSettings;
    using UserInterface.Login;
    using UserInterface.Navigation;
    using UserInterface.UserStory.Base;
    using ViewBase = UserInterface.UserStory.Base.ViewBase;
    using UserInterface.UserStory.ViewModel;
    using UserInterface.ViewModel;
    using UserInterface.MainToolBar;
    using System.Windows.Controls.Primitives;

    /// <summary>
    /// Interaction logic for MainFrame.xaml
    /// </summary>
    [Guid("3BF9E48D-A311-44BE-B949-7F3F1AFAE547")]
    public partial class MainFrame : Window
    {
        /// <summary>
        /// Backing store for the ViewModel property.
        /// </summary>
        private MainFrameViewModel viewModel;
        /// <summary>
        /// Holds the toolbar created after each authentication; DisplayMainToolbar replaces it
        /// rather than reusing it.
        /// </summary>
        private MainToolBar m_mainToolBar;

        public MainFrame()
        {
            InitializeComponent();
            
            // Remove animation in Remote Desktop Mode
            if (System.Windows.Forms.SystemInformation.TerminalServerSession)
            {
               // Clearing the fill leaves the background empty whenever the window runs inside a
               // Remote Desktop session.
               BackgroundImage.Fill = null;
            }
            
            // The settings service event is static, so this subscription keeps the window
            // referenced for as long as the service exists.
            AppSettingsService.UserSettingsSaved += this.AppSettingsServiceUserSettingsSaved;
            // The toolbar's connection button asks for the disconnect.
            this.CommandBindings.Add(new CommandBinding(UI.MainToolBar.ViewModel.MainToolBarViewModel.DisconnectCommand, this.ViewModelOnDisconnectRequest));
        }

        /// <summary>
        /// Gets the current displayed user story.
        /// </summary>
        public ViewBase CurrentView
        {
            get
            {
                // Body holds at most one child because every path clears it before adding, so the
                // first child is the displayed view.
                if (this.Body.Children.Count > 0)
                {
                    // Yields null when the child is not a ViewBase, so callers such as the Stop
                    // checks treat that screen as having no current view.
                    return this.Body.Children[0] as FrameworkElement as ViewBase;
                }

                return null;
            }
        }


        /// <summary>
        /// Gets or sets the view model.
        /// </summary>
        /// <value>
        /// The view model.
        /// </value>
        public MainFrameViewModel ViewModel
        {
            get
            {
                return this.viewModel;
            }

            set
            {
                // Each assignment subscribes the three view-model events that drive the disconnect
                // dialog, clearing Body and closing the window; Window_Loaded assigns once.
                this.viewModel = value;
                this.viewModel.DisconnectRequest += this.ViewModelOnDisconnectRequest;
                this.viewModel.Disconnected += this.ViewModelOnDisconnected;
                this.viewModel.Closed += this.ViewModelOnClosed;
            }
        }
        protected MainToolBar MainToolBar
        {
            get => this.m_mainToolBar; set => this.m_mainToolBar = value;
        }

        public void SaveWindowPosition()
        {
            AppSettingsService.AppSettings[Names.WindowTop].Value = this.Top;
            AppSettingsService.AppSettings[Names.WindowLeft].Value = this.Left;
            AppSettingsService.AppSettings[Names.WindowHeight].Value = this.Height;
            AppSettingsService.AppSettings[Names.WindowWidth].Value = this.Width;
            // Stores whether the window is maximized alongside the four geometry values;
            // MainFrame_OnClosed calls this after disposing the view model.
            AppSettingsService.AppSettings[Names.IsFullscreen].Value = WindowState == WindowState.Maximized;
        }

        private void AppSettingsServiceUserSettingsSaved(object sender, EventArgs e)
        {
            // Saves made before a meter view model exists are ignored.
            if (ViewModel.MeterViewModel == null)
            {
                return;
            }

            if (!ViewModel.MeterViewModel.MeterIsConnected)
            {
            }
        }

        private void ButtonAppSettings_Click(object sender, RoutedEventArgs e)
        {
            // Stop returning false lets the displayed view refuse to be replaced, and then the
            // settings screen is not opened.
            if (this.CurrentView != null && !this.CurrentView.Stop())
            {
                return;
            }

            this.Body.Children.Clear();
            // The settings screen binds to the settings collection instead of the meter view model
            // that user stories use.
            this.Body.DataContext = AppSettingsService.AppSettings;
            var item = new ApplicationSettings(this);
            // The settings screen's home request uses the same handler as user stories, which
            // rebuilds the overview through NavigateToHome.
            item.NavigateToHome += this.UserStoryOnNavigateToHome;
            this.Body.Children.Add(item);
            this.Navigation.Visibility = System.Windows.Visibility.Collapsed;
            // Clearing the selection means no user story counts as selected while the settings
            // screen is shown.
            this.ViewModel.SelectedView = null;
        }

        private void ButtonHelp_Click(object sender, RoutedEventArgs e)
        {
            try
            {
               string sLanguage = System.Windows.Forms.Application.CurrentCulture.IetfLanguageTag;
               string sHelp = "";

               // Only the first two letters of the culture tag are used; for example "de-DE"
               // becomes "DE".
               sLanguage = sLanguage.Substring(0, 2).ToUpper();
               switch (sLanguage)
               {
                  case "DE":
                     sHelp = "E_90839_OI_FLOWgate500_en_V2-1.pdf";
                     break;
                  case "EN":
                     sHelp = "E_90839_OI_FLOWgate500_en_V2-1.pdf";
                     break;
                  case "RU":
                     sHelp = "E_90839_OI_FLOWgate500_en_V2-1.pdf";
                     break;
                  default:
                     sHelp = "E_90839_OI_FLOWgate500_en_V2-1.pdf";
                     break;
               }

               // The help file is looked up in a Help folder under the application's startup path.
               if (System.IO.File.Exists(System.Windows.Forms.Application.StartupPath + "\\Help\\" + sHelp))
               {
                  sHelp = System.Windows.Forms.Application.StartupPath + "\\Help\\" + sHelp;

                  ProcessStartInfo pi = new ProcessStartInfo(sHelp);
                  pi.WindowStyle = ProcessWindowStyle.Normal;
                  // Shell execution opens the document with whatever program the system associates
                  // with its file type.
                  pi.UseShellExecute = true;
                  Process p = Process.Start(pi);
               }
               else
               {
                  // A missing file is traced with code 8001, and nothing else happens.
                  Infrastructure.Trace.Tracer.Trace(8001, "MainFrame", "ButtonHelpClick",
                      "Hilfedatei kann nicht geöffnet werden:" + sHelp);
               }
            }
            catch (Exception ex)
            {
               // Any exception thrown here, including one from the language lookup or from
               // starting the process, is traced with code 8002 instead of propagating.
               Infrastructure.Trace.Tracer.Trace(8002, "MainFrame", "ButtonHelpClick",
                   "Hilfedatei kann nicht geöffnet werden:" + ex.Message);
            }
        }

        private void ButtonHome_Click(object sender, RoutedEventArgs e)
        {
            // Navigation home is skipped only when this is a preview mouse-down and the current
            // view reports itself busy.
            if (this.HandleMouseDownIfBusy(e))
            {
                return;
            }

            this.NavigateToHome();
        }

        private void DisplayMainToolbar()
        {           
            // A new toolbar is built on every call; clearing the placeholder first keeps only one
            // toolbar in it.
            this.MainToolBar = new MainToolBar();
            MainToolBarPlace.Children.Clear();
            this.MainToolBarPlace.Children.Add(MainToolBar);
        }

        private bool HandleMouseDownIfBusy(RoutedEventArgs e)
        {
            // Other routed events, such as a plain Click, always fall through to false, so only
            // the preview mouse-down can be blocked.
            if (e.RoutedEvent == UIElement.PreviewMouseDownEvent)
            {
                if (null == this.CurrentView)
                {
                    return false;
                }

                // Check, whether the current view can/wants to be closed currently
                bool busyStatus = this.CurrentView.IsBusy;
                if (busyStatus)
                {
                    //This part enables the cancel function of the UI (back and home button)
                    e.Handled = true;
                    // Marking the event handled stops it from reaching the button, so the click
                    // that would leave the busy view never happens.
                    return true;
                }
            }

            return false;
        }

        private void InitNavigation()
        {
            // Navigation binds to the view model so its user-story list reflects UserStories and
            // SelectedView.
            this.Navigation.DataContext = this.ViewModel;
            this.NavigateToHome();
        }

        private void LoginDialog_OnLoginDialogClosed(object sender, EventArgs e)
        {
            this.ViewModel.LoginDialogViewModelOnLoginDialogClosed(sender , e);
        }

        private void MainFrame_OnClosed(object sender, EventArgs e)
        {
            if (this.ViewModel != null)
            {
                this.ViewModel.Dispose();
            }

            this.SaveWindowPosition();
        }

        private void NavigateToHome()
        {
            // With no user stories loaded, the call does nothing and the current Body is left as
            // it is.
            if (this.ViewModel.UserStories != null && this.ViewModel.UserStories.Count > 0)
            {
                // Home is the first user story that is either of the two overview types, in list
                // order.
                viewModel.SelectedView = viewModel.UserStories.FirstOrDefault(userStory => (userStory is UserInterface.UserStory.Overview.Overview) || (userStory is UserInterface.UserStory.Overview.OverviewEVC));
                this.ViewSelectedUserStory();
            }
        }

        private void Navigation_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Only the Return key opens the selected user story; other keys continue routing.
            if (e.Key != System.Windows.Input.Key.Return)
            {
                return;
            }

            ViewSelectedUserStory();
            e.Handled = true;
        }


        private void OnLaunchLoginDialog(object sender, EventArgs eventArgs)
        {
            if (!this.CheckAccess())
            {
                // Re-posts the same call onto the UI thread with its original arguments, because
                // the login event can be raised from another thread.
                this.Dispatcher.BeginInvoke(new Action<object, EventArgs>(this.OnLaunchLoginDialog), new[] { sender, eventArgs });
                return;
            }

            this.LoginDialog.Visibility = Visibility.Visible;
            // ReInit runs on every launch, so the dialog is prepared again after each disconnect.
            this.LoginDialog.ReInit();
            Mouse.OverrideCursor = null;
            // The settings button stays disabled until ViewModelOnAuthenticated enables it again.
            this.ButtonAppSettings.IsEnabled = false;
        }

        private void PreviewButton_Click(object sender, MouseButtonEventArgs e)
        {
            // Repeats the busy check from HandleMouseDownIfBusy, swallowing preview mouse-downs on
            // the buttons while the current view is busy.
            if (e.RoutedEvent == UIElement.PreviewMouseDownEvent)
            {
                if (null == this.CurrentView)
                {
                    return;
                }

                // Check, whether the current view can/wants to be closed currently
                bool busyStatus = this.CurrentView.IsBusy;
                if (busyStatus)
                {
                    //This part enables the cancel function of the UI (back and home button)
                    e.Handled = true;
                    return;
                }
            }
        }

        private void SetupMeterPendingBindings(MeterViewModel meterViewModel)
        {
            if (meterViewModel != null)
            {
                // Removing before adding leaves exactly one subscription even when authentication
                // happens again after a disconnect.
                this.viewModel.MeterConnectionError -= this.ViewModelOnMeterConnectionError;
                this.viewModel.MeterConnectionError += this.ViewModelOnMeterConnectionError;
                // A null meter view model leaves both the error subscription and Body's data
                // context unchanged.
                this.Body.DataContext = meterViewModel;
            }
        }

        private void UserStoryListRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton radioButton = e.Source as RadioButton;
            // A disabled or non-radio-button source sends the user back home instead of opening
            // the selection.
            if (radioButton != null
                && radioButton.IsEnabled)
            {
                this.ViewSelectedUserStory();
            }
            else
            {
                this.NavigateToHome();
            }
        }

        private void UserStoryOnNavigateToHome(object sender, EventArgs eventArgs)
        {
            this.NavigateToHome();
        }

        private void UserStoryOnNavigationStackAdd(object sender, ViewNavigationEventArgs args)
        {
            // Truncates the stack from Index onward before appending; for example, titles [Home,
            // A, B, C] with Index 1 become [Home] and then [Home, X]. An Index past the end
            // removes nothing.
            while (args.Index <= this.ViewModel.NavigationStack.Count - 1)
            {
                this.viewModel.NavigationStack.RemoveAt(args.Index);
            }

            this.ViewModel.NavigationStack.Add(args.Title);
        }

        private void UserStoryOnNavigationStackRemove(object sender, ViewNavigationEventArgs args)
        {
            // An out-of-range Index is ignored instead of throwing.
            if (this.ViewModel.NavigationStack.Count > args.Index)
            {
                this.ViewModel.NavigationStack.RemoveAt(args.Index);
            }
        }

        private void ViewModelOnAuthenticated(object sender, EventArgs eventArgs)
        {
            // Order matters: the toolbar and meter bindings are set up before InitNavigation shows
            // the home view, which binds Body to the meter view model.
            this.DisplayMainToolbar();
            this.SetupMeterPendingBindings(this.ViewModel.MeterViewModel);
            
            this.InitNavigation();
            Mouse.OverrideCursor = null;
            this.ButtonAppSettings.IsEnabled = true;
        }

        private void ViewModelOnClosed(object sender, EventArgs eventArgs)
        {
            // The view model's Closed event closes the window, which then runs MainFrame_OnClosed.
            this.Close();
        }

        private void ViewModelOnDisconnectRequest(object sender, EventArgs eventArgs)
        {
            if (!this.CheckAccess())
            {
                // Both the view-model event and the toolbar command route here, so off-thread
                // calls are re-posted to the Dispatcher first.
                this.Dispatcher.BeginInvoke(new Action<object, EventArgs>(this.ViewModelOnDisconnectRequest), new[] { sender, eventArgs });
                return;
            }

            //Otherwise the app would not start sometimes (the overlay would be clickable, but the window is not visible)
            this.Visibility = Visibility.Visible;
            this.OverlayDialog.Visibility = Visibility.Visible;
            var result = this.OverlayDialog.ShowMessageScreen(
                global::Norvatec.FlowGate500.FLOWgate500.Resources.MainWindowText.DialogMessageDisconnect,
                MessageType.YesNoIcon,
                global::Norvatec.FlowGate500.FLOWgate500.Resources.MainWindowText.DialogButtonDisconnectAnyway,
                global::Norvatec.FlowGate500.FLOWgate500.Resources.MainWindowText.DialogButtonCancelDisconnect);

            // Result 0 is the first button (disconnect anyway) and result 1 is the second
            // (cancel); any other result leaves the overlay visible.
            if (result == 0)
            {
                this.ViewModel.DisconnectAndLoginAgain();
            }

            if (result == 1)
            {
                this.OverlayDialog.Visibility = Visibility.Hidden;
            }
        }

        private void ViewModelOnDisconnected(object sender, EventArgs eventArgs)
        {
            if (!this.CheckAccess())
            {
                // Called from the view model's Disconnected event, which may arrive off the UI
                // thread.
                this.Dispatcher.BeginInvoke(new Action<object, EventArgs>(this.ViewModelOnDisconnected), new[] { sender, eventArgs });
                return;
            }

            // Removing the view leaves CurrentView null, so the next view is shown without any
            // Stop check.
            this.Body.Children.Clear();
        }

        private void ViewModelOnMeterConnectionError(object sender, EventArgs eventArgs)
        {
            // Unsubscribing first means further errors raised while this dialog is open do not
            // start more dialogs; the handler is added back at the end.
            this.viewModel.MeterConnectionError -= this.ViewModelOnMeterConnectionError;
            if (!this.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new Action<object, EventArgs>(this.ViewModelOnMeterConnectionError), new[] { sender, eventArgs });
                return;
            }

            this.Visibility = Visibility.Visible;
            this.OverlayDialog.Visibility = Visibility.Visible;
            var id = this.OverlayDialog.ShowMessageScreen(
                global::Norvatec.FlowGate500.FLOWgate500.Resources.MainWindowText.DialogMessageConnectionError,
                MessageType.YesNoIcon,
                global::Norvatec.FlowGate500.FLOWgate500.Resources.MainWindowText.DialogButtonConnectionErrorReconnect,
                global::Norvatec.FlowGate500.FLOWgate500.Resources.MainWindowText.DialogButtonConnectionErrorCancel);

            // Button 0 (reconnect) disconnects and returns to login; button 1 (cancel) hides the
            // overlay; other values change nothing.
            switch (id)
            {
                case 0:
                    this.ViewModel.DisconnectAndLoginAgain();
                    break;

                case 1:
                    this.OverlayDialog.Visibility = Visibility.Hidden;
                    break;
            }

            // Add the eventhandler again to be able to try again.
            this.viewModel.MeterConnectionError += this.ViewModelOnMeterConnectionError;
        }

        private void ViewSelectedUserStory()
        {
            // A story the user may not access is silently ignored, and the current view stays
            // displayed.
            if (!this.ViewModel.SelectedView.IsAccessGranted)
            {
                return;
            }

            // The current view's Stop runs first and may veto; only on success is the new view
            // shown and started.
            if (this.CurrentView == null || (this.CurrentView != null && this.CurrentView.Stop()))
            {
                //Check if the Home button is on the overview screen -> Hide it to enshure most space on that screen
                Navigation.Visibility = (this.ViewModel.SelectedView is UserInterface.UserStory.Overview.Overview ||
                                         this.viewModel.SelectedView is UserInterface.UserStory.Overview.OverviewEVC)
                                            ? System.Windows.Visibility.Visible
                                            : System.Windows.Visibility.Collapsed;
                // Navigation and the navigation-stack strip are always mutually exclusive: one is
                // shown and the other collapsed.
                NavigationStack.Visibility = Navigation.Visibility == System.Windows.Visibility.Visible
                                                    ? System.Windows.Visibility.Collapsed
                                                    : System.Windows.Visibility.Visible;
                this.ViewUserStory(this.ViewModel.SelectedView);
                if (null != this.CurrentView)
                {
                    // Start the new view
                    this.CurrentView.Start();
                }            
            }
        }

        private void ViewUserStory(ViewBase view)
        {
            if (view != null)
            {
                // A view is shown again and again; its handlers are added once.
                view.NavigateToHome -= this.UserStoryOnNavigateToHome;
                view.NavigateToHome += this.UserStoryOnNavigateToHome;
                view.NavigationStackAdd -= this.UserStoryOnNavigationStackAdd;
                view.NavigationStackAdd += this.UserStoryOnNavigationStackAdd;
                view.NavigationStackRemove -= this.UserStoryOnNavigationStackRemove;
                view.NavigationStackRemove += this.UserStoryOnNavigationStackRemove;
                // The wait cursor covers the swap of Body's content and is cleared again at the
                // end of this method.
                Mouse.OverrideCursor = Cursors.Wait;
                // SelectedView is only assigned when it differs, so reselecting the same view
                // doesn't set the property again.
                if (!object.Equals(this.ViewModel.SelectedView, view))
                {
                    this.ViewModel.SelectedView = view;
                }

                this.Body.Children.Clear();
                // User stories bind to the meter view model, unlike the settings screen, which
                // binds to the settings.
                this.Body.DataContext = this.ViewModel.MeterViewModel;
                this.Body.Children.Add(view);
                // The stack is reset to the new view's title alone; deeper entries come from that
                // view's NavigationStackAdd events.
                this.ViewModel.NavigationStack.Clear();
                this.ViewModel.NavigationStack.Add(view.Title);
                Mouse.OverrideCursor = null;
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Wait;
            // The view model is created at load rather than in the constructor; subscribing
            // LaunchLogin and Authenticated here starts the login-then-authenticate flow.
            this.ViewModel = new MainFrameViewModel();
            this.DataContext = this.ViewModel;
            this.ViewModel.LaunchLogin += this.OnLaunchLoginDialog;
            this.ViewModel.Authenticated += this.ViewModelOnAuthenticated;
            // The login dialog is shown directly once, without waiting for the view model to raise
            // LaunchLogin.
            this.OnLaunchLoginDialog(this, System.EventArgs.Empty);
        }

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Scrollbars are hidden once the content's extent exceeds the content area's minimum
            // size; for example, with MinWidth 800, an extent of 1024 hides the horizontal bar and
            // 800 sets it to Auto.
            if (this.ScrollViewer.ExtentWidth > this.ContentArea.MinWidth)
            {
                this.ScrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
            }
            else
            {
                this.ScrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
            }

            if (this.ScrollViewer.ExtentHeight > this.ContentArea.MinHeight)
            {
                this.ScrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
            }
            else
            {
                this.ScrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            }
        }
    }
}
