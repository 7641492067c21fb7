/*
 * Backs a toolbar user control with twenty command-button slots in four groups: a finish group and
 * toolbars A, B and C. Each slot has an ICommand, a header string, a Style and a Visibility worked
 * out from the header. A caller fills a slot by assigning its command and header. A button shows
 * only while its header is non-empty, because each header setter also announces the matching
 * Visibility property. Once UserControlLoaded runs, the control is its own DataContext, so
 * bindings inside it that name no source read these properties. Until a caller assigns commands,
 * the constructor leaves every command slot holding its own placeholder from NullCommand.
 */
using System.ComponentModel;
using System.Windows;
using Norvatec.FlowGate500.Infrastructure.GlobalTypes;
using System.Windows.Controls;
using System.Windows.Input;
using Norvatec.FlowGate500.UserInterface.UserStory.Base.Annotations;

namespace Norvatec.FlowGate500.UserInterface.UserStory.Base
{
    /// <summary>
    ///     Interaction logic for CommandToolBar.xaml
    /// </summary>
    public partial class CommandToolBar : UserControl, INotifyPropertyChanged
    {
        #region Constructors
        /// <summary>
        /// Field initializers run before this body, including the twenty style lookups through
        /// Application.Current.Resources. Application.Current must therefore be non-null before the
        /// control can be constructed. InitializeComponent loads the markup part, and only after it
        /// returns are the command slots filled.
        /// </summary>
        public CommandToolBar()
        {
            InitializeComponent();

            // Each read of NullCommand creates a new RelayCommand, so the twenty slots end up with
            // twenty separate objects. For finish slots 1 to 4 the setter compares the placeholder
            // with a null field, finds them different and raises PropertyChanged. Slot 5 is an
            // auto-property and raises nothing.
            FinishFunction1 = NullCommand;
            FinishFunction2 = NullCommand;
            FinishFunction3 = NullCommand;
            FinishFunction4 = NullCommand;
            FinishFunction5 = NullCommand;

            // The toolbar A slots are plain auto-properties. These assignments only store the
            // placeholder, and a caller's later replacement raises no change notification either.
            // A binding therefore sees whichever command is stored at the moment it reads the
            // property.
            ToolbarAFunction1 = NullCommand;
            ToolbarAFunction2 = NullCommand;
            ToolbarAFunction3 = NullCommand;
            ToolbarAFunction4 = NullCommand;
            ToolbarAFunction5 = NullCommand;

            // Toolbar B gets the same placeholders. A caller swaps a slot by assigning its own
            // ICommand after construction.
            ToolbarBFunction1 = NullCommand;
            ToolbarBFunction2 = NullCommand;
            ToolbarBFunction3 = NullCommand;
            ToolbarBFunction4 = NullCommand;
            ToolbarBFunction5 = NullCommand;

            // Toolbar C follows the same pattern. The group titles and ToolbarEditVisibility are
            // not touched here: the strings stay null and ToolbarEditVisibility stays at its
            // default.
            ToolbarCFunction1 = NullCommand;
            ToolbarCFunction2 = NullCommand;
            ToolbarCFunction3 = NullCommand;
            ToolbarCFunction4 = NullCommand;
            ToolbarCFunction5 = NullCommand;

            

        }
        #endregion

        #region InterfaceImplementations
        /// <summary>
        /// Raised only through OnPropertyChanged, with the property name as a plain string. A
        /// binding refreshes only when the string matches its property name exactly.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region Properties
        /// <summary>
        /// First finish command. Unlike finish slot 5 and every toolbar A, B and C slot, it has a
        /// backing field and announces changes.
        /// </summary>
        public ICommand FinishFunction1
        {
            get { return finishFunction1; }
            set
            {
                // This is the static object.Equals: two nulls count as equal, and otherwise the
                // stored command's own Equals decides. Assigning the same instance again raises
                // nothing.
                if (Equals(value, finishFunction1)) return;
                finishFunction1 = value;
                OnPropertyChanged("FinishFunction1");
            }
        }

        /// <summary>
        /// Header text for the first finish button. Setting it is how a caller shows or hides the
        /// button, since FinishFunction1Visibility is worked out from it.
        /// </summary>
        public string FinishFunction1ButtonHeader
        {
            get { return finishFunction1ButtonHeader; }
            set
            {
                // String == compares by value, so an equal string raises no events. Null and empty
                // are different values here: changing null to "" raises both events, yet the
                // button stays Collapsed.
                if (value == finishFunction1ButtonHeader) return;
                finishFunction1ButtonHeader = value;
                OnPropertyChanged("FinishFunction1ButtonHeader");
                // The Visibility property has no field or setter of its own, so this second
                // notification is what makes bindings read it again. Example: changing the header
                // from null to "Save" moves the button from Collapsed to Visible.
                OnPropertyChanged("FinishFunction1Visibility");
            }
        }

