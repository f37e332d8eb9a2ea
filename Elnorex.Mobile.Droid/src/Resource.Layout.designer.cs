// The layout ids that the Android build generates into Resource.designer.cs from Resources/layout, which the repo
// does not carry: the splash screen's layout.
namespace Elnorex.Mobile.Droid {
	
	public partial class Resource {
		
		public partial class Layout {
			
			// aapt resource value: 0x7f0c0000
			public const int Startup = 2131492864;
			
			static Layout() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Layout() {
			}
		}
	}
}
