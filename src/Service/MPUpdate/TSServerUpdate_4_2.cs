/*
 * Resets the cash request table from terminal server settings and then drops that table's primary
 * key. The system id comes from TSServerCfg and the sarea id from SAreaClientConfig, both read
 * inside the transaction. If either id is missing, CashReq is emptied; only when both are present
 * are all its rows updated with them. DropPK then removes the primary key by the name the schema
 * provider reports. The transaction is begun, committed or rolled back here only when the caller
 * has none open.
 */
using System;
using QuaneRen.MP2003.DataProviders;
using QuaneRen.MP2003.Globals;

namespace QuaneRen.MP2003.Update
{
	internal class TSServerUpdate_4_2
	{
		public void Run( IMPDataBase dataBase )
		{
			UpdateDB( dataBase );
		}

		private void UpdateDB( IMPDataBase dataBase )
		{
			bool inNewTransaction = false;
			try
			{
				// The transaction starts before any read, unlike the cash desk variant, so the
				// lookups also run inside it.
				if ( !dataBase.InTransaction() )
				{
					dataBase.BeginTransaction();
					inNewTransaction = true;
				}

				IMPDbCommandExecuter dbCE = ( IMPDbCommandExecuter ) dataBase;

				int? systemID = LoadSystemID( dbCE );
				if ( !systemID.HasValue )
				{
					// Each missing id triggers its own delete. When both are missing, the second
					// delete finds the table already empty.
					ClearCashReq( dbCE );
				}

				int? sareaID = LoadSAreaID( dbCE );
				if ( !sareaID.HasValue )
				{
					ClearCashReq( dbCE );
				}

				// The update runs only when neither id is missing, so clearing and updating never
				// both happen in one run.
				if ( systemID.HasValue && sareaID.HasValue )
				{
					PrepQuery pqUpd = CreateUpdateCashReqQuery( sareaID.Value, systemID.Value );
					// The update has no WHERE clause, so every CashReq row receives the same two
					// ids.
					dbCE.ExecuteNonQuery( pqUpd );
				}

				// дропнем ненужный pk на всякий случай
				DropPK( dataBase );

				if ( inNewTransaction )
					dataBase.EndTransaction( true );
			}
			catch
			{
				if ( inNewTransaction )
					dataBase.EndTransaction( false );
				throw;
			}
		}

		static private PrepQuery CreateUpdateCashReqQuery( int sareaID, int systemID )
		{
			QueryParamCollection @params = new QueryParamCollection();
			string queryText = string.Format(
				"update {1} set {2}={0}{2}, {3}={0}{3}" ,
				 QueryParam.ParamsPref , SyncConst.CashReq.TableName , SyncConst.CashReq.SareaId , SyncConst.CashReq.SystemId );
			@params.Add( new QueryParam( SyncConst.CashReq.TableName , SyncConst.CashReq.SareaId , SyncConst.CashReq.SareaId , sareaID ) );
			@params.Add( new QueryParam( SyncConst.CashReq.TableName , SyncConst.CashReq.SystemId , SyncConst.CashReq.SystemId , systemID ) );
			return new PrepQuery( queryText , @params );
		}

		private int? LoadSystemID( IMPDbCommandExecuter dbCE )
		{
			// The key constant is inserted without quotes, unlike in LoadSAreaID.
			string query = string.Format(
				"select {1} from {0} where {2}={3}" ,
				SyncConst.TSServerCfg.TableName , SyncConst.TSServerCfg.Value ,
				SyncConst.TSServerCfg.Key , SyncConst.TSServerCfg.SystemID );
			PrepQuery pq = new PrepQuery( query , new QueryParamCollection() );
			object res = dbCE.GetScalar( pq );
			// A missing row or a NULL value both mean "no system id".
			if ( res == null || res is DBNull ) return null;

			return Convert.ToInt32( res );
		}

		private int? LoadSAreaID( IMPDbCommandExecuter dbCE )
		{
			string query = string.Format(
				"select {1} from {0} where {2}='{3}'" ,
				SyncConst.SAreaClientConfig.TableName , SyncConst.SAreaClientConfig.Value ,
				SyncConst.SAreaClientConfig.Key , SyncConst.SAreaClientConfig.SAreaID );
			PrepQuery pq = new PrepQuery( query , new QueryParamCollection() );
			object res = dbCE.GetScalar( pq );
			// The value is cast to string, so a non-string value throws InvalidCastException. An
			// empty string counts as missing; for example, "" gives null and "12" gives 12.
			if ( res == null || res is DBNull || ( ( string ) res ).Length == 0 ) return null;

			// Non-numeric text makes Convert.ToInt32 throw FormatException, which rolls back a
			// transaction this class opened.
			return Convert.ToInt32( res );
		}

		private void DropPK( IMPDataBase dataBase )
		{
			// Without a schema provider the update fails with MPException.
			ISchemaProvider schemaProvider = dataBase.CreateSchemaProvider();
			if ( schemaProvider == null )
			{
				throw new MPException( "Schema provider not supported" );
			}
			string pkName = schemaProvider.LoadPKName( SyncConst.CashReq.TableName );

			string query = string.Format(
				"alter table {0} drop constraint {1}" ,
				SyncConst.CashReq.TableName , pkName );

			IMPDbCommandExecuter dbCE = ( IMPDbCommandExecuter ) dataBase;
			dbCE.ExecuteNonQuery( query );
		}

		private void ClearCashReq( IMPDbCommandExecuter dbCE )
		{
			// Deletes every CashReq row; there is no filter.
			string query = string.Format(
				"delete from {0}" ,
				SyncConst.CashReq.TableName );

			dbCE.ExecuteNonQuery( query );
		}
	}
}
