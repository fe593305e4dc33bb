#pragma warning disable 1591

namespace Dalladex.Fentevik.LeadRetrieval.PCL.Views
{
    
    
    /// <summary>
    ///                 CaptureLeadByNamePage
    ///             </summary>
    [Xamarin.Forms.Xaml.XamlFilePathAttribute("Views\\CaptureLeadByNamePage.xaml")]
    [global::Xamarin.Forms.Xaml.XamlCompilation(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class CaptureLeadByNamePage : global::Dalladex.Fentevik.LeadRetrieval.PCL.Views.BaseContentPage
    {
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private global::Dalladex.Fentevik.LeadRetrieval.PCL.Views.BaseContentPage CaptureLeadsByNamePage;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private global::Xamarin.Forms.SearchBar SearchBar;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private void __InitComponentRuntime()
        {
            Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(global::Dalladex.Fentevik.LeadRetrieval.PCL.Views.CaptureLeadByNamePage));
            CaptureLeadsByNamePage = this.FindByName<Dalladex.Fentevik.LeadRetrieval.PCL.Views.BaseContentPage>("CaptureLeadsByNamePage");
            SearchBar = this.FindByName<Xamarin.Forms.SearchBar>("SearchBar");
        }
        
        private global::Xamarin.Forms.DataTemplate CreateGroupHeaderTemplate()
        {
            return new global::Xamarin.Forms.DataTemplate(() =>
            {
                var cell = new global::Dalladex.Fentevik.LeadRetrieval.PCL.Controls.GroupHeaderCell();
                global::Xamarin.Forms.Internals.NameScope.SetNameScope(cell, new global::Xamarin.Forms.Internals.NameScope());
                return cell;
            });
        }
    }
}
