#pragma warning disable 1591

namespace AutoGRAPHMobile.Droid {
	
	
	public partial class Resource {
		
		public partial class Id {
			
			// aapt resource value: 0x7F0901B4
			public const int toolbar = 2131296692;
			
			static Id() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Id() {
			}
		}
		
		public partial class Layout {
			
			// aapt resource value: 0x7F0C0071
			public const int Toolbar = 2131492977;
			
			static Layout() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Layout() {
			}
		}
	}
}
#pragma warning restore 1591
