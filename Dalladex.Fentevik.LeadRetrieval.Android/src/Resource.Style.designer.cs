#pragma warning disable 1591

namespace Dalladex.Fentevik.LeadRetrieval.Android {
    
    
    /// <summary>
    ///  This is the internal API interface to the application resources.It is used to map non-compile resource identifies such as XML layout defintions (@layout/main_screen)
    ///  and various drawable resources to the application. Designer will not process this file as it is flagged as a generated file and will be overwritten anytime
    ///  the resources are changed.
    ///  It can also be used to retrieve string resources directly (@string/app_name) and other compile-time known IDs.
    /// </summary>
    public partial class Resource {
        
        /// <summary>
        ///  The styles are extracted from the <resources> node in all xml files under the res/values folder of the 
        ///  project space.Each value within the <item> tags are then added to their corresponding 
        ///  section in this Style section
        /// </summary>
        public partial class Style {
            static Style() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Style() {
            }
        }
    }
}
#pragma warning restore 1591
