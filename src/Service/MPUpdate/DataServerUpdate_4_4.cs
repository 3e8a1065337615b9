/*
 * Runs the shared CASHIER and DCARD index rebuild as the data server 4.4 step.
 */
using QuaneRen.MP2003.Globals;
using QuaneRen.Globals;

namespace QuaneRen.MP2003.Update
{
	internal class DataServerUpdate_4_4 : IndexParentUpdate
	{
		public DataServerUpdate_4_4() :
			base( "4.4" , SystemType.DataServer )
		{
			
		}
	}
}
