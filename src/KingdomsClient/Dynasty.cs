/*
 * Declares an empty Dynasty class with no members inside the client namespace.
 */
namespace KingdomsClient
{
	public class Dynasty
	{
	}
}