        /// <summary>
        /// Starts as the shared ButtonCommandToolBarStyle resource. The setter raises no
        /// PropertyChanged, so a new Style reaches a binding only if the binding reads the property
        /// after the assignment.
        /// </summary>
        public Style FinishFunction1ButtonStyle
        {
            get { return finishFunction1ButtonStyle; }
            set 
            { 
                finishFunction1ButtonStyle = value; 
            }
        }

        /// <summary>
        /// Worked out from the header on every read. Any non-empty text, even a single space, gives
        /// Visible. Null or empty gives Collapsed rather than Hidden, so a hidden button takes no
        /// layout space.
        /// </summary>
        public Visibility FinishFunction1Visibility
        {
            get
            {
                if (!string.IsNullOrEmpty(FinishFunction1ButtonHeader))
                {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Second finish command, with the same announce-on-change setter as FinishFunction1.
        /// </summary>
        public ICommand FinishFunction2
        {
            get { return finishFunction2; }
            set
            {
                // Reassigning the same instance returns early, so bindings are not refreshed for
                // nothing.
                if (Equals(value, finishFunction2)) return;
                finishFunction2 = value;
                OnPropertyChanged("FinishFunction2");
            }
        }

        /// <summary>
        /// Header for the second finish button; its value alone decides FinishFunction2Visibility.
        /// </summary>
        public string FinishFunction2ButtonHeader
        {
            get { return finishFunction2ButtonHeader; }
            set
            {
                if (value == finishFunction2ButtonHeader) return;
                finishFunction2ButtonHeader = value;
                OnPropertyChanged("FinishFunction2ButtonHeader");
                // Keeps FinishFunction2Visibility in step with the header it is computed from.
                OnPropertyChanged("FinishFunction2Visibility");
            }
        }

        /// <summary>
        /// Stored without notification, like every ButtonStyle property here.
        /// </summary>
        public Style FinishFunction2ButtonStyle
        {
            get { return finishFunction2ButtonStyle; }
            set { finishFunction2ButtonStyle = value; }
        }

        /// <summary>
        /// Visible only while FinishFunction2ButtonHeader holds at least one character.
        /// </summary>
        public Visibility FinishFunction2Visibility
        {
            get
            {
                if (!string.IsNullOrEmpty(FinishFunction2ButtonHeader))
                {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Third finish command, backed by a field and announced on change.
        /// </summary>
        public ICommand FinishFunction3
        {
            get { return finishFunction3; }
            set
            {
                if (Equals(value, finishFunction3)) return;
                finishFunction3 = value;
                OnPropertyChanged("FinishFunction3");
            }
        }

        /// <summary>
        /// Header for the third finish button. Clearing it to null or "" collapses the button on
        /// the next read of FinishFunction3Visibility.
        /// </summary>
        public string FinishFunction3ButtonHeader
        {
            get { return finishFunction3ButtonHeader; }
            set
            {
                if (value == finishFunction3ButtonHeader) return;
                finishFunction3ButtonHeader = value;
                OnPropertyChanged("FinishFunction3ButtonHeader");
                // Without this line, a binding on FinishFunction3Visibility would keep its old
                // value after the header changed.
                OnPropertyChanged("FinishFunction3Visibility");
            }
        }

        /// <summary>
        /// Starts as the shared ButtonCommandToolBarStyle resource, or null if that entry is not a
        /// Style.
        /// </summary>
        public Style FinishFunction3ButtonStyle
        {
            get { return finishFunction3ButtonStyle; }
            set { finishFunction3ButtonStyle = value; }
        }

        /// <summary>
        /// Example: a header of "Next" gives Visible; a header of null gives Collapsed.
        /// </summary>
        public Visibility FinishFunction3Visibility
        {
            get
            {
                if (!string.IsNullOrEmpty(FinishFunction3ButtonHeader))
                {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Fourth finish command; this is the last finish slot with a backing field.
        /// </summary>
        public ICommand FinishFunction4
        {
            get { return finishFunction4; }
            set
            {
                if (Equals(value, finishFunction4)) return;
                finishFunction4 = value;
                OnPropertyChanged("FinishFunction4");
            }
        }

        /// <summary>
        /// Header for the fourth finish button; setting an equal string is a no-op.
        /// </summary>
        public string FinishFunction4ButtonHeader
        {
            get { return finishFunction4ButtonHeader; }
            set
            {
                if (value == finishFunction4ButtonHeader) return;
                finishFunction4ButtonHeader = value;
                OnPropertyChanged("FinishFunction4ButtonHeader");
                // Announces the Visibility change even when the result is unchanged, for example
                // "A" to "B", which stays Visible.
                OnPropertyChanged("FinishFunction4Visibility");
            }
        }

        /// <summary>
        /// Style of the fourth finish button; no change notification.
        /// </summary>
        public Style FinishFunction4ButtonStyle
        {
            get { return finishFunction4ButtonStyle; }
            set { finishFunction4ButtonStyle = value; }
        }

        /// <summary>
        /// Same header-driven rule as the other finish slots.
        /// </summary>
        public Visibility FinishFunction4Visibility
        {
            get
            {
                if (!string.IsNullOrEmpty(FinishFunction4ButtonHeader))
                {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// The fifth finish command is an auto-property: it has no backing field and assigning it
        /// raises no PropertyChanged, unlike finish commands 1 to 4.
        /// </summary>
        public ICommand FinishFunction5 { get; set; }

        /// <summary>
        /// Header for the fifth finish button. Unlike its command, it is backed by a field and
        /// announces changes.
        /// </summary>
        public string FinishFunction5ButtonHeader
        {
            get { return finishFunction5ButtonHeader; }
            set
            {
                if (value == finishFunction5ButtonHeader) return;
                finishFunction5ButtonHeader = value;
                OnPropertyChanged("FinishFunction5ButtonHeader");
                // Refreshes FinishFunction5Visibility, which is computed from this header.
                OnPropertyChanged("FinishFunction5Visibility");
            }
        }

        /// <summary>
        /// Style of the fifth finish button, initialised from the same resource as every other
        /// slot.
        /// </summary>
        public Style FinishFunction5ButtonStyle
        {
            get { return finishFunction5ButtonStyle; }
            set { finishFunction5ButtonStyle = value; }
        }

        /// <summary>
        /// Visible only for a non-empty FinishFunction5ButtonHeader.
        /// </summary>
        public Visibility FinishFunction5Visibility
        {
            get
            {
                if (!string.IsNullOrEmpty(FinishFunction5ButtonHeader))
                {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Title of the finish group. It announces changes, but no Visibility is worked out from
        /// it, so an empty title hides nothing here.
        /// </summary>
        public string FinishToolBarHeader
        {
            get { return finishToolBarHeader; }
            set
            {
                if (value == finishToolBarHeader) return;
                finishToolBarHeader = value;
                OnPropertyChanged("FinishToolBarHeader");
            }
        }

        /// <summary>
        /// First toolbar A command. It holds the constructor's placeholder until replaced, and no
        /// change notification is raised either way.
        /// </summary>
        public ICommand ToolbarAFunction1 {get; set;}

        /// <summary>
        /// Header for the first toolbar A button. As with the finish slots, this is what shows or
        /// hides the button.
        /// </summary>
        public string ToolbarAFunction1ButtonHeader
        {
            get { return toolbarAFunction1ButtonHeader; }
            set
            {
                if (value == toolbarAFunction1ButtonHeader) return;
                toolbarAFunction1ButtonHeader = value;
                OnPropertyChanged("ToolbarAFunction1ButtonHeader");
                // Lets bindings read ToolbarAFunction1Visibility again after the header changes.
                OnPropertyChanged("ToolbarAFunction1Visibility");
            }
        }

        /// <summary>
        /// Style of the first toolbar A button; stored without notification.
        /// </summary>
        public Style ToolbarAFunction1ButtonStyle
        {
            get { return toolbarAFunction1ButtonStyle; }
            set { toolbarAFunction1ButtonStyle = value; }
        }

        /// <summary>
        /// Collapsed while ToolbarAFunction1ButtonHeader is null or empty, otherwise Visible.
        /// </summary>
        public Visibility ToolbarAFunction1Visibility
        {
            get
            {
                if (!string.IsNullOrEmpty(ToolbarAFunction1ButtonHeader))
                {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Toolbar A slot 2 command; an auto-property, not announced.
        /// </summary>
        public ICommand ToolbarAFunction2 {get; set;}

        /// <summary>
        /// Header for the second toolbar A button.
        /// </summary>
        public string ToolbarAFunction2ButtonHeader
        {
            get { return toolbarAFunction2ButtonHeader; }
            set
            {
                if (value == toolbarAFunction2ButtonHeader) return;
                toolbarAFunction2ButtonHeader = value;
                OnPropertyChanged("ToolbarAFunction2ButtonHeader");
                // Keeps the slot's Visibility binding in step with this header.
                OnPropertyChanged("ToolbarAFunction2Visibility");
            }
        }

        /// <summary>
        /// Style of the second toolbar A button.
        /// </summary>
        public Style ToolbarAFunction2ButtonStyle
        {
            get { return toolbarAFunction2ButtonStyle; }
            set { toolbarAFunction2ButtonStyle = value; }
        }

        /// <summary>
        /// Worked out from ToolbarAFunction2ButtonHeader on each read.
        /// </summary>
        public Visibility ToolbarAFunction2Visibility
        {
            get
            {
                if (!string.IsNullOrEmpty(ToolbarAFunction2ButtonHeader))
                {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Toolbar A slot 3 command; an auto-property, not announced.
        /// </summary>
        public ICommand ToolbarAFunction3 {get; set;}

        /// <summary>
        /// Header for the third toolbar A button; an equal string is a no-op.
        /// </summary>
        public string ToolbarAFunction3ButtonHeader
        {
            get { return toolbarAFunction3ButtonHeader; }
            set
            {
                if (value == toolbarAFunction3ButtonHeader) return;
                toolbarAFunction3ButtonHeader = value;
                OnPropertyChanged("ToolbarAFunction3ButtonHeader");
                // Announces the Visibility this header decides.
                OnPropertyChanged("ToolbarAFunction3Visibility");
            }
        }

        /// <summary>
        /// Style of the third toolbar A button.
        /// </summary>
        public Style ToolbarAFunction3ButtonStyle
        {
            get { return toolbarAFunction3ButtonStyle; }
            set { toolbarAFunction3ButtonStyle = value; }
        }

        /// <summary>
        /// Visible only for a non-empty ToolbarAFunction3ButtonHeader.
        /// </summary>
        public Visibility ToolbarAFunction3Visibility
        {
            get
            {
                if (!string.IsNullOrEmpty(ToolbarAFunction3ButtonHeader))
                {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Toolbar A slot 4 command; an auto-property, not announced.
        /// </summary>
        public ICommand ToolbarAFunction4 {get; set;}

        /// <summary>
        /// Header for the fourth toolbar A button.
        /// </summary>
        public string ToolbarAFunction4ButtonHeader
        {
            get { return toolbarAFunction4ButtonHeader; }
            set
            {
                if (value == toolbarAFunction4ButtonHeader) return;
                toolbarAFunction4ButtonHeader = value;
                OnPropertyChanged("ToolbarAFunction4ButtonHeader");
                // Announces the Visibility this header decides.
                OnPropertyChanged("ToolbarAFunction4Visibility");
            }
        }

        /// <summary>
        /// Style of the fourth toolbar A button.
        /// </summary>
        public Style ToolbarAFunction4ButtonStyle
        {
            get { return toolbarAFunction4ButtonStyle; }
            set { toolbarAFunction4ButtonStyle = value; }
        }

        /// <summary>
        /// Collapsed for null or "", Visible for any other text.
        /// </summary>
        public Visibility ToolbarAFunction4Visibility
        {
            get
            {
                if (!string.IsNullOrEmpty(ToolbarAFunction4ButtonHeader))
                {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Toolbar A slot 5 command; an auto-property, not announced.
        /// </summary>
        public ICommand ToolbarAFunction5 {get; set; }

        /// <summary>
        /// Header for the fifth toolbar A button.
        /// </summary>
        public string ToolbarAFunction5ButtonHeader
        {
            get { return toolbarAFunction5ButtonHeader; }
            set
            {
                if (value == toolbarAFunction5ButtonHeader) return;
                toolbarAFunction5ButtonHeader = value;
                OnPropertyChanged("ToolbarAFunction5ButtonHeader");
                // Announces the Visibility this header decides.
                OnPropertyChanged("ToolbarAFunction5Visibility");
            }
        }

        /// <summary>
        /// Style of the fifth toolbar A button.
        /// </summary>
        public Style ToolbarAFunction5ButtonStyle
        {
            get { return toolbarAFunction5ButtonStyle; }
            set { toolbarAFunction5ButtonStyle = value; }
        }

        /// <summary>
        /// Worked out from ToolbarAFunction5ButtonHeader on each read.
        /// </summary>
        public Visibility ToolbarAFunction5Visibility
        {
            get
            {
                if (!string.IsNullOrEmpty(ToolbarAFunction5ButtonHeader))
                {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Toolbar A's title is an auto-property. Unlike FinishToolBarHeader, ToolbarBHeader and
        /// ToolbarCHeader, changing it is not announced to bindings.
        /// </summary>
        public string ToolbarAHeader { get; set; }

        /// <summary>
        /// Toolbar B slot 1 command; an auto-property that starts as the constructor's placeholder.
        /// </summary>
        public ICommand ToolbarBFunction1 {get; set; }

        /// <summary>
        /// Header for the first toolbar B button; it alone decides that button's visibility.
        /// </summary>
        public string ToolbarBFunction1ButtonHeader
        {
            get { return toolbarBFunction1ButtonHeader; }
            set
            {
                if (value == toolbarBFunction1ButtonHeader) return;
                toolbarBFunction1ButtonHeader = value;
                OnPropertyChanged("ToolbarBFunction1ButtonHeader");
                // Announces the Visibility this header decides.
                OnPropertyChanged("ToolbarBFunction1Visibility");
            }
        }

        /// <summary>
        /// Style of the first toolbar B button.
        /// </summary>
        public Style ToolbarBFunction1ButtonStyle
        {
            get { return toolbarBFunction1ButtonStyle; }
            set { toolbarBFunction1ButtonStyle = value; }
        }

        /// <summary>
        /// Visible only for a non-empty ToolbarBFunction1ButtonHeader.
        /// </summary>
        public Visibility ToolbarBFunction1Visibility
        {
            get
            {
                if (!string.IsNullOrEmpty(ToolbarBFunction1ButtonHeader))
                {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Toolbar B slot 2 command; not announced.
        /// </summary>
        public ICommand ToolbarBFunction2 { get; set; }

        /// <summary>
        /// Header for the second toolbar B button.
        /// </summary>
        public string ToolbarBFunction2ButtonHeader
        {
            get { return toolbarBFunction2ButtonHeader; }
            set
            {
                if (value == toolbarBFunction2ButtonHeader) return;
                toolbarBFunction2ButtonHeader = value;
                OnPropertyChanged("ToolbarBFunction2ButtonHeader");
                // Announces the Visibility this header decides.
                OnPropertyChanged("ToolbarBFunction2Visibility");
            }
        }

        /// <summary>
        /// Style of the second toolbar B button.
        /// </summary>
        public Style ToolbarBFunction2ButtonStyle
        {
            get { return toolbarBFunction2ButtonStyle; }
            set { toolbarBFunction2ButtonStyle = value; }
        }

        /// <summary>
        /// Collapsed for null or empty header text.
        /// </summary>
        public Visibility ToolbarBFunction2Visibility
        {
            get
            {
                if (!string.IsNullOrEmpty(ToolbarBFunction2ButtonHeader))
                {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Toolbar B slot 3 command; not announced.
        /// </summary>
        public ICommand ToolbarBFunction3 {get; set;}

        /// <summary>
        /// Header for the third toolbar B button.
        /// </summary>
        public string ToolbarBFunction3ButtonHeader
        {
            get { return toolbarBFunction3ButtonHeader; }
            set
            {
                if (value == toolbarBFunction3ButtonHeader) return;
                toolbarBFunction3ButtonHeader = value;
                OnPropertyChanged("ToolbarBFunction3ButtonHeader");
                // Announces the Visibility this header decides.
                OnPropertyChanged("ToolbarBFunction3Visibility");
            }
        }

        /// <summary>
        /// Style of the third toolbar B button.
        /// </summary>
        public Style ToolbarBFunction3ButtonStyle
        {
            get { return toolbarBFunction3ButtonStyle; }
            set { toolbarBFunction3ButtonStyle = value; }
        }

        /// <summary>
        /// Worked out from ToolbarBFunction3ButtonHeader on each read.
        /// </summary>
        public Visibility ToolbarBFunction3Visibility
        {
            get
            {
                if (!string.IsNullOrEmpty(ToolbarBFunction3ButtonHeader))
                {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Toolbar B slot 4 command; not announced.
        /// </summary>
        public ICommand ToolbarBFunction4 {get; set; }

        /// <summary>
        /// Header for the fourth toolbar B button.
        /// </summary>
        public string ToolbarBFunction4ButtonHeader
        {
            get { return toolbarBFunction4ButtonHeader; }
            set
            {
                if (value == toolbarBFunction4ButtonHeader) return;
                toolbarBFunction4ButtonHeader = value;
                OnPropertyChanged("ToolbarBFunction4ButtonHeader");
                // Announces the Visibility this header decides.
                OnPropertyChanged("ToolbarBFunction4Visibility");
            }
        }

        /// <summary>
        /// Style of the fourth toolbar B button.
        /// </summary>
        public Style ToolbarBFunction4ButtonStyle
        {
            get { return toolbarBFunction4ButtonStyle; }
            set { toolbarBFunction4ButtonStyle = value; }
        }

        /// <summary>
        /// Visible only for non-empty header text.
        /// </summary>
        public Visibility ToolbarBFunction4Visibility
        {
            get
            {
                if (!string.IsNullOrEmpty(ToolbarBFunction4ButtonHeader))
                {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Toolbar B slot 5 command; not announced.
        /// </summary>
        public ICommand ToolbarBFunction5 { get; set; }

        /// <summary>
        /// Header for the fifth toolbar B button.
        /// </summary>
        public string ToolbarBFunction5ButtonHeader
        {
            get { return toolbarBFunction5ButtonHeader; }
            set
            {
                if (value == toolbarBFunction5ButtonHeader) return;
                toolbarBFunction5ButtonHeader = value;
                OnPropertyChanged("ToolbarBFunction5ButtonHeader");
                // Announces the Visibility this header decides.
                OnPropertyChanged("ToolbarBFunction5Visibility");
            }
        }

        /// <summary>
        /// Style of the fifth toolbar B button.
        /// </summary>
        public Style ToolbarBFunction5ButtonStyle
        {
            get { return toolbarBFunction5ButtonStyle; }
            set { toolbarBFunction5ButtonStyle = value; }
        }


        /// <summary>
        /// Collapsed while ToolbarBFunction5ButtonHeader is null or empty.
        /// </summary>
        public Visibility ToolbarBFunction5Visibility
        {
            get
            {
                if (!string.IsNullOrEmpty(ToolbarBFunction5ButtonHeader))
                {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Title of toolbar B. It is backed by a field and announces changes, unlike
        /// ToolbarAHeader.
        /// </summary>
        public string ToolbarBHeader
        {
            get { return toolbarBHeader; }
            set
            {
                if (value == toolbarBHeader) return;
                toolbarBHeader = value;
                OnPropertyChanged("ToolbarBHeader");
            }
        }

        /// <summary>
        /// Toolbar C slot 1 command; an auto-property that starts as the constructor's placeholder.
        /// </summary>
        public ICommand ToolbarCFunction1 {get; set; }

        /// <summary>
        /// Header for the first toolbar C button.
        /// </summary>
        public string ToolbarCFunction1ButtonHeader
        {
            get { return toolbarCFunction1ButtonHeader; }
            set
            {
                if (value == toolbarCFunction1ButtonHeader) return;
                toolbarCFunction1ButtonHeader = value;
                OnPropertyChanged("ToolbarCFunction1ButtonHeader");
                // Announces the Visibility this header decides.
                OnPropertyChanged("ToolbarCFunction1Visibility");
            }
        }

        /// <summary>
        /// Style of the first toolbar C button.
        /// </summary>
        public Style ToolbarCFunction1ButtonStyle
        {
            get { return toolbarCFunction1ButtonStyle; }
            set { toolbarCFunction1ButtonStyle = value; }
        }

        /// <summary>
        /// Visible only for a non-empty ToolbarCFunction1ButtonHeader.
        /// </summary>
        public Visibility ToolbarCFunction1Visibility
        {
            get
            {
                if (!string.IsNullOrEmpty(ToolbarCFunction1ButtonHeader))
                {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Toolbar C slot 2 command; not announced.
        /// </summary>
        public ICommand ToolbarCFunction2 {get; set;}

        /// <summary>
        /// Header for the second toolbar C button.
        /// </summary>
        public string ToolbarCFunction2ButtonHeader
        {
            get { return toolbarCFunction2ButtonHeader; }
            set
            {
                if (value == toolbarCFunction2ButtonHeader) return;
                toolbarCFunction2ButtonHeader = value;
                OnPropertyChanged("ToolbarCFunction2ButtonHeader");
                // Announces the Visibility this header decides.
                OnPropertyChanged("ToolbarCFunction2Visibility");
            }
        }

        /// <summary>
        /// Style of the second toolbar C button.
        /// </summary>
        public Style ToolbarCFunction2ButtonStyle
        {
            get { return toolbarCFunction2ButtonStyle; }
            set { toolbarCFunction2ButtonStyle = value; }
        }

        /// <summary>
        /// Worked out from the header on each read.
        /// </summary>
        public Visibility ToolbarCFunction2Visibility
        {
            get
            {
                if (!string.IsNullOrEmpty(ToolbarCFunction2ButtonHeader))
                {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Toolbar C slot 3 command; not announced.
        /// </summary>
        public ICommand ToolbarCFunction3 {get; set;}

        /// <summary>
        /// Header for the third toolbar C button.
        /// </summary>
        public string ToolbarCFunction3ButtonHeader
        {
            get { return toolbarCFunction3ButtonHeader; }
            set
            {
                if (value == toolbarCFunction3ButtonHeader) return;
                toolbarCFunction3ButtonHeader = value;
                OnPropertyChanged("ToolbarCFunction3ButtonHeader");
                // Announces the Visibility this header decides.
                OnPropertyChanged("ToolbarCFunction3Visibility");
            }
        }

        /// <summary>
        /// Style of the third toolbar C button.
        /// </summary>
        public Style ToolbarCFunction3ButtonStyle
        {
            get { return toolbarCFunction3ButtonStyle; }
            set { toolbarCFunction3ButtonStyle = value; }
        }

        /// <summary>
        /// Collapsed for null or empty header text.
        /// </summary>
        public Visibility ToolbarCFunction3Visibility
        {
            get
            {
                if (!string.IsNullOrEmpty(ToolbarCFunction3ButtonHeader))
                {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Toolbar C slot 4 command; not announced.
        /// </summary>
        public ICommand ToolbarCFunction4 {get; set;}

        /// <summary>
        /// Header for the fourth toolbar C button.
        /// </summary>
        public string ToolbarCFunction4ButtonHeader
        {
            get { return toolbarCFunction4ButtonHeader; }
            set
            {
                if (value == toolbarCFunction4ButtonHeader) return;
                toolbarCFunction4ButtonHeader = value;
                OnPropertyChanged("ToolbarCFunction4ButtonHeader");
                // Announces the Visibility this header decides.
                OnPropertyChanged("ToolbarCFunction4Visibility");
            }
        }

        /// <summary>
        /// Style of the fourth toolbar C button.
        /// </summary>
        public Style ToolbarCFunction4ButtonStyle
        {
            get { return toolbarCFunction4ButtonStyle; }
            set { toolbarCFunction4ButtonStyle = value; }
        }

        /// <summary>
        /// Visible only for non-empty header text.
        /// </summary>
        public Visibility ToolbarCFunction4Visibility
        {
            get
            {
                if (!string.IsNullOrEmpty(ToolbarCFunction4ButtonHeader))
                {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Toolbar C slot 5 command; not announced.
        /// </summary>
        public ICommand ToolbarCFunction5 {get; set; }

        /// <summary>
        /// Header for the fifth toolbar C button.
        /// </summary>
        public string ToolbarCFunction5ButtonHeader
        {
            get { return toolbarCFunction5ButtonHeader; }
            set
            {
                if (value == toolbarCFunction5ButtonHeader) return;
                toolbarCFunction5ButtonHeader = value;
                OnPropertyChanged("ToolbarCFunction5ButtonHeader");
                // Announces the Visibility this header decides.
                OnPropertyChanged("ToolbarCFunction5Visibility");
            }
        }

        /// <summary>
        /// Style of the fifth toolbar C button.
        /// </summary>
        public Style ToolbarCFunction5ButtonStyle
        {
            get { return toolbarCFunction5ButtonStyle; }
            set { toolbarCFunction5ButtonStyle = value; }
        }


        /// <summary>
        /// Worked out from ToolbarCFunction5ButtonHeader on each read.
        /// </summary>
        public Visibility ToolbarCFunction5Visibility
        {
            get
            {
                if (!string.IsNullOrEmpty(ToolbarCFunction5ButtonHeader))
                {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Title of toolbar C; backed by a field and announces changes.
        /// </summary>
        public string ToolbarCHeader
        {
            get { return toolbarCHeader; }
            set
            {
                if (value == toolbarCHeader) return;
                toolbarCHeader = value;
                OnPropertyChanged("ToolbarCHeader");
            }
        }

        /// <summary>
        /// An auto-property whose default is Visibility.Visible, because Visible is the enum's zero
        /// value. Changes are not announced.
        /// </summary>
        public Visibility ToolbarEditVisibility {get; set;}

        /// <summary>
        /// Only the announcing properties need backing fields. Finish commands 1 to 4 are stored
        /// here; the other command slots keep their values in auto-property storage.
        /// </summary>
        private ICommand finishFunction1;
        private string finishFunction1ButtonHeader;
        private ICommand finishFunction2;
        private string finishFunction2ButtonHeader;
        private ICommand finishFunction3;
        private string finishFunction3ButtonHeader;
        private ICommand finishFunction4;
        private string finishFunction4ButtonHeader;
        /// <summary>
        /// There is no command field for finish slot 5, because FinishFunction5 is an
        /// auto-property.
        /// </summary>
        private string finishFunction5ButtonHeader;
        private string finishToolBarHeader;
        /// <summary>
        /// Header fields start null, so every button starts Collapsed until its header is set.
        /// </summary>
        private string toolbarAFunction1ButtonHeader;
        private string toolbarAFunction2ButtonHeader;
        private string toolbarAFunction3ButtonHeader;
        private string toolbarAFunction4ButtonHeader;
        private string toolbarAFunction5ButtonHeader;
        private string toolbarBFunction1ButtonHeader;
        private string toolbarBFunction2ButtonHeader;
        private string toolbarBFunction3ButtonHeader;
        private string toolbarBFunction4ButtonHeader;
        private string toolbarBFunction5ButtonHeader;
        /// <summary>
        /// Backing store for the announced toolbar B title.
        /// </summary>
        private string toolbarBHeader;
        private string toolbarCFunction1ButtonHeader;
        private string toolbarCFunction2ButtonHeader;
        private string toolbarCFunction3ButtonHeader;
        private string toolbarCFunction4ButtonHeader;
        private string toolbarCFunction5ButtonHeader;
        /// <summary>
        /// Backing store for the announced toolbar C title.
        /// </summary>
        private string toolbarCHeader;

        //the style variables need to be at the end of the private variable list:
        private Style finishFunction1ButtonStyle = Application.Current.Resources["ButtonCommandToolBarStyle"] as Style;
        /// <summary>
        /// Every slot has its own field, but all start from the same lookup. The as cast yields
        /// null if the resource entry is not a Style.
        /// </summary>
        private Style finishFunction2ButtonStyle = Application.Current.Resources["ButtonCommandToolBarStyle"] as Style;
        private Style finishFunction3ButtonStyle = Application.Current.Resources["ButtonCommandToolBarStyle"] as Style;
        private Style finishFunction4ButtonStyle = Application.Current.Resources["ButtonCommandToolBarStyle"] as Style;
        private Style finishFunction5ButtonStyle = Application.Current.Resources["ButtonCommandToolBarStyle"] as Style;
        /// <summary>
        /// Toolbar A styles are initialised the same way.
        /// </summary>
        private Style toolbarAFunction1ButtonStyle = Application.Current.Resources["ButtonCommandToolBarStyle"] as Style;
        private Style toolbarAFunction2ButtonStyle = Application.Current.Resources["ButtonCommandToolBarStyle"] as Style;
        private Style toolbarAFunction3ButtonStyle = Application.Current.Resources["ButtonCommandToolBarStyle"] as Style;
        private Style toolbarAFunction4ButtonStyle = Application.Current.Resources["ButtonCommandToolBarStyle"] as Style;
        private Style toolbarAFunction5ButtonStyle = Application.Current.Resources["ButtonCommandToolBarStyle"] as Style;
        /// <summary>
        /// Toolbar B styles are initialised the same way.
        /// </summary>
        private Style toolbarBFunction1ButtonStyle = Application.Current.Resources["ButtonCommandToolBarStyle"] as Style;
        private Style toolbarBFunction2ButtonStyle = Application.Current.Resources["ButtonCommandToolBarStyle"] as Style;
        private Style toolbarBFunction3ButtonStyle = Application.Current.Resources["ButtonCommandToolBarStyle"] as Style;
        private Style toolbarBFunction4ButtonStyle = Application.Current.Resources["ButtonCommandToolBarStyle"] as Style;
        private Style toolbarBFunction5ButtonStyle = Application.Current.Resources["ButtonCommandToolBarStyle"] as Style;
        /// <summary>
        /// Toolbar C styles are initialised the same way.
        /// </summary>
        private Style toolbarCFunction1ButtonStyle = Application.Current.Resources["ButtonCommandToolBarStyle"] as Style;
        private Style toolbarCFunction2ButtonStyle = Application.Current.Resources["ButtonCommandToolBarStyle"] as Style;
        private Style toolbarCFunction3ButtonStyle = Application.Current.Resources["ButtonCommandToolBarStyle"] as Style;
        private Style toolbarCFunction4ButtonStyle = Application.Current.Resources["ButtonCommandToolBarStyle"] as Style;
        private Style toolbarCFunction5ButtonStyle= Application.Current.Resources["ButtonCommandToolBarStyle"] as Style;


        #endregion

        #region Methods
        /// <summary>
        /// Built anew on every read rather than cached, so no two slots share an instance. Its
        /// action ignores the parameter and does nothing, and its second delegate returns false for
        /// any parameter. Because it is static, the constructor can use it.
        /// </summary>
        static ICommand NullCommand { get{return new RelayCommand(o => {},o => false) ;} }

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate to a local first means a subscriber removed on another thread
            // between the null check and the call cannot invalidate the check. With no
            // subscribers, nothing is raised.
            var handler = PropertyChanged;
            // The sender is this control, and the name is passed through unchecked.
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// When this runs, the control becomes its own DataContext and replaces any DataContext
        /// inherited from its parent. Descendant bindings with no explicit source then read the
        /// properties above; before it runs, they use the inherited context. Running it again just
        /// reassigns the same value.
        /// </summary>
        void UserControlLoaded(object sender, RoutedEventArgs e)
        {
            DataContext = this;
        }
        #endregion
    }
}
