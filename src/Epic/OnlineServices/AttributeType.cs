/*
 * Declares the four attribute value types, numbered from 0 to 3.
 */
namespace Epic.OnlineServices
{
	public enum AttributeType
	{
		Boolean = 0,
		Int64 = 1,
		Double = 2,
		String = 3
	}
}
