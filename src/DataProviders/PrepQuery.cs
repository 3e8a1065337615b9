/*
 * Pairs SQL text with the parameters that CreateCommand binds to it.
 */
namespace QuaneRen.MP2003.DataProviders
{
	public class PrepQuery
	{
		public readonly string QueryText;
		public readonly QueryParamCollection Params;

		public PrepQuery( string queryText , QueryParamCollection @params )
		{
			this.QueryText = queryText;
			this.Params = @params;
		}
	}
}
