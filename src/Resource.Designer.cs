#pragma warning disable 1591

namespace RENNERIX {
	
	
	/// <summary>
	/// Fallback Resource class. This file will be converted into a .Net MAUI ResourceDesigner
	/// containing references to correct resource sections.
	/// </summary>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("MAUI", "")]
	[System.ObsoleteAttribute("Use `using static Microsoft.Maui.Controls.Resource;` to reference values from this class.")]
	public partial class Resource : global::_Microsoft.Android.Resource.Designer.ResourceConstant {
	}
}
#pragma warning restore 1591
