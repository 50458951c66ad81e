/*
 * Refreshes Android resource ID values once, before the nested Style class is first used.
 */
#pragma warning disable 1591

namespace VelriVel.Droid {
	public partial class Resource {
		public partial class Style {
			static Style() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			/// <summary>
			/// Private, so Style cannot be instantiated from outside.
			/// </summary>
			private Style() {
			}
		}
	}
}
#pragma warning restore 1591
