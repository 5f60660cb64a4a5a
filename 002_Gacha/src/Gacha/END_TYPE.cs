/*
 * Enumerates the ways a gacha sequence can end, with NONE at zero.
 */
namespace Gacha{

	public enum END_TYPE{

		NONE,
		SHOP,
		ONE_MORE,
		GET_LIST,
		CLOSE,
		GO_TOP,
	}
}
