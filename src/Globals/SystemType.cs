/*
 * System kinds whose databases get separate version update scripts.
 */
namespace QuaneRen.MP2003.Globals
{
	public enum SystemType
	{
		CashDesk ,
		DataServer ,
		SAManager ,
		TSServer
	}
}
