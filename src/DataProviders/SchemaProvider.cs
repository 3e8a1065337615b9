/*
 * Finds a table's primary key constraint name by querying the Firebird system tables or SQL
 * Server's INFORMATION_SCHEMA through the database's command executer.
 */
using System;

namespace QuaneRen.MP2003.DataProviders
{
	internal class SchemaProvider : ISchemaProvider
	{
		IMPDbCommandExecuter dbExecuter;
		DBType engineType;

		public SchemaProvider( MPDataBase dataBase )
		{
			this.dbExecuter = dataBase;
			this.engineType = dataBase.GetEngineType();
		}

		public string LoadPKName( string tableName )
		{
			string queryText;
			if ( engineType == DBType.Firebird )
				queryText =
					"select RDB$CONSTRAINT_NAME from RDB$RELATION_CONSTRAINTS " +
					"where RDB$RELATION_NAME='{0}' and RDB$CONSTRAINT_TYPE='PRIMARY KEY'";
			else
				queryText =
					"select constraint_name from INFORMATION_SCHEMA.TABLE_CONSTRAINTS " +
					"where table_name='{0}' and constraint_type='PRIMARY KEY'";
			object objPKName = dbExecuter.GetScalar( string.Format( queryText , tableName ) );

			// ExecuteScalar gives null when no row matches, so a table without a primary key
			// yields null; Trim removes the padding of fixed-width names.
			if ( objPKName == null || objPKName is DBNull )
				return null;
			return objPKName.ToString().Trim();
		}
	}
}
