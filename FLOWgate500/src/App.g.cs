#pragma warning disable 1591

namespace Norvatec.FlowGate500.FLOWgate500 {
    using System;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Automation;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Documents;
    using System.Windows.Ink;
    using System.Windows.Markup;
    using System.Windows.Media.Animation;
    using System.Windows.Media.Effects;
    using System.Windows.Media.Media3D;
    using System.Windows.Media.TextFormatting;
    
    
    /// <summary>
    /// App
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
    public class App : System.Windows.Application {

        private bool _contentLoaded;

        public static void ShutdownApplication() {
            Norvatec.FlowGate500.Infrastructure.AppSettings.AppSettingsService.Dispose();
            Norvatec.FlowGate500.Infrastructure.AppSettings.ApplicationSettingsService.StoreApplicationSettings();
            Environment.Exit(0);
        }

        private static void SetXamlLanguage(string language) {
            FrameworkElement.LanguageProperty.OverrideMetadata(typeof(FrameworkElement), new FrameworkPropertyMetadata(XmlLanguage.GetLanguage(language)));
        }

        private void AppDispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e) {
            Norvatec.FlowGate500.Infrastructure.Trace.Tracer.Trace(Norvatec.FlowGate500.Infrastructure.GlobalTypes.Types.Trace.LogType.Error, "App", "AppDispatcherUnhandledException", e.Exception.Message);

            String excptstr = e.Exception.Message + Environment.NewLine + e.Exception.StackTrace;

            e.Handled = true;
        }

        private void AppExit(object sender, ExitEventArgs e) {
            return;
        }

        private void AppStartup(object sender, StartupEventArgs e) {

            var tl = new System.Diagnostics.TextWriterTraceListener(Norvatec.FlowGate500.Infrastructure.AppSettings.AppSettingsService.UserAppDataPath + "ErrorListenerFlowGate500.log");
            System.Diagnostics.Trace.IndentSize = 1;
            System.Diagnostics.Trace.AutoFlush = true;
            System.Diagnostics.Trace.Listeners.Add(tl);

            Norvatec.FlowGate500.Infrastructure.AppSettings.ApplicationSettingsService.Init();
            Norvatec.FlowGate500.Infrastructure.AppSettings.AppSettingsService.Init();
            Norvatec.FlowGate500.Infrastructure.StorageService.FileStorageService.Init();

            ApplyCultureSettings();

            // Create main application window
            MainWindow = new MainFrame();
            MainWindow.Closed += MainWindowOnClosed;

            ApplyMainWindowSettings();

            MainWindow.Show();
        }

        private void ApplyCultureSettings() {
            var cult = System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag;
            var uiCult = Norvatec.FlowGate500.Domain.Frontend.I18n.I18N.GetUserLanguage();

            Norvatec.FlowGate500.Infrastructure.AppSettings.AppSettingsService.AppSettings[Norvatec.FlowGate500.Infrastructure.AppSettings.Names.Language].Value = uiCult;

            System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.CreateSpecificCulture(cult);
            System.Threading.Thread.CurrentThread.CurrentUICulture = System.Globalization.CultureInfo.CreateSpecificCulture(uiCult);

            SetXamlLanguage(cult);
        }

        private void ApplyMainWindowSettings() {
            var isMaximized = System.Convert.ToBoolean(Norvatec.FlowGate500.Infrastructure.AppSettings.AppSettingsService.AppSettings[Norvatec.FlowGate500.Infrastructure.AppSettings.Names.IsFullscreen].Value);

            if(isMaximized) {
                MainWindow.WindowState = WindowState.Maximized;
            } else {
                MainWindow.WindowState = WindowState.Normal;
                MainWindow.WindowStartupLocation = WindowStartupLocation.Manual;

                var top = System.Convert.ToDouble(Norvatec.FlowGate500.Infrastructure.AppSettings.AppSettingsService.AppSettings[Norvatec.FlowGate500.Infrastructure.AppSettings.Names.WindowTop].Value);
                var left = System.Convert.ToDouble(Norvatec.FlowGate500.Infrastructure.AppSettings.AppSettingsService.AppSettings[Norvatec.FlowGate500.Infrastructure.AppSettings.Names.WindowLeft].Value);
                var width = System.Convert.ToDouble(Norvatec.FlowGate500.Infrastructure.AppSettings.AppSettingsService.AppSettings[Norvatec.FlowGate500.Infrastructure.AppSettings.Names.WindowWidth].Value);
                var height = System.Convert.ToDouble(Norvatec.FlowGate500.Infrastructure.AppSettings.AppSettingsService.AppSettings[Norvatec.FlowGate500.Infrastructure.AppSettings.Names.WindowHeight].Value);

                if(top > (SystemParameters.PrimaryScreenHeight - height) || top < 0) {
                    top = 0;
                }

                if(left > (SystemParameters.PrimaryScreenWidth - width) || left < 0) {
                    left = 0;
                }

                if((int)top == 0) {
                    top = System.Windows.SystemParameters.WorkArea.TopLeft.Y;
                }

                if((int)left == 0) {
                    left = System.Windows.SystemParameters.WorkArea.Left;
                }

                if(width > SystemParameters.PrimaryScreenWidth) {
                    width = System.Windows.SystemParameters.WorkArea.Width - 16;
                }

                if(height > SystemParameters.PrimaryScreenHeight) {
                    height = System.Windows.SystemParameters.WorkArea.Height - 28;
                }

                MainWindow.Left = left;
                MainWindow.Top = top;
                MainWindow.Width = width;
                MainWindow.Height = height;
            }
        }

        private void MainWindowOnClosed(object sender, EventArgs eventArgs) {
            ShutdownApplication();
        }
        
        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            
            #line 1 "..\..\App.xaml"
            this.Startup += new System.Windows.StartupEventHandler(this.AppStartup);
            
            #line default
            #line hidden
            
            #line 1 "..\..\App.xaml"
            this.DispatcherUnhandledException += new System.Windows.Threading.DispatcherUnhandledExceptionEventHandler(this.AppDispatcherUnhandledException);
            
            #line default
            #line hidden
            
            #line 1 "..\..\App.xaml"
            this.Exit += new System.Windows.ExitEventHandler(this.AppExit);
            
            #line default
            #line hidden
            System.Uri resourceLocater = new System.Uri("/FLOWgate500;component/app.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\App.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        /// <summary>
        /// Application Entry Point.
        /// </summary>
        [System.STAThreadAttribute()]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public static void Main() {
            FLOWgate500.App app = new FLOWgate500.App();
            app.InitializeComponent();
            app.Run();
        }
    }
}

#pragma warning restore 1591
