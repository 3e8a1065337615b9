using System;
using System.Collections.Generic;
using System.IO;
using FirebirdSql.Data.FirebirdClient;
using FirebirdSql.Data.Isql;
using QuaneRen.MP2003.DataProviders;
using QuaneRen.MP2003.Globals;
using Xunit;

namespace QuaneRen.MP2003.Update.Tests
{
	// каждый тест получает свою новую встроенную базу Firebird из db/schema.sql
	public class UpdateServiceTests : IDisposable
	{
		readonly string fileName = Path.Combine( Path.GetTempPath() , Guid.NewGuid() + ".fdb" );
		readonly FbConnection connection;

		public UpdateServiceTests()
		{
			string connectionString = "Database=" + fileName + ";ServerType=1;User=SYSDBA;ClientLibrary=libfbclient.so.2;Pooling=false";
			FbConnection.CreateDatabase( connectionString );
			connection = new FbConnection( connectionString );
			connection.Open();
			FbScript script = new FbScript( File.ReadAllText( Path.Combine( AppContext.BaseDirectory , "schema.sql" ) ) );
			script.Parse();
			FbBatchExecution batch = new FbBatchExecution( connection );
			batch.AppendSqlStatements( script );
			batch.Execute();
		}

		public void Dispose()
		{
			connection.Dispose();
			File.Delete( fileName );
		}

		// запускает обновление так же, как example, и возвращает то, что записано в лог
		string Run( SystemType systemType , ushort majorVer , ushort minorVer )
		{
			TextWriter console = Console.Out;
			StringWriter log = new StringWriter();
			Console.SetOut( log );
			try
			{
				new UpdateService().Run( new MPDataBase( connection , DBType.Firebird ) , systemType , majorVer , minorVer );
			}
			finally
			{
				Console.SetOut( console );
			}
			return log.ToString();
		}

		void Execute( params string[] queries )
		{
			foreach ( string query in queries )
				using ( FbCommand command = new FbCommand( query , connection ) )
					command.ExecuteNonQuery();
		}

		List<string> Select( string query )
		{
			List<string> rows = new List<string>();
			using ( FbCommand command = new FbCommand( query , connection ) )
			using ( FbDataReader reader = command.ExecuteReader() )
				while ( reader.Read() )
				{
					object[] values = new object[ reader.FieldCount ];
					reader.GetValues( values );
					rows.Add( string.Join( "," , values ).Trim() );
				}
			return rows;
		}

		[Fact]
		public void MissingScriptThrowsScriptNotFound()
		{
			MPException e = Assert.Throws<MPException>( () => Run( SystemType.CashDesk , 9 , 9 ) );
			Assert.Equal( "Update Script is missing for «CashDesk» database «Firebird» version «9.9»" , e.Message );
			e = Assert.Throws<MPException>( () => Run( SystemType.TSServer , 4 , 2 ) );
			Assert.Equal( "Update Script is missing for «TSServer» database «Firebird» version «4.2»" , e.Message );
		}
	}
}
