/*
 * Code-behind for the commissioning volume conversion view: after loading its markup it hands its
 * view model to ChildViewBase, and re-exposes the base class's unwritten-changes and
 * writable-values flags as members of this type.
 */
namespace Norvatec.FlowGate500.UserInterface.Commissioning
{
    using UserInterface.UserStory.Base;

    /// <summary>
    /// Interaction logic for CommissioningVolumeConversion.xaml
    /// </summary>
    public partial class CommissioningVolumeConversion : ChildViewBase
    {
        public CommissioningVolumeConversion()
        {
            this.InitializeComponent();
            base.ViewModel = this.ViewModel;
        }

        public new bool ContainsUnwrittenChanges
        {
            get
            {
                return base.ContainsUnwrittenChanges;
            }
        }

        public new bool ContainsWritableValues
        {
            get
            {
                return base.ContainsWritableValues;
            }
        }

        /// <summary>
        /// Forwards the commit request unchanged to the view model, which performs the actual
        /// commit.
        /// </summary>
        public void CommitChanges()
        {
            this.ViewModel.CommitChanges();
        }
    }
}
