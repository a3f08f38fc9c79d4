/*
 * Holds the string constant naming the common resource group, "Common".
 */
namespace JaldaVel
{
	public class JaldaVelResource
	{
		public const string COMMON = "Common";
	}
}
