/*
 * Runs the shared user privilege value conversion as the data server 4.10 step.
 */
using QuaneRen.MP2003.Globals;
using QuaneRen.Globals;

namespace QuaneRen.MP2003.Update
{
	internal class DataServerUpdate_4_10 : UserPvgParentUpdate
	{
		public DataServerUpdate_4_10() :
			base( "4.10" , SystemType.DataServer )
		{
		}
	}
}
