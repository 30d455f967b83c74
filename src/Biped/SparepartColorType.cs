/*
 * Declares the four spare-part colour types, with RAW first at value zero.
 */
namespace Biped
{
	public enum SparepartColorType
	{
		RAW,
		RED,
		YELLOW,
		ORANGE
	}
}
