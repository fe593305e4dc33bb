#pragma warning disable 1591

namespace Dalladex.Fentevik.Guide.Android {
	
	
	// The ids of the head's resources (Resources/drawable, Resources/mipmap, Resources/values/styles.xml).
	public partial class Resource {
		
		public partial class Drawable {
			static Drawable() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			// aapt resource value: 0x7f080000
			public const int notify_icon = 2131230720;
			
			// aapt resource value: 0x7f080001
			public const int star = 2131230721;
			
			// aapt resource value: 0x7f080002
			public const int yellowstar = 2131230722;
			
			private Drawable() {
			}
		}
		
		public partial class Mipmap {
			static Mipmap() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			// aapt resource value: 0x7f0d0000
			public const int ic_launcher = 2131558400;
			
			// aapt resource value: 0x7f0d0001
			public const int ic_launcher_round = 2131558401;
			
			private Mipmap() {
			}
		}
		
		public partial class Style {
			
			// aapt resource value: 0x7f0e0000
			public const int MainTheme = 2131623936;
			
			// aapt resource value: 0x7f0e0001
			public const int StartUpAppTheme = 2131623937;
		}
	}
}
#pragma warning restore 1591
