/*
 * Drives a progress screen: a WPF user control whose bar range, value, texts and panel visibility
 * are dependency properties, with up to three optional buttons that report which one was pressed.
 * Each dependency-property setter queues SetValue on the control's Dispatcher instead of writing
 * directly, so callers on any thread can use them. Show and Hide are queued the same way, so their
 * resets and any later setters apply in the order they were called. Button texts are plain fields
 * whose setters raise PropertyChanged for both the text and its derived visibility. A button
 * command records its index in MessageResultButtonIndex and then raises OnProgressBarMessage, so
 * handlers read the index from the control.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Norvatec.FlowGate500.Infrastructure.GlobalTypes;
using System.ComponentModel;

namespace Norvatec.FlowGate500.UserInterface.UserStory.Base
{
    using Norvatec.FlowGate500.UserInterface.UserStory.Contracts;

    /// <summary>
    /// Interaction logic for ProgressBarScreenUserCtrl.xaml
    /// </summary>
    public partial class ProgressBarScreenUserCtrl : UserControl, INotifyPropertyChanged
    {
        #region Fields

        /// <summary>
        /// The registered default is Visible, but the constructor queues Collapsed, so the panel is
        /// collapsed once the dispatcher has run that item.
        /// </summary>
        public static readonly DependencyProperty 
                                                  ExtendedPanelVisibilityProperty = DependencyProperty.Register(
                                                  "ExtendedPanelVisibility",
                                                  typeof(Visibility),
                                                  typeof(ProgressBarScreenUserCtrl),
                                                  new PropertyMetadata(
                                                      Visibility.Visible));

        /// <summary>
        /// Backs IsProgressVisible; Show and Hide set it to Visible and Hidden together with the
        /// control's own Visibility.
        /// </summary>
        public static readonly DependencyProperty 
                                                  IsProgressVisibleProperty = DependencyProperty.Register(
                                                  "IsVisible", 
                                                  typeof(Visibility),
                                                  typeof(ProgressBarScreenUserCtrl), 
                                                  new PropertyMetadata(Visibility.Visible));

        public static readonly DependencyProperty ProgressBarHeadStringProperty = DependencyProperty.Register("ProgressBarHeadString",
                                                  typeof(string),
                                                  typeof(ProgressBarScreenUserCtrl),
                                                  new PropertyMetadata(null));

        /// <summary>
        /// The registered default is 0.0, and the constructor queues 100.0, so the range is 0 to
        /// 100 only after the dispatcher runs the constructor's items.
        /// </summary>
        public static readonly DependencyProperty ProgressBarMaximumProperty = DependencyProperty.Register("ProgressBarMaximum",
                                                  typeof(double),
                                                  typeof(ProgressBarScreenUserCtrl),
                                                  new PropertyMetadata(0.0));

        public static readonly DependencyProperty ProgressBarMinimumProperty = DependencyProperty.Register("ProgressBarMinimum",
                                                  typeof(double),
                                                  typeof(ProgressBarScreenUserCtrl),
                                                  new PropertyMetadata(0.0));

        public static readonly DependencyProperty ProgressBarStringProperty = DependencyProperty.Register("ProgressBarString",
                                                  typeof(string),
                                                  typeof(ProgressBarScreenUserCtrl),
                                                  new PropertyMetadata(null));

        /// <summary>
        /// Show and Hide reset this to 0.0 before any setters queued after them take effect.
        /// </summary>
        public static readonly DependencyProperty ProgressBarValueProperty = DependencyProperty.Register("ProgressBarValue",
                                                  typeof(double),
                                                  typeof(ProgressBarScreenUserCtrl),
                                                  new PropertyMetadata(0.0));



        /// <summary>
        /// Null or empty text collapses the matching button through the ButtonXVisibility getters.
        /// </summary>
        private string _buttonAText;
        private string _buttonBText;
        private string _buttonCText;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// InitializeComponent loads the XAML before anything else touches the control. The
        /// dependency-property assignments below go through queuing setters, so they apply only
        /// after the constructor returns and the dispatcher runs them. Until then the getters
        /// return the registered defaults, for example a Maximum of 0.0. The button texts, by
        /// contrast, are stored at once.
        /// </summary>
        public ProgressBarScreenUserCtrl()
            : base()
        {
            InitializeComponent();

            // -1 means no button has been pressed. Only the three button functions change it
            // afterwards; Show and Hide leave it as it is.
            MessageResultButtonIndex = -1;

            ProgressBarMaximum = 100.0;
            ProgressBarMinimum = 0.0;
            ProgressBarHeadString = UserStory.Resources.ProgressBarText.PleaseWait;
            ExtendedPanelVisibility = Visibility.Collapsed;

            // Empty texts make all three button visibilities Collapsed until a caller supplies
            // text.
            ButtonAText = string.Empty;
            ButtonBText = string.Empty;
            ButtonCText = string.Empty;
        }

        #endregion

        #region Public Events

        /// <summary>
        /// Raised synchronously with empty EventArgs and the control as sender, after
        /// MessageResultButtonIndex has been updated.
        /// </summary>
        public event EventHandler OnProgressBarMessage;

        /// <summary>
        /// Raised only for the button text and visibility properties. The dependency properties
        /// notify bindings through WPF's own mechanism.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Public Properties

        public string ButtonAText
        {
            get
            {
                return _buttonAText;
            }
            set
            {
                _buttonAText = value;
                OnPropertyChanged("ButtonAText");
                OnPropertyChanged("ButtonAVisibility");
            }
        }

        /// <summary>
        /// Has no field of its own and is computed from _buttonAText on each read. For example,
        /// "OK" gives Visible, while "" or null gives Collapsed. Bindings learn of changes only
        /// because the ButtonAText setter also raises this name.
        /// </summary>
        public Visibility ButtonAVisibility
        {
            get
            {
                if (!string.IsNullOrEmpty(_buttonAText) && _buttonAText.Length > 0)
                {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }

        public string ButtonBText
        {
            get
            {
                return _buttonBText;
            }
            set
            {
                _buttonBText = value;
                OnPropertyChanged("ButtonBText");
                OnPropertyChanged("ButtonBVisibility");
            }
        }

        /// <summary>
        /// Same rule as ButtonAVisibility, applied to _buttonBText.
        /// </summary>
        public Visibility ButtonBVisibility
        {
            get
            {
                if (!string.IsNullOrEmpty(_buttonBText) && _buttonBText.Length > 0)
                {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }



        public string ButtonCText
        {
            get
            {
                return _buttonCText;
            }
            set
            {
                _buttonCText = value;
                OnPropertyChanged("ButtonCText");
                OnPropertyChanged("ButtonCVisibility");
            }
        }

        /// <summary>
        /// Same rule as ButtonAVisibility, applied to _buttonCText.
        /// </summary>
        public Visibility ButtonCVisibility
        {
            get
            {
                if (!string.IsNullOrEmpty(_buttonCText) && _buttonCText.Length > 0)
                {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// A new command object is built on every read. It pairs FunctionA with CanExecute, and the
        /// same pattern holds for buttons B and C.
        /// </summary>
        public RelayCommand ButtonFunctionA
        {
            get
            {
                return new RelayCommand(FunctionA, CanExecute);
            }
        }

        public RelayCommand ButtonFunctionB
        {
            get
            {
                return new RelayCommand(FunctionB, CanExecute);
            }
        }

        public RelayCommand ButtonFunctionC
        {
            get
            {
                return new RelayCommand(FunctionC, CanExecute);
            }
        }

        /// <summary>
        /// The getter reads the stored value. Right after a set it still returns the old value
        /// until the queued SetValue has run.
        /// </summary>
        public Visibility ExtendedPanelVisibility
        {
            get
            {
                return (Visibility)GetValue(ExtendedPanelVisibilityProperty);
            }
            set
            {
                Dispatcher.BeginInvoke((Action)( () =>
                    {
                        SetValue(
                        ExtendedPanelVisibilityProperty,
                        value
                            );
                    }));

                
            }
        }

        public Visibility IsProgressVisible
        {
            get
            {
                return (Visibility)GetValue(IsProgressVisibleProperty);
            }
            set
            {
                Dispatcher.BeginInvoke((Action)(() =>
                {
                    SetValue(
                        IsProgressVisibleProperty,
                        value
                        );
                }));
               

                
            }
        }

        /// <summary>
        /// Holds 0, 1 or 2 for buttons A, B and C, or -1 before any press. It can only be written
        /// from inside the class.
        /// </summary>
        public int MessageResultButtonIndex { get; private set; }

        public string ProgressBarHeadString
        {
            get
            {
                return (string)GetValue(ProgressBarHeadStringProperty);
            }
            set
            {
                Dispatcher.BeginInvoke((Action)(() =>
                {
                    SetValue(
                        ProgressBarHeadStringProperty,
                        value
                        );
                }));

                
            }
        }

        /// <summary>
        /// Maximum and Minimum are queued independently, so each takes effect in the order the
        /// setters were called.
        /// </summary>
        public double ProgressBarMaximum
        {
            get
            {
                return (double)GetValue(ProgressBarMaximumProperty);
            }
            set
            {
                Dispatcher.BeginInvoke((Action)(() =>
                {
                    SetValue(
                        ProgressBarMaximumProperty,
                        value
                        );
                }));

                
            }
        }

        public double ProgressBarMinimum
        {
            get
            {
                return (double)GetValue(ProgressBarMinimumProperty);
            }
            set
            {
                Dispatcher.BeginInvoke((Action)(() =>
                {
                    SetValue(
                        ProgressBarMinimumProperty,
                        value
                        );
                }));

                
            }
        }

        public string ProgressBarString
        {
            get
            {
                return (string)GetValue(ProgressBarStringProperty);
            }
            set
            {
                Dispatcher.BeginInvoke((Action)(() =>
                {
                    SetValue(
                        ProgressBarStringProperty,
                        value
                        );
                }));

            }
        }

        /// <summary>
        /// Like the other setters, this value is queued. Reading it back immediately from the
        /// calling thread can still return the previous value.
        /// </summary>
        public double ProgressBarValue
        {
            get
            {
                return (double)GetValue(ProgressBarValueProperty);
            }
            set
            {
                Dispatcher.BeginInvoke((Action)(() =>
                {
                    SetValue(
                        ProgressBarValueProperty,
                        value
                        );
                }));


            }
        }
        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// The outer item runs on the UI thread. Visibility, text and value are set directly there,
        /// so setters queued after this call land after them, while the IsProgressVisible reset
        /// queues again. Hidden keeps the control's layout space.
        /// </summary>
        public void Hide()
        {
            Dispatcher.BeginInvoke((Action)(() =>
                {
                    SetValue(ProgressBarStringProperty, "");
                    SetValue(ProgressBarValueProperty, 0.0);

                    this.Visibility = Visibility.Hidden;
                    IsProgressVisible = Visibility.Hidden;
                }));
        }

        public void Show()
        {
            // This is queued at the same Normal priority used by Hide and by the setters, so
            // items run in the order they were queued.
            Dispatcher.BeginInvoke((Action)(() =>
                            {
                                // This clears the text and value left from the previous run. The
                                // resets are written directly, so setters queued after this call
                                // land after them.
                                SetValue(ProgressBarStringProperty, "");
                                SetValue(ProgressBarValueProperty, 0.0);

                                

                                this.Visibility = Visibility.Visible;
                                // As in Hide, this goes through the queuing setter, so it lands in
                                // a later dispatcher item than the control's own Visibility.
                                IsProgressVisible = Visibility.Visible;
                            }));
        }

        #endregion

        #region Methods

        /// <summary>
        /// The handler is copied to a local first, so an unsubscribe between the null check and the
        /// call cannot leave a null delegate to invoke.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Always true, so the commands never disable the three buttons.
        /// </summary>
        bool CanExecute(object param)
        {
            return true;
        }

        /// <summary>
        /// The index is set before the event is raised, so handlers reading
        /// MessageResultButtonIndex see 0 for this button.
        /// </summary>
        void FunctionA(object para)
        {
            MessageResultButtonIndex = 0;
            if (OnProgressBarMessage != null)
            {
                OnProgressBarMessage(this, new EventArgs());
            }
        }

        /// <summary>
        /// Same sequence as FunctionA, with index 1.
        /// </summary>
        void FunctionB(object para)
        {
            MessageResultButtonIndex = 1;
            if (OnProgressBarMessage != null)
            {
                OnProgressBarMessage(this, new EventArgs());
            }
        }

        /// <summary>
        /// Same sequence as FunctionA, with index 2.
        /// </summary>
        void FunctionC(object para)
        {
            MessageResultButtonIndex = 2;
            if (OnProgressBarMessage != null)
            {
                OnProgressBarMessage(this, new EventArgs());
            }
        }

        #endregion
    }
}
