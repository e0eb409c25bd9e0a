/*
 * Static initializer that passes a header pointer straight to Module1.bbh.
 */
namespace BlueDorvidor {
	//--------------------------------------------------
	internal struct BTOBEXHeaderID {
		public static unsafe void Initialize(BTOBEXHeaderID* header) {
			Module1.bbh(header);
		}
	}
}
