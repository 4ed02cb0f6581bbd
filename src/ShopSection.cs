/*
 * Gives the shop its own MenuSection type, which SectionManager checks with "is ShopSection".
 */
using UnityEngine;

public class ShopSection : MenuSection {

	#region Default Methods
	#endregion
}
