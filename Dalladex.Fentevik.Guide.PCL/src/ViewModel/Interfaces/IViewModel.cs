/*
 * View model contract that adds a settable IsBusy flag to property-change notification.
 */
namespace Dalladex.Fentevik.Guide.PCL.ViewModel.Interfaces
{
    using System.ComponentModel;

    /// <summary>
    /// Interface IViewModel.
    /// </summary>
    public interface IViewModel : INotifyPropertyChanged
    {
        bool IsBusy { get; set; }
    }
}
