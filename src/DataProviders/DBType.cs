/*
 * Names the database engines, which select the connection type and SQL dialect.
 */
namespace QuaneRen.MP2003.DataProviders
{
	public enum DBType
	{
		Firebird ,
		MSSQL
	}
}
