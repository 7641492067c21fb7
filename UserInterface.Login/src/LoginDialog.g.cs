namespace Norvatec.FlowGate500.UserInterface.Login {
    using Norvatec.FlowGate500.Domain.BusinessLogic.Meter.Contracts;
    using Norvatec.FlowGate500.Domain.Frontend.I18n;
    using Norvatec.FlowGate500.UI.Login.ViewModel;
    using Norvatec.FlowGate500.UserInterface.Login.Annotations;
    using Norvatec.FlowGate500.UserInterface.Session;
    using System;
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Markup;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    
    
    /// <summary>
    /// LoginDialog
    /// </summary>
    [GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
    public class LoginDialog : System.Windows.Controls.UserControl, System.ComponentModel.INotifyPropertyChanged, System.Windows.Markup.IComponentConnector {
        
        private static readonly Norvatec.FlowGate500.Domain.Frontend.I18n.ExtendedResourceManager ResourceManager;
        
        private static readonly Norvatec.FlowGate500.Domain.Frontend.I18n.TextTranslator Translator;
        
        private static object enterDownLock;
        
        private bool cancelConnectPossible;
        
        private bool connectPossible;
        
        private bool handlingKeyDown;
        
        private System.Windows.Media.Brush originalBorderBrushTextPassword;
        
        private System.EventHandler LoginDialogClosed1;
        
        private System.ComponentModel.PropertyChangedEventHandler PropertyChanged1;
        
        internal Norvatec.FlowGate500.UserInterface.Login.LoginDialog LoginDialogView;
        
        internal Norvatec.FlowGate500.UI.Login.ViewModel.LoginDialogViewModel ViewModel;
        
        internal System.Windows.Controls.Grid LoginSplash;
        
        internal System.Windows.Controls.Grid GridLoginInput;
        
        internal System.Windows.Controls.TextBlock ErrorMessage;
        
        internal System.Windows.Controls.ComboBox CboPortName;
        
        internal System.Windows.Controls.Button ButtonCancelConnect;
        
        internal System.Windows.Controls.Button ButtonConnect;
        
        internal System.Windows.Controls.Grid GridLoginInput2;
        
        internal System.Windows.Controls.StackPanel ConnectedDevice;
        
        internal System.Windows.Controls.ComboBox CboUserGroup;
        
        internal System.Windows.Controls.PasswordBox TextPassword;
        
        internal System.Windows.Controls.CheckBox RememberPassword;
        
        internal System.Windows.Controls.Button ButtonCancel;
        
        internal System.Windows.Controls.Button ButtonLogin;
        
        private bool _contentLoaded;

        static LoginDialog() {
            ResourceManager = I18N.GetResourceManager("Resources.LoginText");
            Translator = new TextTranslator(ResourceManager);
            enterDownLock = new object();
            TranslatedEnumDescriptionConverter = new TranslatingEnumDescriptionConverter {
                        Translator = Translator};
        }
        
        public LoginDialog() {
            this.InitializeComponent();
            this.IsVisibleChanged += new DependencyPropertyChangedEventHandler(this.LoginControl_IsVisibleChanged);
        }
        
        /// <summary>
        /// Getter und Setter für das Ereignis LoginDialogClosed
        /// </summary>
        public event System.EventHandler LoginDialogClosed {
            add {
                System.EventHandler handler = this.LoginDialogClosed1;
                System.EventHandler handler2;
                do {
                    handler2 = handler;
                    System.EventHandler handler3 = ((System.EventHandler)(System.Delegate.Combine(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.LoginDialogClosed1, handler3, handler2);
                }
                while ((handler != handler2));
            }
            remove {
                System.EventHandler handler = this.LoginDialogClosed1;
                System.EventHandler handler2;
                do {
                    handler2 = handler;
                    System.EventHandler handler3 = ((System.EventHandler)(System.Delegate.Remove(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.LoginDialogClosed1, handler3, handler2);
                }
                while ((handler != handler2));
            }
        }
        
        /// <summary>
        /// Getter und Setter für das Ereignis PropertyChanged
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged {
            add {
                System.ComponentModel.PropertyChangedEventHandler handler = this.PropertyChanged1;
                System.ComponentModel.PropertyChangedEventHandler handler2;
                do {
                    handler2 = handler;
                    System.ComponentModel.PropertyChangedEventHandler handler3 = ((System.ComponentModel.PropertyChangedEventHandler)(System.Delegate.Combine(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.PropertyChanged1, handler3, handler2);
                }
                while ((handler != handler2));
            }
            remove {
                System.ComponentModel.PropertyChangedEventHandler handler = this.PropertyChanged1;
                System.ComponentModel.PropertyChangedEventHandler handler2;
                do {
                    handler2 = handler;
                    System.ComponentModel.PropertyChangedEventHandler handler3 = ((System.ComponentModel.PropertyChangedEventHandler)(System.Delegate.Remove(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.PropertyChanged1, handler3, handler2);
                }
                while ((handler != handler2));
            }
        }
        
        public static System.Windows.Data.IValueConverter TranslatedEnumDescriptionConverter {
            get;
            set;
        }
        
        public bool CancelConnectPossible {
            get {
                return this.cancelConnectPossible;
            }
            set {
                this.cancelConnectPossible = value;
                this.OnPropertyChanged("CancelConnectPossible");
            }
        }
        
        public bool ConnectPossible {
            get {
                return this.connectPossible;
            }
            set {
                this.connectPossible = value;
                this.OnPropertyChanged("ConnectPossible");
            }
        }
        
        public bool LoginPossible {
            get {
                return this.ViewModel.CanExecuteLogin(null);
            }
        }
        
        /// <summary>
        /// Diese Methode sollte aufgerufen werden, wenn meine Komponente wieder aktiviert wurde.
        /// </summary>
        public void ReInit() {
            this.ViewModel.RefreshPortNames();
            this.ActivateConnectDialog();
        }
        
        protected virtual void OnLoginDialogClosed() {
            System.EventHandler handler = this.LoginDialogClosed1;
            if ((handler != null)) {
                handler(this, System.EventArgs.Empty);
            }
            System.Windows.Input.Mouse.OverrideCursor = null;
            this.GridLoginInput2.Visibility = System.Windows.Visibility.Hidden;
            this.ActivateConnectDialog();
        }
        
        [NotifyPropertyChangedInvocator()]
        protected virtual void OnPropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler handler = this.PropertyChanged1;
            if ((handler != null)) {
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
        
        private void ActivateConnectDialog() {
            this.CboPortName.IsEnabled = true;
            this.ConnectPossible = true;
            this.ConnectedDevice.Visibility = System.Windows.Visibility.Hidden;
            this.CancelConnectPossible = true;
            System.Windows.Input.FocusManager.SetFocusedElement(this, this.CboPortName);
            System.Windows.Input.Keyboard.Focus(this.CboPortName);
        }
        
        private void ButtonCancelConnectExecuted(object sender, System.Windows.RoutedEventArgs e) {
            this.ViewModel.CancelConnectToMeter();
        }
        
        private void ButtonCancelLoginCanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e) {
            e.CanExecute = true;
        }
        
        private void ButtonCancelLoginExecuted(object sender, System.Windows.RoutedEventArgs e) {
            this.GridLoginInput2.Visibility = System.Windows.Visibility.Hidden;
            this.TextPassword.Clear();
            if ((this.originalBorderBrushTextPassword != null)) {
                this.TextPassword.BorderBrush = this.originalBorderBrushTextPassword;
                this.TextPassword.ToolTip = null;
            }
            this.ErrorMessage.Text = string.Empty;
            ((FrameworkElement)(this.TextPassword.Template.FindName("ErrorImage", this.TextPassword))).Visibility = System.Windows.Visibility.Hidden;
            this.ViewModel.RefreshPortNames();
            this.ActivateConnectDialog();
        }
        
        private void ButtonConnectExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e) {
            if ((UserSession.ConnectedMeter == null)) {
                this.DeactivateConnectDialog();
                System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
                bool useFallbackBaudRate = ((System.Windows.Input.Keyboard.Modifiers & System.Windows.Input.ModifierKeys.Alt) 
                            == System.Windows.Input.ModifierKeys.Alt);
                this.ViewModel.ConnectToMeter(useFallbackBaudRate);
                this.CancelConnectPossible = true;
            }
        }
        
        private void ButtonLoginExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e) {
            this.ViewModel.ExecutedLogin(e);
        }
        
        private void CboUserGroup_OnSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e) {
            this.OnPropertyChanged("LoginPossible");
        }
        
        private void DeactivateConnectDialog() {
            this.CboPortName.IsEnabled = false;
            this.ConnectPossible = false;
            this.ConnectedDevice.Visibility = System.Windows.Visibility.Visible;
            System.Windows.Data.BindingExpression selectedValueBinding = this.CboPortName.GetBindingExpression(System.Windows.Controls.Primitives.Selector.SelectedValueProperty);
            if ((selectedValueBinding != null)) {
                System.Windows.Controls.Validation.ClearInvalid(selectedValueBinding);
            }
        }
        
        private void DisplayAccessDenied(ConnectionResult connectionResult) {
            this.TextPassword.Clear();
            this.TextPassword.Focus();
            System.Windows.Input.Mouse.OverrideCursor = null;
            if ((this.originalBorderBrushTextPassword == null)) {
                this.originalBorderBrushTextPassword = this.TextPassword.BorderBrush;
            }
            this.TextPassword.BorderBrush = System.Windows.Media.Brushes.Red;
            this.TextPassword.ToolTip = new System.Windows.Controls.ToolTip {
                        Content = TranslatedEnumDescriptionConverter.Convert(connectionResult, typeof(string), null, null)};
            ((FrameworkElement)(this.TextPassword.Template.FindName("ErrorImage", this.TextPassword))).Visibility = System.Windows.Visibility.Visible;
        }
        
        private void DisplayAccessGranted() {
            this.TextPassword.Clear();
            this.Visibility = System.Windows.Visibility.Collapsed;
            if ((this.originalBorderBrushTextPassword != null)) {
                this.TextPassword.BorderBrush = this.originalBorderBrushTextPassword;
            }
            this.TextPassword.ToolTip = null;
            ((FrameworkElement)(this.TextPassword.Template.FindName("ErrorImage", this.TextPassword))).Visibility = System.Windows.Visibility.Collapsed;
            this.OnLoginDialogClosed();
        }
        
        private void DisplayConnectFailed(ConnectionResult connectionResult) {
            this.GridLoginInput2.Visibility = System.Windows.Visibility.Hidden;
            System.Windows.Input.Mouse.OverrideCursor = null;
            this.ViewModel.RefreshPortNames();
            this.ErrorMessage.Text = TranslatedEnumDescriptionConverter.Convert(connectionResult, typeof(string), null, null).ToString();
            this.ViewModel.RefreshPortNames();
            this.ActivateConnectDialog();
        }
        
        private void DisplayConnectSuccessful() {
            this.GridLoginInput2.Visibility = System.Windows.Visibility.Visible;
            System.Windows.Input.Mouse.OverrideCursor = null;
            this.DeactivateConnectDialog();
            this.CancelConnectPossible = false;
            if (!string.IsNullOrEmpty(this.ViewModel.Password)) {
                this.TextPassword.Password = this.ViewModel.Password;
            }
            this.OnPropertyChanged("LoginPossible");
            System.Windows.Input.FocusManager.SetFocusedElement(this, this.TextPassword);
            System.Windows.Input.Keyboard.Focus(this.TextPassword);
            this.CboUserGroup.SelectionChanged -= new System.Windows.Controls.SelectionChangedEventHandler(this.CboUserGroup_OnSelectionChanged);
            this.CboUserGroup.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.CboUserGroup_OnSelectionChanged);
            this.ErrorMessage.Text = "";
        }
        
        private void HandleConnectResponse(object sender, ConnectResponseArgs connectResponseArgs) {
            if (connectResponseArgs.IsConnectSuccessful) {
                this.DisplayConnectSuccessful();
            }
            else {
                this.DisplayConnectFailed(connectResponseArgs.ConnectionResult);
            }
        }
        
        private void HandleLoginResponse(object sender, LoginResponseArgs loginResponseArgs) {
            if (loginResponseArgs.IsAccessGranted) {
                this.DisplayAccessGranted();
            }
            else {
                this.DisplayAccessDenied(loginResponseArgs.ConnectionResult);
            }
            this.OnPropertyChanged("LoginPossible");
        }
        
        private void LoginControl_IsVisibleChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e) {
            if ((bool)e.NewValue) {
                this.Dispatcher.BeginInvoke(
                    System.Windows.Threading.DispatcherPriority.ContextIdle, new Action(
                        () => {
                            System.Windows.Input.FocusManager.SetFocusedElement(this, this.CboPortName);
                            System.Windows.Input.Keyboard.Focus(this.CboPortName);
                        }));
            }
        }
        
        private void OnEnterKeyDownLogin(object sender, System.Windows.Input.KeyEventArgs e) {
			
            // Ignore new events as long as the handling is not complete
            bool lockTaken = false;
            try {
                System.Threading.Monitor.Enter(enterDownLock, ref lockTaken);
                if (!this.handlingKeyDown) {
                    handlingKeyDown = true;
                    if (e.Key == Key.Return) {
                        if (this.ConnectPossible) {
                            this.ButtonConnectExecuted(null, null);
                        } else if (this.LoginPossible) {
                            this.ButtonLoginExecuted(null, null);
                        }
                    }
                    this.handlingKeyDown = false;
                }
            }
            
            finally {
                if (lockTaken) System.Threading.Monitor.Exit(enterDownLock);
            }
        }
        
        private void OnLoaded(object sender, System.Windows.RoutedEventArgs e) {
            this.ViewModel.LoginResponse += new  System.EventHandler  <LoginResponseArgs> (this.HandleLoginResponse);
            this.ViewModel.ConnectResponse += new  System.EventHandler  <ConnectResponseArgs> (this.HandleConnectResponse);
            #region Ansicht Start 
            this.GridLoginInput2.Visibility = System.Windows.Visibility.Hidden;
            this.ConnectPossible = true;
            this.CancelConnectPossible = true;
            this.ViewModel.LoginDialogClosed += new System.EventHandler(this.ViewModelOnLoginDialogClosed);
            this.ViewModel.RefreshPortNames();
            this.OnPropertyChanged("LoginPossible");
            System.Windows.Input.Keyboard.Focus(this.CboPortName);
            System.Windows.Input.FocusManager.SetFocusedElement(this, this.CboPortName);
            #endregion
        }
        
        private void TextPassword_OnPasswordChanged(object sender, System.Windows.RoutedEventArgs e) {
            this.ViewModel.Password = ((System.Windows.Controls.PasswordBox)(e.Source)).Password;
            this.OnPropertyChanged("LoginPossible");
        }
        
        private void ViewModelOnLoginDialogClosed(object sender, System.EventArgs eventArgs) {
            this.OnLoginDialogClosed();
        }
        
        /// <summary>
        /// InitializeComponent
        /// </summary>
        [DebuggerNonUserCode()]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/UserInterface.Login;component/logindialog.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\LoginDialog.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            this.LoginDialogView = ((Norvatec.FlowGate500.UserInterface.Login.LoginDialog)(target));
            
            #line 74 "..\..\LoginDialog.xaml"
            this.LoginDialogView.KeyDown += new System.Windows.Input.KeyEventHandler(this.OnEnterKeyDownLogin);
            
            #line default
            #line hidden
            
            #line 151 "..\..\LoginDialog.xaml"
            this.LoginDialogView.Loaded += new System.Windows.RoutedEventHandler(this.OnLoaded);
            
            #line default
            #line hidden
            return;
            case 2:
            this.ViewModel = ((Norvatec.FlowGate500.UI.Login.ViewModel.LoginDialogViewModel)(target));
            return;
            case 3:
            
            #line 73 "..\..\LoginDialog.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.ButtonCancelConnectExecuted);
            
            #line default
            #line hidden
            return;
            case 4:
            
            #line 73 "..\..\LoginDialog.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.ButtonCancelLoginCanExecute);
            
            #line default
            #line hidden
            
            #line 73 "..\..\LoginDialog.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.ButtonCancelLoginExecuted);
            
            #line default
            #line hidden
            return;
            case 5:
            
            #line 73 "..\..\LoginDialog.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.ButtonLoginExecuted);
            
            #line default
            #line hidden
            return;
            case 6:
            
            #line 73 "..\..\LoginDialog.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.ButtonConnectExecuted);
            
            #line default
            #line hidden
            return;
            case 7:
            this.LoginSplash = ((System.Windows.Controls.Grid)(target));
            return;
            case 8:
            this.GridLoginInput = ((System.Windows.Controls.Grid)(target));
            return;
            case 9:
            this.ErrorMessage = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 10:
            this.CboPortName = ((System.Windows.Controls.ComboBox)(target));
            return;
            case 11:
            this.ButtonCancelConnect = ((System.Windows.Controls.Button)(target));
            return;
            case 12:
            this.ButtonConnect = ((System.Windows.Controls.Button)(target));
            return;
            case 13:
            this.GridLoginInput2 = ((System.Windows.Controls.Grid)(target));
            return;
            case 14:
            this.ConnectedDevice = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 15:
            this.CboUserGroup = ((System.Windows.Controls.ComboBox)(target));
            return;
            case 16:
            this.TextPassword = ((System.Windows.Controls.PasswordBox)(target));
            
            #line 129 "..\..\LoginDialog.xaml"
            this.TextPassword.PasswordChanged += new System.Windows.RoutedEventHandler(this.TextPassword_OnPasswordChanged);
            
            #line default
            #line hidden
            return;
            case 17:
            this.RememberPassword = ((System.Windows.Controls.CheckBox)(target));
            return;
            case 18:
            this.ButtonCancel = ((System.Windows.Controls.Button)(target));
            return;
            case 19:
            this.ButtonLogin = ((System.Windows.Controls.Button)(target));
            return;
            default:
            this._contentLoaded = true;
            return;
            }
        }
    }
}

namespace Norvatec.FlowGate500.UserInterface.Login.Annotations {
    using System;

    /// <summary>
    /// Describes dependency between method input and output
    /// </summary>
    /// <syntax>
    /// <p>Function Definition Table (FDT) used to describe method input/output dependencies.
    /// FDT nodes if format "{fn:decription} -> {fn:decription}" where each {fn} is either
    /// "{s:state}"  or "{no}" or "*" and {decription} is either "canbenull" or "notnull";
    /// "{no}" is ordinal number in the method signature, numbering starts from 1s</p>
    /// If method has n input parameters, f.e. m(int i1, double d2, string s3), then
    /// notnull input state is 0 and canbenull input state is 1; set of the input states is
    /// denoted as "(i1 i2 ... in)"
    /// <p>Semantics of FDT row is another matter. FDT row can specify set of output columns
    /// for given set of input states which is not final (other rows with more specific
    /// input to output dependency could be result in a more narrow set of the input columns)
    /// or which is final (e.g. definite output state for given set of input states)</p>
    /// <syntax format="antlr">

    /// fdt         ::=  row | "return" ":" outrow {EOL row};
    /// row         ::= expr {"." expr} ["!"];
    /// expr        ::= instate "->" outrow;
    /// instate     ::= "(" {inval} ")";
    /// outrow      ::= "canbenull" {outval}|outval [outval ... ['+']];
    /// inval       ::= "0" | "1" | "*";
    /// outval      ::= "0" | "1" | "*" | "!";
    /// </syntax>
    /// </syntax>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class ContractAnnotationAttribute : Attribute {
        public ContractAnnotationAttribute([NotNull] string fdt) : this(fdt, false) { }

        public ContractAnnotationAttribute([NotNull] string fdt, bool forceFullStates) {
            FDT = fdt;
            ForceFullStates = forceFullStates;
        }

        public string FDT { get; private set; }

        public bool ForceFullStates { get; private set; }
    }


    /// <summary>
    /// Indicates that the marked symbol is used implicitly (f.e. via reflection, in external library),
    /// so this symbol will not be marked as unused (as well as by other usage inspections)
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
    public sealed class UsedImplicitlyAttribute : Attribute {
        [UsedImplicitly]
        public UsedImplicitlyAttribute()
            : this(ImplicitUseKindFlags.Default, ImplicitUseTargetFlags.Default) { }

        [UsedImplicitly]
        public UsedImplicitlyAttribute(ImplicitUseKindFlags useKindFlags, ImplicitUseTargetFlags targetFlags) {
            UseKindFlags = useKindFlags;
            TargetFlags = targetFlags;
        }

        [UsedImplicitly]
        public UsedImplicitlyAttribute(ImplicitUseKindFlags useKindFlags) : this(useKindFlags, ImplicitUseTargetFlags.Default) { }

        [UsedImplicitly]
        public UsedImplicitlyAttribute(ImplicitUseTargetFlags targetFlags) : this(ImplicitUseKindFlags.Default, targetFlags) { }

        [UsedImplicitly]
        public ImplicitUseKindFlags UseKindFlags { get; private set; }

        [UsedImplicitly]
        public ImplicitUseTargetFlags TargetFlags { get; private set; }
    }


    /// <summary>
    /// Should be used on attributes and causes ReSharper to not mark symbols marked with such attributes
    /// as unused (as well as by other usage inspections)
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public sealed class MeansImplicitUseAttribute : Attribute {
        [UsedImplicitly]
        public MeansImplicitUseAttribute()
            : this(ImplicitUseKindFlags.Default, ImplicitUseTargetFlags.Default) { }

        [UsedImplicitly]
        public MeansImplicitUseAttribute(ImplicitUseKindFlags useKindFlags, ImplicitUseTargetFlags targetFlags) {
            UseKindFlags = useKindFlags;
            TargetFlags = targetFlags;
        }

        [UsedImplicitly]
        public MeansImplicitUseAttribute(ImplicitUseKindFlags useKindFlags) : this(useKindFlags, ImplicitUseTargetFlags.Default) { }

        [UsedImplicitly]
        public MeansImplicitUseAttribute(ImplicitUseTargetFlags targetFlags) : this(ImplicitUseKindFlags.Default, targetFlags) { }

        [UsedImplicitly]
        public ImplicitUseKindFlags UseKindFlags { get; private set; }

        [UsedImplicitly]
        public ImplicitUseTargetFlags TargetFlags { get; private set; }
    }
}
