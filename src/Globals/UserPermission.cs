/*
 * Numeric codes for permission objects, nested under UserPermission.
 */
namespace QuaneRen.MP2003.Globals
{
	public class UserPermission
	{
		public enum PermissionObject
		{
			CanPrintCheck = 1 ,
			Print = 2
		}
	}
}
