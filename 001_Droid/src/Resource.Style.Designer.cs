#pragma warning disable 1591

namespace Pegasus.Griffin.Droid {
	
	
	/// <summary>Fornece o acesso a todos os recursos.</summary>
	public partial class Resource {
		/// <summary>Fornece o acesso ao recursos de estilo.</summary>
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
