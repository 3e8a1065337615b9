/*
 * Rebuilds the single-column indexes on CASHIER.CASHIERKEY and DCARD.DCARDCODE. Run chooses an
 * engine-specific catalog query template with {0} for the table and {1} for the column. UpdateDB
 * fills in the template, looks up an existing index name, and either drops that index or logs
 * IndexNotFound. It then creates IDX_<table>_<column> in both cases. Subclasses supply only the
 * version and system type, which appear only in the log and error messages. No transaction is
 * opened here, so each statement runs in whatever transaction context the caller has.
 */
using System;
using QuaneRen.MP2003.DataProviders;
using QuaneRen.MP2003.Globals;
using QuaneRen.Globals;

namespace QuaneRen.MP2003.Update
{
	/* Парент калсас для апдейтов типа:
	 * 1. выполняет дроп двух индексов(в firebird и mssql), 
	 * 2. создает два новых индекса */
	internal class IndexParentUpdate
	{
		/// <summary>
		/// Used only to fill the IndexNotFound and ScriptNotFound messages.
		/// </summary>
		string newVersion;
		SystemType systemType;

		public IndexParentUpdate( string newVersion , SystemType systemType )
		{
			this.newVersion = newVersion;
			this.systemType = systemType;
		}

		static private string GetMSSQLIndexNameQuery()
		{
			// Finds user-table indexes on the given column. It excludes sysindexes entries with
			// indid 0 (heap) and 255 (text/image data), as well as statistics and hypothetical
			// indexes.
			return @"select sysindexes.name from sysindexkeys,sysobjects,syscolumns,sysindexes where sysindexkeys.id=sysobjects.id and sysobjects.name='{0}' and sysobjects.xtype='U' and syscolumns.id=sysobjects.id and syscolumns.name='{1}' and syscolumns.colid=sysindexkeys.colid and sysindexes.id=syscolumns.id and sysindexkeys.indid=sysindexes.indid and sysindexes.indid not in (0, 255) and (INDEXPROPERTY ( sysindexes.id , sysindexes.name , 'IsStatistics' )!= 1 and INDEXPROPERTY( sysindexes.id , sysindexes.name , 'IsHypothetical' )!= 1)";
		}

		static private string GetFirebirdIndexNameQuery()
		{
			// Excludes system indexes, whose names start with RDB$, and matches the relation and
			// field names exactly.
			return @"SELECT RDB$INDICES.RDB$INDEX_NAME FROM RDB$INDICES INNER JOIN RDB$INDEX_SEGMENTS ON RDB$INDICES.RDB$INDEX_NAME = RDB$INDEX_SEGMENTS.RDB$INDEX_NAME WHERE NOT (RDB$INDICES.RDB$INDEX_NAME STARTING WITH 'RDB$') and RDB$INDICES.RDB$RELATION_NAME = '{0}' and RDB$INDEX_SEGMENTS.RDB$FIELD_NAME = '{1}'";
		}

		public void Run( IMPDataBase dataBase )
		{
			if ( dataBase.GetEngineType() == DBType.Firebird )
			{
				// The two tables are handled by separate calls; if the second fails, the first has
				// already been changed.
				UpdateDB( dataBase , GetFirebirdIndexNameQuery() , "CASHIER" , "CASHIERKEY" );
				UpdateDB( dataBase , GetFirebirdIndexNameQuery() , "DCARD" , "DCARDCODE" );
			}
			else if ( dataBase.GetEngineType() == DBType.MSSQL )
			{
				UpdateDB( dataBase , GetMSSQLIndexNameQuery() , "CASHIER" , "CASHIERKEY" );
				UpdateDB( dataBase , GetMSSQLIndexNameQuery() , "DCARD" , "DCARDCODE" );
			}
			else
			{
				string message = string.Format( CultureStrings.ScriptNotFound , systemType , dataBase.GetEngineType() , newVersion );
				throw new MPException( message );
			}
		}

		private void UpdateDB( IMPDataBase dataBase , string queryText , string dirName , string colName )
		{
			IMPDbCommandExecuter dbExecuter = (IMPDbCommandExecuter) dataBase;

			// The table and column names are substituted directly into the query text.
			queryText = string.Format( queryText , dirName , colName );
			object objName = dbExecuter.GetScalar( queryText );

			if ( objName == null || objName is DBNull )
			{
				string msg = string.Format( CultureStrings.IndexNotFound , systemType , dataBase.GetEngineType() , newVersion , dirName , colName );
				Log.Write( msg );
			}
			else
			{
				string indexName = objName.ToString();

				// Firebird drops an index by its name alone, while the MSSQL branch uses the
				// table.index form.
				if ( dataBase.GetEngineType() == DBType.Firebird )
					queryText = string.Format( "drop index {0}" , indexName );
				else
					queryText = string.Format( "drop index {0}.{1}" , dirName , indexName );

				dbExecuter.ExecuteNonQuery( queryText );
			}
			// Runs whether or not an index was found. For example, CASHIER and CASHIERKEY give
			// "CREATE INDEX IDX_CASHIER_CASHIERKEY on CASHIER (CASHIERKEY)".
			queryText = string.Format( "CREATE INDEX IDX_{0}_{1} on {0} ({1})" , dirName , colName );
			dbExecuter.ExecuteNonQuery( queryText );
		}
	}
}
