/*
 * Combines four settings sub-views (display, date and time, user management, power management)
 * into one child editor for the parameter-change screen. Each state flag is true when any sub-view
 * reports it, and CommitChanges passes to all four in turn. The Loaded handler starts data binding
 * on the view model and every sub-view under the fixed name "SystemSettings", then finalizes it;
 * the Unloaded handler clears the view model's binding.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Norvatec.FlowGate500.UserInterface.UserStory.Contracts;
using Norvatec.FlowGate500.Domain.Frontend.I18n;
using Norvatec.FlowGate500.Infrastructure.Trace;
using System.Collections.Generic;
using Norvatec.FlowGate500.Domain.Security;

namespace Norvatec.FlowGate500.UserInterface.UserStory.ParameterChange
{
    /// <summary>
    /// Interaction logic for SystemSettings.xaml
    /// </summary>
    public partial class SystemSettings : UserControl, IView
    {
        #region Constructors

        public SystemSettings()
        {
            InitializeComponent();
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Static, so all instances share one converter, and the setter replaces it for every
        /// instance.
        /// </summary>
        public static IValueConverter TranslatedTextConverter
        {
            get { return textConverter; }
            set { textConverter = value; }
        }

        public IEnumerable<UserRole> AccessGrantedForRoles { get; set; }

        public bool ContainsUnwrittenChanges
        {
            get
            {
                return SystemSettingsDisplayView.ContainsUnwrittenChanges ||
                    SystemSettingsDateTimeView.ContainsUnwrittenChanges ||
                    SystemSettingsUserManagement.ContainsUnwrittenChanges ||
                    SystemSettingsPowerManagement.ContainsUnwrittenChanges;
            }
        }

        public bool ContainsWritableValues
        {
            get
            {
                return SystemSettingsDisplayView.ContainsWritableValues ||
                    SystemSettingsDateTimeView.ContainsWritableValues ||
                    SystemSettingsUserManagement.ContainsWritableValues ||
                    SystemSettingsPowerManagement.ContainsWritableValues;
            }
        }

        public bool HasValidationErrors
        {
            get
            {
                return SystemSettingsDisplayView.HasValidationErrors ||
                    SystemSettingsDateTimeView.HasValidationErrors ||
                    SystemSettingsUserManagement.HasValidationErrors ||
                    SystemSettingsPowerManagement.HasValidationErrors;
            }
        }

        public bool IsAccessGranted { get; private set; }

        public bool RequiresRestart
        {
            get
            {
                return SystemSettingsDisplayView.RequiresRestart ||
                    SystemSettingsDateTimeView.RequiresRestart ||
                    SystemSettingsUserManagement.RequiresRestart ||
                    SystemSettingsPowerManagement.RequiresRestart;
            }
        }

        public string Title { get; set; }

        public string UserStoryName { get; set; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Commits every sub-view, whether or not it reports changes: display, date and time, user
        /// management, then power management.
        /// </summary>
        public void CommitChanges()
        {
            SystemSettingsDisplayView.CommitChanges();
            SystemSettingsDateTimeView.CommitChanges();
            SystemSettingsUserManagement.CommitChanges();
            SystemSettingsPowerManagement.CommitChanges();
        }

        /// <summary>
        /// Needs no start-up work and always reports true.
        /// </summary>
        public bool Start()
        {
            return true;
        }

        /// <summary>
        /// Binds only the view model, under the caller's name; the private overload used on load
        /// also binds the sub-views under "SystemSettings".
        /// </summary>
        public void StartDataBinding(string userStoryName)
        {
            ViewModel.StartDataBinding(userStoryName);
        }

        /// <summary>
        /// Always returns false; ParameterChange.Close ignores the result of Stop.
        /// </summary>
        public bool Stop()
        {
            return false;
        }

        public void UserStoryLoaded(object sender, RoutedEventArgs e)
        {
            // Binding is started on all parts before the view model finalizes it.
            StartDataBinding();
            ViewModel.FinalizeDataBinding();
        }

        private void StartDataBinding()
        {
            ViewModel.StartDataBinding(userStoryName);
            SystemSettingsDateTimeView.StartDataBinding(userStoryName);
            SystemSettingsDisplayView.StartDataBinding(userStoryName);
            SystemSettingsUserManagement.StartDataBinding(userStoryName);
            SystemSettingsPowerManagement.StartDataBinding(userStoryName);
        }

        private void UserStoryUnloaded(object sender, RoutedEventArgs e)
        {
            ViewModel.ClearDataBinding();
        }

        #endregion Methods

        #region Fields

        /// <summary>
        /// Translates text through the ParameterChangeText resource set and is built once, when the
        /// class is first used.
        /// </summary>
        private static IValueConverter textConverter = new TranslatingTextConverter { Translator = new TextTranslator(I18N.GetResourceManager("Resources.ParameterChangeText")) };
        private readonly string userStoryName = "SystemSettings";

        #endregion Fields
    }
}
