/*
 * Database abstraction for transactions, loading tables into DataTables, writing them back and
 * reading schema metadata.
 */
using System.Data;

namespace QuaneRen.MP2003.DataProviders
{
	public interface IMPDataBase
	{
		DBType GetEngineType();
		bool InTransaction();
		void BeginTransaction();
		void EndTransaction( bool commit );
		DataTable GetDir( string tableName );
		DataTable GetDir( PrepQuery query , bool withKey );
		void UpdateDir( DataTable table );
		ISchemaProvider CreateSchemaProvider();
	}
}
