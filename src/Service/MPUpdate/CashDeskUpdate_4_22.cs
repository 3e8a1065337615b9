/*
 * Points the cash request table at the active local cash profile and then drops that table's
 * primary key. UpdateDB reads the active profile's sarea and cash desk ids first. When a profile
 * exists, every CashReq row gets those ids; otherwise CashReq is emptied. After either branch,
 * DropPK asks the schema provider for the key name and drops it. A transaction is begun, committed
 * or rolled back here only when the caller has none open; otherwise the caller's transaction
 * decides.
 */
using System;
using QuaneRen.MP2003.DataProviders;
using QuaneRen.MP2003.Globals;
using System.Data;

namespace QuaneRen.MP2003.Update
{
	internal class CashDeskUpdate_4_22
	{
		public void Run( IMPDataBase dataBase )
		{
			UpdateDB( dataBase );
		}

		private void UpdateDB( IMPDataBase dataBase )
		{
			// True only when this method opened the transaction, so it commits or rolls back
			// nothing it did not start.
			bool inNewTransaction = false;
			try
			{
				int systemID;
				int sareaID;

				IMPDbCommandExecuter dbCE = (IMPDbCommandExecuter) dataBase;

				// определим, что стоит в localcashprofile

				bool profileFound = LoadSystemID( dataBase, out sareaID, out systemID );

				// The profile was read before this point, so that read runs outside any
				// transaction begun here.
				if ( !dataBase.InTransaction() )
				{
					dataBase.BeginTransaction();
					inNewTransaction = true;
				}

				if ( profileFound )
				{
					// The update has no WHERE clause, so every CashReq row receives the same two
					// ids.
					PrepQuery pqUpd = CreateUpdateCashReqQuery( sareaID, systemID );
					dbCE.ExecuteNonQuery( pqUpd );
				}
				else
				{
					PrepQuery pqClear = CreateClearCashReqQuery();
					dbCE.ExecuteNonQuery( pqClear );
				}

				// дропнем ненужный pk на всякий случай
				DropPK( dataBase );

				// Commits only a transaction this method started.
				if ( inNewTransaction )
					dataBase.EndTransaction( true );
			}
			catch
			{
				// Rolls back its own transaction and rethrows, so the caller still sees the
				// failure.
				if ( inNewTransaction )
					dataBase.EndTransaction( false );
				throw;
			}
		}

		/// <summary>
		/// A delete with no WHERE clause removes all CashReq rows. The parameter collection stays
		/// empty.
		/// </summary>
		static private PrepQuery CreateClearCashReqQuery( )
		{
			QueryParamCollection @params = new QueryParamCollection();

			string queryText = string.Format(
				"delete from {0}" ,
				SyncConst.CashReq.TableName
				);

			return new PrepQuery( queryText , @params );
		}

		static private PrepQuery CreateUpdateCashReqQuery( int sareaID , int systemID )
		{
			QueryParamCollection @params = new QueryParamCollection();

			// {0} is the parameter prefix, so each column is set from a parameter named like the
			// column. The two QueryParam entries below supply those values.
			string queryText = string.Format(
				"update {1} set {2}={0}{2}, {3}={0}{3}" ,
				 QueryParam.ParamsPref , SyncConst.CashReq.TableName , SyncConst.CashReq.SareaId , SyncConst.CashReq.SystemId );
			@params.Add( new QueryParam( SyncConst.CashReq.TableName , SyncConst.CashReq.SareaId , SyncConst.CashReq.SareaId , sareaID ) );
			@params.Add( new QueryParam( SyncConst.CashReq.TableName , SyncConst.CashReq.SystemId , SyncConst.CashReq.SystemId , systemID ) );

			return new PrepQuery( queryText , @params );
		}

		/// <summary>
		/// Zero active rows return false with both ids left at 0. With several active rows, only
		/// the first is used.
		/// </summary>
		private bool LoadSystemID( IMPDataBase dataBase , out int sareaID , out int systemID )
		{
			sareaID = 0;
			systemID = 0;

			string query = string.Format(
				"select {1},{2} from {0} where {3}=1" ,
				SyncConst.LocalCashProfile.TableName , SyncConst.LocalCashProfile.SareaId , SyncConst.LocalCashProfile.CashDeskId , SyncConst.LocalCashProfile.IActive );
			PrepQuery pq = new PrepQuery( query , new QueryParamCollection() );
			DataTable table = dataBase.GetDir( pq , false );
			if ( table.Rows.Count == 0 )
				return false;

			// Convert.ToInt32 throws InvalidCastException if either column holds DBNull.
			sareaID = Convert.ToInt32( table.Rows[ 0 ][ SyncConst.LocalCashProfile.SareaId ] );
			systemID = Convert.ToInt32( table.Rows[ 0 ][ SyncConst.LocalCashProfile.CashDeskId ] );
			return true;
		}

		private void DropPK( IMPDataBase dataBase )
		{
			// Engines without a schema provider fail here, which aborts the update and rolls back
			// a transaction this class opened.
			ISchemaProvider schemaProvider = dataBase.CreateSchemaProvider();
			if ( schemaProvider == null )
			{
				throw new MPException( "Schema provider not supported" );
			}
			string pkName = schemaProvider.LoadPKName( SyncConst.CashReq.TableName );

			// The key name from the schema provider is placed directly into the DDL.
			string query = string.Format(
				"alter table {0} drop constraint {1}" ,
				SyncConst.CashReq.TableName , pkName );

			IMPDbCommandExecuter dbCE = (IMPDbCommandExecuter) dataBase;
			dbCE.ExecuteNonQuery( query );
		}
	}
}
