/*
 * Maps a system type and major/minor version to one update class and runs it against the database.
 * Only the listed combinations are handled, and TSServer 4.2 additionally requires an MSSQL
 * engine. Any other combination throws MPException built from ScriptNotFound, the system, the
 * engine and "major.minor". A new update object is created on each call.
 */
using QuaneRen.MP2003.DataProviders;
using QuaneRen.MP2003.Globals;
using QuaneRen.Globals;

namespace QuaneRen.MP2003.Update
{
	public class UpdateService
	{
		public void Run( IMPDataBase dataBase , SystemType systemType , ushort majorVer , ushort minorVer )
		{
			if ( systemType == SystemType.CashDesk && majorVer == 4 && minorVer == 1 )
			{
				new CashDeskUpdate_4_1().Run( dataBase );
			}
			else if ( systemType == SystemType.CashDesk && majorVer == 4 && minorVer == 3 )
			{
				new CashDeskUpdate_4_3().Run( dataBase );
			}
			else if ( systemType == SystemType.CashDesk && majorVer == 4 && minorVer == 22 )
			{
				new CashDeskUpdate_4_22().Run( dataBase );
			}
			else if ( systemType == SystemType.DataServer && majorVer == 4 && minorVer == 4 )
			{
				new DataServerUpdate_4_4().Run( dataBase );
			}
			else if ( systemType == SystemType.DataServer && majorVer == 4 && minorVer == 10 )
			{
				new DataServerUpdate_4_10().Run( dataBase );
			}
			else if ( systemType == SystemType.SAManager && majorVer == 4 && minorVer == 3 )
			{
				new SAManagerUpdate_4_3().Run( dataBase );
			}
			else if ( systemType == SystemType.SAManager && majorVer == 4 && minorVer == 6 )
			{
				new SAManagerUpdate_4_6().Run( dataBase );
			}
			else if ( systemType == SystemType.TSServer && dataBase.GetEngineType() == DBType.MSSQL && majorVer == 4 && minorVer == 2 )
			{
				new TSServerUpdate_4_2().Run( dataBase );
			}
			else
			{
				// For example, majorVer 4 and minorVer 5 give "4.5".
				string ver = string.Format( "{0}.{1}" , majorVer , minorVer );
				string message = string.Format( CultureStrings.ScriptNotFound , systemType.ToString() , dataBase.GetEngineType().ToString() , ver );
				throw new MPException( message );
			}
		}
	}
}
