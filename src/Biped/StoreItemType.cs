/*
 * Declares the two store item kinds, Suit at 0 and Outfit at 1.
 */
namespace Biped
{
	public enum StoreItemType
	{
		Suit,
		Outfit
	}
}
