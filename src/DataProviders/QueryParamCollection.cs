/*
 * Plain list type for the parameters passed with a PrepQuery.
 */
using System.Collections.Generic;

namespace QuaneRen.MP2003.DataProviders
{
	public class QueryParamCollection : List<QueryParam>
	{
	}
}
