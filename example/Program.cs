/*
 * Command-line entry point that opens a Firebird or SQL Server connection from the arguments, runs
 * UpdateService for the given system type and version, and reports the outcome. It returns 1 when
 * an MPException is caught and 0 on success.
 */
using System;
using System.Data.Common;
using FirebirdSql.Data.FirebirdClient;
using Microsoft.Data.SqlClient;
using QuaneRen.MP2003.DataProviders;
using QuaneRen.MP2003.Globals;

namespace QuaneRen.MP2003.Update.Example
{
	// dotnet run --project example -- <Firebird|MSSQL> "<connection string>" <SystemType> <major> <minor>
	internal static class Program
	{
		static int Main( string[] args )
		{
			DBType engineType = Enum.Parse<DBType>( args[ 0 ] );
			SystemType systemType = Enum.Parse<SystemType>( args[ 2 ] );
			ushort majorVer = ushort.Parse( args[ 3 ] );
			ushort minorVer = ushort.Parse( args[ 4 ] );

			// Any engine name other than Firebird gets a SqlConnection, and the connection is
			// disposed on both return paths.
			using ( DbConnection connection = engineType == DBType.Firebird ? new FbConnection( args[ 1 ] ) : new SqlConnection( args[ 1 ] ) )
			{
				connection.Open();
				try
				{
					new UpdateService().Run( new MPDataBase( connection , engineType ) , systemType , majorVer , minorVer );
				}
				catch ( MPException e )
				{
					Console.WriteLine( e.Message );
					return 1;
				}
			}
			Console.WriteLine( "{0} database updated to version {1}.{2}" , systemType , majorVer , minorVer );
			return 0;
		}
	}
}
