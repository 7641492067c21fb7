/*
 * A view model for a WPF dialog that can show up to seven label and text-input pairs, slots A to
 * G, and up to three buttons, with every value exposed through change-notifying properties for
 * data binding. Assigning AllTexts fills the slots from a flat list of label and input pairs and
 * sets which slots are visible. Each button runs a command that stores the pressed button's index
 * and then raises OnMessageScreenDialog. Whoever handles that event reads MessageResultButtonIndex
 * and can collect the typed values through GetInputStrings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;

using Norvatec.FlowGate500.Infrastructure.GlobalTypes;

namespace Norvatec.FlowGate500.UserInterface.UserStory.Base.ViewModels
{
    /// <summary>
    /// Holds all dialog state in per-slot fields and raises PropertyChanged from each notifying
    /// setter, so bound controls refresh whenever a value changes.
    /// </summary>
    public class DialogFomularUserCtrlViewModel : INotifyPropertyChanged
    {
        // Fields to store values
        private static string _headText;
        
        // Size of the dialog
        private int _dialogHeight = 500;
        /// <summary>
        /// The dialog starts at 500 by 500 until a caller sets DialogWidth or DialogHeight.
        /// </summary>
        private int _dialogWidth = 500;

        /// <summary>
        /// Starts Hidden rather than Collapsed, so the form area keeps its layout space until a
        /// caller changes it.
        /// </summary>
        private Visibility _formularScreenVisibility = Visibility.Hidden;

        /// <summary>
        /// Default sizes for the input boxes, which bindings read through TextBoxWidth and
        /// TextInputHeight.
        /// </summary>
        private int _textBoxWidth = 180;
        private int _textInputHeight = 32;


        // List of all texts, label texts and visibilities
        private List<string> _allTexts;
        /// <summary>
        /// Read only inside the AllTexts setter, so a new value takes effect on the next AllTexts
        /// assignment.
        /// </summary>
        private bool _allTextsIntputsHidden = false;
        private bool _allTextsLabelsHidden = false;
        
        // Properties for MessageScreen
        private string _buttonAText;
        /// <summary>
        /// Button captions; an empty string collapses the matching button through its visibility
        /// property.
        /// </summary>
        private string _buttonBText;
        private string _buttonCText;

        // Fields to store input values
        private string _textInputA;
        /// <summary>
        /// Values of the seven input boxes; AllTexts seeds them and two-way bindings can overwrite
        /// them with user input.
        /// </summary>
        private string _textInputB;
        private string _textInputC;
        private string _textInputD;
        private string _textInputE;
        private string _textInputF;
        private string _textInputG;

        // Properties for formularScreen
        private Visibility _textInputVisibilityA;
        /// <summary>
        /// Visibility.Visible is the enum's default value, so every slot starts Visible until
        /// AllTexts is assigned.
        /// </summary>
        private Visibility _textInputVisibilityB;
        private Visibility _textInputVisibilityC;
        private Visibility _textInputVisibilityD;
        private Visibility _textInputVisibilityE;
        private Visibility _textInputVisibilityF;
        private Visibility _textInputVisibilityG;
        private string _textLabelA;
        private string _textLabelB;
        private string _textLabelC;
        private string _textLabelD;
        private string _textLabelE;
        private string _textLabelF;
        private string _textLabelG;
        private Visibility _textLabelVisibilityA;
        private Visibility _textLabelVisibilityB;
        private Visibility _textLabelVisibilityC;
        private Visibility _textLabelVisibilityD;
        private Visibility _textLabelVisibilityE;
        private Visibility _textLabelVisibilityF;
        private Visibility _textLabelVisibilityG;

        // Events that can have subscribers
        public event EventHandler OnMessageScreenDialog;

        /// <summary>
        /// Raised by OnPropertyChanged with the property name as a string, which WPF bindings match
        /// against property names.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Its setter raises no change event and only stores the flag; set it before AllTexts to
        /// collapse every input box.
        /// </summary>
        public bool AllInputTextHidden
        {
            get { return _allTextsIntputsHidden; }
            set { _allTextsIntputsHidden = value; }
        }

        /// <summary>
        /// Like AllInputTextHidden, this only takes effect when AllTexts is assigned later, where
        /// it collapses every label.
        /// </summary>
        public bool AllTextLabelsHidden
        {
            get { return _allTextsLabelsHidden; }
            set { _allTextsLabelsHidden = value; }
        }

        /// <summary>
        /// The list is read as pairs: index 2k holds the label and index 2k+1 holds the initial
        /// input value for slot k (A=0 to G=6). The list must not be null.
        /// </summary>
        public List<string> AllTexts
        {
            get { return _allTexts; }
            set
            {
                // First collapses every slot so that slots not named by the new list do not stay
                // visible from an earlier assignment.
                _allTexts = value;

                //Set labelvisibilities to collapse
                TextLabelVisibilityA = Visibility.Collapsed;
                TextLabelVisibilityB = Visibility.Collapsed;
                TextLabelVisibilityC = Visibility.Collapsed;
                TextLabelVisibilityD = Visibility.Collapsed;
                TextLabelVisibilityE = Visibility.Collapsed;
                TextLabelVisibilityF = Visibility.Collapsed;
                TextLabelVisibilityG = Visibility.Collapsed;
                //Set inputvicibilities to collapsed
                TextInputVisibilityA = Visibility.Collapsed;
                TextInputVisibilityB = Visibility.Collapsed;
                TextInputVisibilityC = Visibility.Collapsed;
                TextInputVisibilityD = Visibility.Collapsed;
                TextInputVisibilityE = Visibility.Collapsed;
                TextInputVisibilityF = Visibility.Collapsed;
                TextInputVisibilityG = Visibility.Collapsed;

                // Label input - pairs can be set to null, if no input or label is needed. This is additionally set to collapsed then
                for (var i = 0; i < _allTexts.Count; i = i + 2)
                {
                    // The loop steps i by 2, so only even indexes reach the switch; i=14 or higher
                    // matches no case, and entries past the seventh pair are ignored.
                    switch (i)
                    {
                        case 0:
                            // A null label leaves the slot collapsed and its label and input
                            // unchanged. For example, the list {"Name","Bob",null,null,"Age","42"}
                            // shows A as Name/Bob, leaves B collapsed and shows C as Age/42.
                            if (_allTexts[i] != null)
                            {
                                TextLabelVisibilityA = Visibility.Visible;
                                TextInputVisibilityA = Visibility.Visible;
                                TextLabelA = _allTexts[i];
                                // Reads i+1, so a non-null label must have a following entry; the
                                // list needs an even count whenever its last label is non-null.
                                TextInputA = _allTexts[i + 1];
                            }
                            break;
                        case 2:
                            if (_allTexts[i] != null)
                            {
                                TextLabelVisibilityB = Visibility.Visible;
                                TextInputVisibilityB = Visibility.Visible;
                                TextLabelB = _allTexts[i];
                                TextInputB = _allTexts[i + 1];
                            }
                            break;
                        case 4:
                            if (_allTexts[i] != null)
                            {
                                TextLabelVisibilityC = Visibility.Visible;
                                TextInputVisibilityC = Visibility.Visible;
                                TextLabelC = _allTexts[i];
                                TextInputC = _allTexts[i + 1];
                            }
                            break;
                        case 6:
                            if (_allTexts[i] != null)
                            {
                                TextLabelVisibilityD = Visibility.Visible;
                                TextInputVisibilityD = Visibility.Visible;
                                TextLabelD = _allTexts[i];
                                TextInputD = _allTexts[i + 1];
                            }
                            break;
                        case 8:
                            if (_allTexts[i] != null)
                            {
                                TextLabelVisibilityE = Visibility.Visible;
                                TextInputVisibilityE = Visibility.Visible;
                                TextLabelE = _allTexts[i];
                                TextInputE = _allTexts[i + 1];
                            }
                            break;
                        case 10:
                            if (_allTexts[i] != null)
                            {
                                TextLabelVisibilityF = Visibility.Visible;
                                TextInputVisibilityF = Visibility.Visible;
                                TextLabelF = _allTexts[i];
                                TextInputF = _allTexts[i + 1];
                            }
                            break;
                        case 12:
                            if (_allTexts[i] != null)
                            {
                                TextLabelVisibilityG = Visibility.Visible;
                                TextInputVisibilityG = Visibility.Visible;
                                TextLabelG = _allTexts[i];
                                TextInputG = _allTexts[i + 1];
                            }
                            break;
                    }
                    
                }

                // Runs after the loop, so this flag overrides any slot the loop made visible. Each
                // collapsed slot raises a second PropertyChanged for the same property.
                if (_allTextsLabelsHidden)
                {
                    TextLabelVisibilityA = Visibility.Collapsed;
                    TextLabelVisibilityB = Visibility.Collapsed;
                    TextLabelVisibilityC = Visibility.Collapsed;
                    TextLabelVisibilityD = Visibility.Collapsed;
                    TextLabelVisibilityE = Visibility.Collapsed;
                    TextLabelVisibilityF = Visibility.Collapsed;
                    TextLabelVisibilityG = Visibility.Collapsed;
                }

                // Same override for the input boxes; labels and inputs are hidden independently by
                // their own flags.
                if (_allTextsIntputsHidden)
                {
                    TextInputVisibilityA = Visibility.Collapsed;
                    TextInputVisibilityB = Visibility.Collapsed;
                    TextInputVisibilityC = Visibility.Collapsed;
                    TextInputVisibilityD = Visibility.Collapsed;
                    TextInputVisibilityE = Visibility.Collapsed;
                    TextInputVisibilityF = Visibility.Collapsed;
                    TextInputVisibilityG = Visibility.Collapsed;
                }

            }
        }

        /// <summary>
        /// Also raises the notice for ButtonAVisibility, because that value is computed from this
        /// text and has no setter.
        /// </summary>
        public string ButtonAText
        {
            get { return _buttonAText; }

            set
            {
                _buttonAText = value;
                OnPropertyChanged("ButtonAText");
                OnPropertyChanged("ButtonAVisibility");
            }
        }

        /// <summary>
        /// Only an exact empty string collapses the button; a null caption compares unequal to
        /// string.Empty and yields Visible.
        /// </summary>
        public Visibility ButtonAVisibility
        {
            get { return ButtonAText != string.Empty ? Visibility.Visible : Visibility.Collapsed; }
        }

        public string ButtonBText
        {
            get { return _buttonBText; }

            set
            {
                _buttonBText = value;
                OnPropertyChanged("ButtonBText");
                OnPropertyChanged("ButtonBVisibility");
            }
        }

        public Visibility ButtonBVisibility
        {
            get { return ButtonBText != string.Empty ? Visibility.Visible : Visibility.Collapsed; }
        }

        public string ButtonCText
        {
            get { return _buttonCText; }

            set
            {
                _buttonCText = value;
                OnPropertyChanged("ButtonCText");
                OnPropertyChanged("ButtonCVisibility");
            }
        }

        public Visibility ButtonCVisibility
        {
            get { return ButtonCText != string.Empty ? Visibility.Visible : Visibility.Collapsed; }
        }

        /// <summary>
        /// Each read builds a new command bound to FunctionA and CanExecute.
        /// </summary>
        public RelayCommand ButtonFunctionA
        {
            get
            {
                // CanExecute returns true for every parameter, and the command parameter is not
                // used by FunctionA.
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
        /// Both size setters notify so that a bound dialog resizes when a caller changes its
        /// dimensions.
        /// </summary>
        public int DialogWidth
        {
            get { return _dialogWidth; }

            set
            {
                _dialogWidth = value;
                OnPropertyChanged("DialogWidth");
            }
        }

        public int DialogHeight
        {
            get { return _dialogHeight; }

            set
            {
                _dialogHeight = value;
                OnPropertyChanged("DialogHeight");
            }
        }

        /// <summary>
        /// Switches the form area between shown and hidden; AllTexts does not change it.
        /// </summary>
        public Visibility FormularScreenVisibility
        {
            get { return _formularScreenVisibility; }

            set
            {
                _formularScreenVisibility = value;
                OnPropertyChanged("FormularScreenVisibility");
            }
        }

        /// <summary>
        /// The backing field _headText is static, so every instance of this class reads and writes
        /// one shared head text. A change notification goes only to the instance whose setter ran.
        /// </summary>
        public string HeadText
        {
            get { return _headText; }

            set
            {
                _headText = value;
                OnPropertyChanged("HeadText");
            }
        }

        public object MessageParameter { get; set; }

        /// <summary>
        /// Set to 0, 1 or 2 by FunctionA, FunctionB or FunctionC just before OnMessageScreenDialog
        /// is raised.
        /// </summary>
        public int MessageResultButtonIndex { get; set; }

        public string MessageTag { get; set; }

        /// <summary>
        /// Notifies so that bound input boxes pick up a new width.
        /// </summary>
        public int TextBoxWidth
        {
            get { return _textBoxWidth; }

            set
            {
                _textBoxWidth = value;
                OnPropertyChanged("TextBoxWidth");
            }
        }

        /// <summary>
        /// Each input setter notifies, so both AllTexts and code-behind writes reach the bound text
        /// box.
        /// </summary>
        public string TextInputA
        {
            get { return _textInputA; }

            set
            {
                _textInputA = value;
                OnPropertyChanged("TextInputA");
            }
        }

        public string TextInputB
        {
            get { return _textInputB; }

            set
            {
                _textInputB = value;
                OnPropertyChanged("TextInputB");
            }
        }

        public string TextInputC
        {
            get { return _textInputC; }

            set
            {
                _textInputC = value;
                OnPropertyChanged("TextInputC");
            }
        }

        public string TextInputD
        {
            get { return _textInputD; }

            set
            {
                _textInputD = value;
                OnPropertyChanged("TextInputD");
            }
        }

        public string TextInputE
        {
            get { return _textInputE; }

            set
            {
                _textInputE = value;
                OnPropertyChanged("TextInputE");
            }
        }

        public string TextInputF
        {
            get { return _textInputF; }

            set
            {
                _textInputF = value;
                OnPropertyChanged("TextInputF");
            }
        }

        public string TextInputG
        {
            get { return _textInputG; }

            set
            {
                _textInputG = value;
                OnPropertyChanged("TextInputG");
            }
        }

        /// <summary>
        /// Height shared by all seven input boxes.
        /// </summary>
        public int TextInputHeight
        {
            get { return _textInputHeight; }

            set
            {
                _textInputHeight = value;
                OnPropertyChanged("TextInputHeight");
            }
        }

        /// <summary>
        /// The input visibility properties of slots A to G are set by the AllTexts setter and can
        /// also be set individually after it.
        /// </summary>
        public Visibility TextInputVisibilityA
        {
            get { return _textInputVisibilityA; }
            set
            {
                _textInputVisibilityA = value;
                OnPropertyChanged("TextInputVisibilityA");
            }
        }

        public Visibility TextInputVisibilityB
        {
            get { return _textInputVisibilityB; }
            set
            {
                _textInputVisibilityB = value;
                OnPropertyChanged("TextInputVisibilityB");
            }
        }

        public Visibility TextInputVisibilityC
        {
            get { return _textInputVisibilityC; }
            set
            {
                _textInputVisibilityC = value;
                OnPropertyChanged("TextInputVisibilityC");
            }
        }

        public Visibility TextInputVisibilityD
        {
            get { return _textInputVisibilityD; }
            set
            {
                _textInputVisibilityD = value;
                OnPropertyChanged("TextInputVisibilityD");
            }
        }

        public Visibility TextInputVisibilityE
        {
            get { return _textInputVisibilityE; }
            set
            {
                _textInputVisibilityE = value;
                OnPropertyChanged("TextInputVisibilityE");
            }
        }

        public Visibility TextInputVisibilityF
        {
            get { return _textInputVisibilityF; }
            set
            {
                _textInputVisibilityF = value;
                OnPropertyChanged("TextInputVisibilityF");
            }
        }

        public Visibility TextInputVisibilityG
        {
            get { return _textInputVisibilityG; }
            set
            {
                _textInputVisibilityG = value;
                OnPropertyChanged("TextInputVisibilityG");
            }
        }

        /// <summary>
        /// The label texts are written by AllTexts only for pairs whose label is non-null.
        /// </summary>
        public string TextLabelA
        {
            get { return _textLabelA; }

            set
            {
                _textLabelA = value;
                OnPropertyChanged("TextLabelA");
            }
        }

        public string TextLabelB
        {
            get { return _textLabelB; }

            set
            {
                _textLabelB = value;
                OnPropertyChanged("TextLabelB");
            }
        }

        public string TextLabelC
        {
            get { return _textLabelC; }

            set
            {
                _textLabelC = value;
                OnPropertyChanged("TextLabelC");
            }
        }

        public string TextLabelD
        {
            get { return _textLabelD; }

            set
            {
                _textLabelD = value;
                OnPropertyChanged("TextLabelD");
            }
        }

        public string TextLabelE
        {
            get { return _textLabelE; }

            set
            {
                _textLabelE = value;
                OnPropertyChanged("TextLabelE");
            }
        }

        public string TextLabelF
        {
            get { return _textLabelF; }

            set
            {
                _textLabelF = value;
                OnPropertyChanged("TextLabelF");
            }
        }

        public string TextLabelG
        {
            get { return _textLabelG; }

            set
            {
                _textLabelG = value;
                OnPropertyChanged("TextLabelG");
            }
        }

        /// <summary>
        /// The label visibility of each slot is collapsed by AllTexts unless that slot's label is
        /// non-null and AllTextLabelsHidden is false.
        /// </summary>
        public Visibility TextLabelVisibilityA
        {
            get { return _textLabelVisibilityA; }
            set
            {
                _textLabelVisibilityA = value;
                OnPropertyChanged("TextLabelVisibilityA");
            }
        }

        public Visibility TextLabelVisibilityB
        {
            get { return _textLabelVisibilityB; }
            set
            {
                _textLabelVisibilityB = value;
                OnPropertyChanged("TextLabelVisibilityB");
            }
        }

        public Visibility TextLabelVisibilityC
        {
            get { return _textLabelVisibilityC; }
            set
            {
                _textLabelVisibilityC = value;
                OnPropertyChanged("TextLabelVisibilityC");
            }
        }

        public Visibility TextLabelVisibilityD
        {
            get { return _textLabelVisibilityD; }
            set
            {
                _textLabelVisibilityD = value;
                OnPropertyChanged("TextLabelVisibilityD");
            }
        }

        public Visibility TextLabelVisibilityE
        {
            get { return _textLabelVisibilityE; }
            set
            {
                _textLabelVisibilityE = value;
                OnPropertyChanged("TextLabelVisibilityE");
            }
        }

        public Visibility TextLabelVisibilityF
        {
            get { return _textLabelVisibilityF; }
            set
            {
                _textLabelVisibilityF = value;
                OnPropertyChanged("TextLabelVisibilityF");
            }
        }

        public Visibility TextLabelVisibilityG
        {
            get { return _textLabelVisibilityG; }
            set
            {
                _textLabelVisibilityG = value;
                OnPropertyChanged("TextLabelVisibilityG");
            }
        }

        /// <summary>
        /// Returns a new list of seven entries in slot order A to G, including collapsed slots.
        /// Entries can be null, or can hold values left from an earlier AllTexts assignment that
        /// skipped that slot.
        /// </summary>
        public List<string> GetInputStrings()
        {
            // The position in the returned list matches the slot order used by AllTexts, so entry
            // k belongs to pair k of that list.
            var inputStrings = new List<string> { TextInputA, TextInputB, TextInputC, TextInputD, TextInputE, TextInputF, TextInputG };
            return inputStrings;
        }

        // Event methods, triggered from a button

        private bool CanExecute(object param)
        {
            // Shared by the three button commands; every button uses this same check.
            return true;
        }

        /// <summary>
        /// The index is stored before the event is raised, so a handler that reads
        /// MessageResultButtonIndex sees the button just pressed.
        /// </summary>
        private void FunctionA(object para)
        {
            MessageResultButtonIndex = 0;
            // With no subscriber the event is skipped, and the press only updates
            // MessageResultButtonIndex.
            if (OnMessageScreenDialog != null)
            {
                OnMessageScreenDialog(this, new EventArgs());
            }
        }

        /// <summary>
        /// Same sequence as FunctionA with index 1; the sender passed to handlers is this view
        /// model.
        /// </summary>
        private void FunctionB(object para)
        {
            MessageResultButtonIndex = 1;
            if (OnMessageScreenDialog != null)
            {
                OnMessageScreenDialog(this, new EventArgs());
            }
        }

        /// <summary>
        /// Same sequence as FunctionA with index 2, for the third button.
        /// </summary>
        private void FunctionC(object para)
        {
            MessageResultButtonIndex = 2;
            if (OnMessageScreenDialog != null)
            {
                OnMessageScreenDialog(this, new EventArgs());
            }
        }

        // Throws event, to update the property/view value
        private void OnPropertyChanged(string propertyName)
        {
            // Skips raising the event when nothing is bound or subscribed, since invoking a null
            // delegate would throw.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

    }
}
