/*
 * Looks up a table's primary key constraint name in the catalog.
 */
namespace QuaneRen.MP2003.DataProviders
{
	public interface ISchemaProvider
	{
		string LoadPKName( string tableName );
	}
}
