/*
 * Drops a foreign key from the SALES table for the cash desk 4.1 update. Run picks the catalog
 * query by engine type, and any engine other than Firebird or MSSQL raises MPException. Each
 * engine method reads a constraint name from its system catalog, logs and returns when none is
 * found, and otherwise runs ALTER TABLE ... DROP CONSTRAINT with that name.
 */
using System;
using QuaneRen.MP2003.DataProviders;
using QuaneRen.MP2003.Globals;
using QuaneRen.Globals;

namespace QuaneRen.MP2003.Update
{
	internal class CashDeskUpdate_4_1
	{
		/// <summary>
		/// Used only to fill the ScriptNotFound message.
		/// </summary>
		static readonly string newVersion = "4.1";

		public void Run( IMPDataBase dataBase )
		{
			if ( dataBase.GetEngineType() == DBType.Firebird )
			{
				UpdateFirebirdDB( dataBase );
			}
			else if ( dataBase.GetEngineType() == DBType.MSSQL )
			{
				UpdateMSSqlDB( dataBase );
			}
			else
			{
				// The arguments fill the message in this order: system type, engine, version.
				string message = string.Format( CultureStrings.ScriptNotFound , SystemType.CashDesk , dataBase.GetEngineType() , CashDeskUpdate_4_1.newVersion );
				throw new MPException( message );
			}
		}

		private void UpdateFirebirdDB( IMPDataBase dataBase )
		{
			// The database object must also implement IMPDbCommandExecuter, or this cast throws
			// InvalidCastException.
			IMPDbCommandExecuter dbExecuter = (IMPDbCommandExecuter) dataBase;
			string queryText = 
				"SELECT RDB$RELATION_CONSTRAINTS.RDB$CONSTRAINT_NAME "+
				"FROM RDB$RELATION_CONSTRAINTS "+
				"where RDB$RELATION_CONSTRAINTS.RDB$RELATION_NAME='SALES' "+
				"and RDB$RELATION_CONSTRAINTS.RDB$CONSTRAINT_TYPE='FOREIGN KEY'";
			object objFKName = dbExecuter.GetScalar( queryText );

			// A missing key is logged instead of thrown, so a database that no longer has the key
			// passes this step without error.
			if ( objFKName == null || objFKName is DBNull )
			{
				string info = string.Format( CultureStrings.CashDeskUpdate_4_1_FKNotFound , dataBase.GetEngineType().ToString() );
				Log.Write(info);
				return;
			}

			string fkName = objFKName.ToString();
			// The constraint name is joined into the DDL as returned, without quoting.
			queryText = "alter table SALES drop constraint " + fkName;
			dbExecuter.ExecuteNonQuery( queryText );
		}

		private void UpdateMSSqlDB( IMPDataBase dataBase )
		{
			IMPDbCommandExecuter dbExecuter = (IMPDbCommandExecuter) dataBase;
			string queryText = 
				"select constraint_name "+
				"from INFORMATION_SCHEMA.TABLE_CONSTRAINTS "+
				"where table_name='SALES' and "+
				"constraint_type='FOREIGN KEY'";
			// Same steps as the Firebird branch, but the name comes from INFORMATION_SCHEMA.
			object objFKName = dbExecuter.GetScalar( queryText );

			if ( objFKName == null || objFKName is DBNull )
			{
				string info = string.Format( CultureStrings.CashDeskUpdate_4_1_FKNotFound , dataBase.GetEngineType().ToString() );
				Log.Write( info );
				return;
			}

			string fkName = objFKName.ToString();
			queryText = "alter table SALES drop constraint " + fkName;
			dbExecuter.ExecuteNonQuery( queryText );
		}
	}
}
