using System;
using System.Collections.Generic;
using System.Windows.Input;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Shared;
using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Sessions
{
    /// <summary>
    /// Lists the registration options that admit to a session; the host closes the popup on
    /// NeedToClose.
    /// </summary>
    public class RequiredOptionsForSessionViewModel : BaseViewModel
    {
        public event Action NeedToClose;

        public RequiredOptionsForSessionViewModel()
        { }

        public RequiredOptionsForSessionViewModel(List<string> requiredOptions)
        {
            RequiredOptions = requiredOptions ?? new List<string>();
            CloseCommand = new Command(() => NeedToClose?.Invoke());
        }

        public List<string> RequiredOptions { get; }

        public ICommand CloseCommand { get; }
    }
}
