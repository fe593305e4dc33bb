/*
 * View-model contract: property-change notification plus a settable busy flag.
 */
using System.ComponentModel;

namespace Dalladex.Fentevik.LeadRetrieval.PCL.ViewModel.Interfaces {

    public interface IViewModel : INotifyPropertyChanged {

        bool IsBusy { get; set; }

    }
}
