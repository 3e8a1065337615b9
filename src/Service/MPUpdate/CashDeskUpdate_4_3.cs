/*
 * Runs the shared CASHIER and DCARD index rebuild as the cash desk 4.3 step.
 */
using QuaneRen.MP2003.DataProviders;
using QuaneRen.MP2003.Globals;
using QuaneRen.Globals;

namespace QuaneRen.MP2003.Update
{
	internal class CashDeskUpdate_4_3 : IndexParentUpdate
	{
		public CashDeskUpdate_4_3() :
			base( "4.3" , SystemType.CashDesk )
		{
		}
	}
}
