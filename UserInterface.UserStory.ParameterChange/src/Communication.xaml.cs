/*
 * Builds the communication settings page from the device's I/O type. On load it picks two child
 * views for that type, places them in two panels and then treats them, together with the fixed
 * global RS485 and impulse panels, as one unit for change checks, validation and commit. Data
 * binding is started once so the I/O type can be read, and started again after the child list has
 * been rebuilt, before the view model is finalized.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Norvatec.FlowGate500.Driver.Contracts;
using Norvatec.FlowGate500.UserInterface.UserStory.Contracts;

namespace Norvatec.FlowGate500.UserInterface.UserStory.ParameterChange
{
	/// <summary>
	/// Interaction logic for Communication.xaml
	/// </summary>
	public partial class Communication : IView
	{
        /// <summary>
        /// This list is empty until the first Loaded event has chosen the child views.
        /// </summary>
        private List<IViewPreviewInfo> childviews = new List<IViewPreviewInfo>();
        /// <summary>
        /// This name is passed both to the view model and to each child view when binding starts.
        /// </summary>
        private readonly string userStoryName = "Communication";

		public Communication()
		{
			this.InitializeComponent();
		}

		/// <summary>
		/// Stays null on the first load if the I/O type matches none of the cases in
		/// SetConfiguration, and its panel is then left empty.
		/// </summary>
		public IViewPreviewInfo ChildView1 { get; private set; }
        public IViewPreviewInfo ChildView2 { get; private set; }

		public override bool ContainsUnwrittenChanges
		{
		    // Null entries are skipped, and the result is false while the list is still empty.
		    get { return childviews.Any(info => info != null && info.ContainsUnwrittenChanges); }
		}

		public override bool ContainsWritableValues
		{
            get { return childviews.Any(info => info != null && info.ContainsWritableValues); }
        }

		public override bool HasValidationErrors
		{
			get { return childviews.Any(info => info != null  && info.HasValidationErrors); }
		}

		public override void CommitChanges()
		{
			// Only the child views receive the commit call; the container's own view model is not
			// called here.
			foreach (var childview in childviews.Where(childview => childview != null))
			{ childview.CommitChanges(); }
		}

        /// <summary>
        /// The first StartDataBinding binds the view model (the child list is still empty on a
        /// first load) so that ViewModel.IOType can be read.
        /// </summary>
        public void UserStoryLoaded(object sender, RoutedEventArgs e)
        {
			// The container reads the I/O type here; the child views chosen for it are bound below.
			this.StartDataBinding();

            this.SetConfiguration(ViewModel.IOType);

            // Clearing first keeps a later Loaded event from adding a second copy of a child view.
            this.ChildPanel1.Children.Clear();
            if (this.ChildView1 != null)
            {
                // The cast throws if a child view is not a UserControl.
                ChildPanel1.Children.Add((UserControl)this.ChildView1);
            }

            this.ChildPanel2.Children.Clear();
            if (this.ChildView2 != null)
            {
                ChildPanel2.Children.Add((UserControl)this.ChildView2);
            }

            // Rebuilt on each load so that the checks, commit and second binding pass use the
            // views that were just chosen.
            this.childviews = new List<IViewPreviewInfo>
                                  {
                                      this.ChildView1,
                                      this.ChildView2,
                                      this.CommunicationGlobalRS485,
                                      this.CommunicationGlobalImpulse
                                  };
            // This pass binds the view model again and every non-null entry in the new list.
            this.StartDataBinding();
            ViewModel.FinalizeDataBinding();
        }

        /// <summary>
        /// For example, Encoder gives a power status view in the first panel, an encoder view in
        /// the second, and a collapsed global RS485 panel. A value that matches no case leaves both
        /// properties as they were.
        /// </summary>
        private void SetConfiguration(DeviceTypeKey.IOTypeFeature ioType)
        {
            switch (ioType)
            {
                case DeviceTypeKey.IOTypeFeature.RS485:
                    this.ChildView1 = new CommunicationDOPowerStatus();
                    this.ChildView2 = new CommunicationRS485();
                    break;

                case DeviceTypeKey.IOTypeFeature.NF:
                    this.ChildView1 = new CommunicationDOPowerStatus();
                    this.ChildView2 = new CommunicationDOLF();
                    // Only RS485 shows the global RS485 panel. The other cases hide it, but it
                    // remains in childviews for the checks and for commit.
                    this.CommunicationGlobalRS485.Visibility = Visibility.Collapsed;
                    break;

                case DeviceTypeKey.IOTypeFeature.Encoder:
                    this.ChildView1 = new CommunicationDOPowerStatus();
                    this.ChildView2 = new CommunicationDOEncoder();
                    this.CommunicationGlobalRS485.Visibility = Visibility.Collapsed;
                    break;

                case DeviceTypeKey.IOTypeFeature.HF:
                    this.ChildView1 = new CommunicationDOPowerStatus();
                    this.ChildView2 = new CommunicationDOHF();
                    this.CommunicationGlobalRS485.Visibility = Visibility.Collapsed;
                    break;

                case DeviceTypeKey.IOTypeFeature.ImpulseEncoder:
                    this.ChildView1 = new CommunicationDOLFPlugB();
                    this.ChildView2 = new CommunicationDOEncoder();
                    this.CommunicationGlobalRS485.Visibility = Visibility.Collapsed;
                    break;
            }
        }

        /// <summary>
        /// Binds the view model first, then each non-null child view, all under "Communication".
        /// </summary>
        private void StartDataBinding()
        {
            ViewModel.StartDataBinding(this.userStoryName);

            foreach (var childview in childviews.Where(childview => childview != null))
            {
                childview.StartDataBinding(this.userStoryName);
            }
        }

		private void UserStoryUnloaded(object sender, RoutedEventArgs e)
		{
			// The child views' bindings are not cleared here.
			this.ViewModel.ClearDataBinding();
		}	
	}
}
