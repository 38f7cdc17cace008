/*
 * Picks between two operation kinds: GET is zero and PUT is one.
 */
namespace DDBHelper
{
	public enum DBOperation
	{
		GET,
		PUT
	}
}
