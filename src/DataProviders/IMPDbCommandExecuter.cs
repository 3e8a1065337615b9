/*
 * Runs raw or parameterized SQL, returning a scalar or an affected-row count.
 */
namespace QuaneRen.MP2003.DataProviders
{
	public interface IMPDbCommandExecuter
	{
		object GetScalar( string queryText );
		object GetScalar( PrepQuery query );
		int ExecuteNonQuery( string queryText );
		int ExecuteNonQuery( PrepQuery query );
	}
}
