using System.ComponentModel;
using System.Windows.Controls;
using Norvatec.FlowGate500.UI.ParameterModification.ViewModels;
using Norvatec.FlowGate500.UserInterface.UserStory.Base;
using Norvatec.FlowGate500.UserInterface.UserStory.Base.Annotations;

namespace Norvatec.FlowGate500.UserInterface.UserStory.ParameterChange
{
    /// <summary>
    /// Interaction logic for CommunicationPreview.xaml
    /// </summary>
    public partial class CommunicationPreview : ChildViewBase, INotifyPropertyChanged
    {
        private string previewInformation1;
        private string previewInformation2;

        /// <summary>
        /// Initializes a new instance of the <see cref="CommunicationPreview" /> class.
        /// </summary>
        public CommunicationPreview()
        {
            InitializeComponent();

            // The x:Name field is created inside InitializeComponent, so it is handed to the base
            // class only after that call; earlier it would still be null.
            base.ViewModel = ViewModel;
        }

        /// <summary>
        /// Стартует привязку данных
        /// </summary>
        /// <param name="userStoryName">имя user story</param>
        public new void StartDataBinding(string userStoryName)
        {
            // This method hides the base one rather than overriding it, so it runs only when
            // called through a CommunicationPreview reference.
            ViewModel.StartDataBinding(userStoryName);

            var model = new Communication();
            // Called with null sender and arguments on a Communication made here, not on one shown
            // on screen.
            model.UserStoryLoaded(null, null);
            // A null child view leaves the earlier text as it was.
            if (model.ChildView1 != null)
            {
                PreviewInformation1 = model.ChildView1.PreviewInformation;
            }

            if (model.ChildView2 != null)
            {
                PreviewInformation2 = model.ChildView2.PreviewInformation;
            }
        }

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Получение и установка информации о предварительном просмотре параметра
        /// </summary>
        public string PreviewInformation1
        {
            get
            {
                return previewInformation1;
            }

            set
            {
                // An equal value, null included, raises no notification.
                if (value == previewInformation1)
                {
                    return;
                }

                previewInformation1 = value;
                // The name must match the property exactly, or bound texts will not update.
                OnPropertyChanged("PreviewInformation1");
            }
        }

        /// <summary>
        /// Получение и установка информации о предварительном просмотре параметра
        /// </summary>
        public string PreviewInformation2
        {
            get
            {
                return previewInformation2;
            }

            set
            {
                if (value == previewInformation2)
                {
                    return;
                }

                previewInformation2 = value;
                OnPropertyChanged("PreviewInformation2");
            }
        }

        /// <summary>
        /// Событие изменения значения свойства
        /// </summary>
        /// <param name="propertyName">свойство</param>
        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
