#pragma warning disable 1591

namespace Dalladex.Fentevik.Guide.Android {
	
	
	/// <summary>Gets references to application resources (drawables, strings, layouts, et cetera). Is updated at compilation time.</summary>
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "13.2.2.120")]
	public partial class Resource {
		static Resource() {
			global::Android.Runtime.ResourceIdManager.UpdateIdValues();
		}
	}
}
#pragma warning restore 1591
