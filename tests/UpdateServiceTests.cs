/*
 * xUnit tests that run UpdateService against a fresh embedded Firebird database and check the
 * resulting rows, catalog entries, log text and exceptions for several script versions. The
 * constructor creates and populates the database file, and Dispose deletes it. Run, Execute and
 * Select let each test update, seed and read back the data. Because Run captures Console output,
 * tests can assert on log messages as well as on thrown messages.
 */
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
			// ServerType=1 selects the embedded server, and pooling is off so disposing the
			// connection releases the file before File.Delete.
			string connectionString = "Database=" + fileName + ";ServerType=1;User=SYSDBA;ClientLibrary=libfbclient.so.2;Pooling=false";
			FbConnection.CreateDatabase( connectionString );
			connection = new FbConnection( connectionString );
			connection.Open();
			// schema.sql is read from the test output directory and executed as a batch of
			// statements.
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
			// Log.Write prints to Console, so swapping the writer captures the log; the finally
			// block restores it even when Run throws.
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
					// Each row becomes its values joined by commas, so 1, 7, 8 gives 1,7,8; Trim
					// strips the padding of fixed-width catalog names.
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

		[Fact]
		public void CashDesk_4_1_DropsSalesForeignKeyOnce()
		{
			const string foreignKeys = "select RDB$CONSTRAINT_NAME from RDB$RELATION_CONSTRAINTS where RDB$RELATION_NAME='SALES' and RDB$CONSTRAINT_TYPE='FOREIGN KEY'";
			Assert.Single( Select( foreignKeys ) );
			Run( SystemType.CashDesk , 4 , 1 );
			Assert.Empty( Select( foreignKeys ) );

			// A repeated run is expected to return normally and only log that the foreign key is
			// not found.
			string log = Run( SystemType.CashDesk , 4 , 1 );
			Assert.Contains( "cannot find foreign key for dcpayments table (for «Firebird»)" , log );
		}

		[Fact]
		public void CashDesk_4_3_RebuildsIndexes()
		{
			// старого индекса DCARDCODE нет: скрипт пишет об этом в лог и всё равно создаёт новый
			Execute( "drop index DCARD_DCARDCODE" );
			string log = Run( SystemType.CashDesk , 4 , 3 );

			// Both indexes must exist under their IDX_ names even though the DCARD one had no
			// predecessor, and only the missing DCARD index is logged.
			Assert.Equal( new[] { "IDX_CASHIER_CASHIERKEY" , "IDX_DCARD_DCARDCODE" } ,
				Select( "select RDB$INDEX_NAME from RDB$INDICES where RDB$RELATION_NAME in ('CASHIER','DCARD') and RDB$INDEX_NAME not starting with 'RDB$' order by 1" ) );
			Assert.Contains( "Index `DCARD`.`DCARDCODE` is missing at database `CashDesk` for «Firebird» version «4.3»" , log );
			Assert.DoesNotContain( "CASHIERKEY" , log );
		}

		[Fact]
		public void CashDesk_4_22_SetsCashReqFromActiveProfileAndDropsPK()
		{
			Execute( "insert into CASHREQ values ( 1 , 0 , 0 )" , "insert into CASHREQ values ( 2 , 3 , 4 )" ,
				"insert into LOCALCASHPROFILE values ( 5 , 6 , 0 )" , "insert into LOCALCASHPROFILE values ( 7 , 8 , 1 )" );
			Run( SystemType.CashDesk , 4 , 22 );

			// Every CASHREQ row takes 7 and 8 from the profile row whose last value is 1, while
			// the row 5, 6, 0 is ignored.
			Assert.Equal( new[] { "1,7,8" , "2,7,8" } , Select( "select ID , SAREAID , SYSTEMID from CASHREQ order by ID" ) );
			Assert.Empty( Select( "select RDB$CONSTRAINT_NAME from RDB$RELATION_CONSTRAINTS where RDB$RELATION_NAME='CASHREQ' and RDB$CONSTRAINT_TYPE='PRIMARY KEY'" ) );

			// второй раз первичного ключа уже нет: скрипт падает, и изменения CASHREQ откатываются
			Execute( "update LOCALCASHPROFILE set SAREAID = 9" );
			// Changing SAREAID to 9 first means any write that escaped the rollback would show up
			// as 9 in the check below.
			Assert.ThrowsAny<Exception>( () => Run( SystemType.CashDesk , 4 , 22 ) );
			Assert.Equal( new[] { "1,7,8" , "2,7,8" } , Select( "select ID , SAREAID , SYSTEMID from CASHREQ order by ID" ) );
		}

		[Fact]
		public void CashDesk_4_22_ClearsCashReqWithoutActiveProfile()
		{
			Execute( "insert into CASHREQ values ( 1 , 0 , 0 )" , "insert into LOCALCASHPROFILE values ( 5 , 6 , 0 )" );
			Run( SystemType.CashDesk , 4 , 22 );

			// With no profile row flagged 1, the script leaves CASHREQ empty rather than keeping
			// row 1.
			Assert.Empty( Select( "select ID from CASHREQ" ) );
		}

		[Fact]
		public void DataServer_4_10_ConvertsPermissions()
		{
			// CanPrintCheck = 1, Print = 2; 64 - старый бит перепечати
			Execute( "insert into SAUSERPVG values ( 1 , 1 , 68 , 0 )" , "insert into SAUSERPVG values ( 2 , 1 , 4 , 0 )" ,
				"insert into SAUSERPVG values ( 3 , 2 , 66 , 0 )" , "insert into SAUSERPVG values ( 4 , 2 , 2 , 0 )" ,
				"insert into SAUSERPVG values ( 5 , 1 , 68 , 1 )" );
			Run( SystemType.DataServer , 4 , 10 );

			// For rows whose second value is 1, 68 = 64 + 4 becomes 12 = 8 + 4, and for second
			// value 2, 66 = 64 + 2 becomes 3 = 2 + 1. Rows without bit 64, and row 5 whose last
			// value is 1, stay as they were.
			string[] converted = { "1,12" , "2,4" , "3,3" , "4,2" , "5,68" };
			Assert.Equal( converted , Select( "select ID , PVGVALUE from SAUSERPVG order by ID" ) );

			Execute( "update SAUSERPVG set PVGVALUE = 64" , "insert into SAUSERPVG values ( 6 , 9 , 64 , 0 )" );
			// The row with the unknown second value 9 makes the run throw, and every value stays
			// 64, so rows with known keys are left unconverted too.
			MPException e = Assert.Throws<MPException>( () => Run( SystemType.DataServer , 4 , 10 ) );
			Assert.Equal( "Unknown pvgKey" , e.Message );
			Assert.All( Select( "select PVGVALUE from SAUSERPVG" ) , value => Assert.Equal( "64" , value ) );
		}
	}
}
