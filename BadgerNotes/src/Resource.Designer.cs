#pragma warning disable 1591

namespace BadgerNotes {
	
	
	/// <summary>
	///  Fake class to allow for intelisense and compilation on non Android projects using Android resources
	/// </summary>
	public class Resource : global::_Microsoft.Android.Resource.Designer.ResourceConstant {
	}
}
#pragma warning restore 1591
