#pragma warning disable 1591

namespace AutoGRAPHMobile.Droid {
	
	
	/// <summary>Class containing all references to resource design time members.</summary>
	public partial class Resource {
		
		public partial class Xml {
			
			/// <summary>@xml/file_paths</summary>
			public const int file_paths = 2131886080;
			
			/// <summary>@xml/image_share_filepaths</summary>
			public const int image_share_filepaths = 2131886081;
			
			/// <summary>@xml/standalone_badge</summary>
			public const int standalone_badge = 2131886082;
			
			/// <summary>@xml/standalone_badge_gravity_bottom_end</summary>
			public const int standalone_badge_gravity_bottom_end = 2131886083;
			
			/// <summary>@xml/standalone_badge_gravity_bottom_start</summary>
			public const int standalone_badge_gravity_bottom_start = 2131886084;
			
			/// <summary>@xml/standalone_badge_gravity_top_start</summary>
			public const int standalone_badge_gravity_top_start = 2131886085;
			
			/// <summary>@xml/standalone_badge_offset</summary>
			public const int standalone_badge_offset = 2131886086;
			
			/// <summary>@xml/switch_thumb</summary>
			public const int switch_thumb = 2131886087;
			
			/// <summary>@xml/xamarin_essentials_fileprovider_file_paths</summary>
			public const int xamarin_essentials_fileprovider_file_paths = 2131886088;
			
			static Xml() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Xml() {
			}
		}
		
		public partial class Styleable {
			
			private Styleable() {
			}
		}
	}
}
#pragma warning restore 1591
