// Engine stand-in: UnityEngine.Assertions. The game imports the namespace but calls none of Assert's methods.
namespace UnityEngine.Assertions
{
	public static class Assert
	{
	}
}
