/*
 * Holds the state a bound view shows while register sets are downloaded and uploaded: a progress
 * step and a visibility for each direction, plus a list of RegisterInfoSet items for each. Every
 * property setter stores the value and then raises PropertyChanged with the property's name, even
 * when the value is unchanged. Reset hides both directions and sets both progress values to zero.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using Norvatec.FlowGate500.Driver.Contracts;
using System.Windows;

namespace Norvatec.FlowGate500.UserInterface.UserStory.CarExchange.ViewModel
{
    public class CartrigeExchangeViewModel : INotifyPropertyChanged
    {
        private float downloadStep;
        private Visibility _downloadVisbility;
        private float _uploadLoadStep;
        private Visibility _uploadVisibility;
        private ObservableCollection<RegisterInfoSet> downloadList;
        private ObservableCollection<RegisterInfoSet> uploadList;

        public float DownloadStep
        {
            get { return downloadStep; }
            set
            {
                downloadStep = value;
                // The string passed must match the property name exactly, or bindings on this
                // property get no updates.
                OnPropertyChanged("DownloadStep");
            }
        }

        public Visibility DownloadVisibility
        {
            get { return _downloadVisbility; }
            set
            {
                _downloadVisbility = value;
                OnPropertyChanged("DownloadVisibility");
            }
        }
        public float UploadStep
        {
            get { return _uploadLoadStep; }
            set
            {
                _uploadLoadStep = value;
                OnPropertyChanged("UploadStep");
            }
        }
        public Visibility UploadVisibility
        {
            get { return _uploadVisibility; }
            set
            {
                _uploadVisibility = value;
                OnPropertyChanged("UploadVisibility");
            }
        }

        public ObservableCollection<RegisterInfoSet> DownloadList
        {
            get { return downloadList; }
            set
            {
                // Replacing the collection raises a change for DownloadList itself; items added to
                // the current collection are signalled by ObservableCollection, not here.
                downloadList = value;
                OnPropertyChanged("DownloadList");
            }
        }

        public ObservableCollection<RegisterInfoSet> UploadList
        {
            get { return uploadList; }
            set
            {
                uploadList = value;
                OnPropertyChanged("UploadList");
            }

        }

        /// <summary>
        /// Leaves DownloadList and UploadList as they are, so earlier register sets stay in place
        /// after a reset.
        /// </summary>
        public void Reset()
        {
            UploadVisibility = Visibility.Collapsed;
            DownloadVisibility = Visibility.Collapsed;
            DownloadStep = 0;
            UploadStep = 0;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // The delegate is copied to a local first, so a handler removed between the null check
            // and the call cannot cause a null invocation.
            PropertyChangedEventHandler changedEventHandler = PropertyChanged;

            if (changedEventHandler != null)
            {
                changedEventHandler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
