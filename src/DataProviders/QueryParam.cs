namespace QuaneRen.MP2003.DataProviders
{
	public class QueryParam
	{
		/// <summary>
		/// Prepended to ParamName only when the DbParameter is built.
		/// </summary>
		public const string ParamsPref = "@";

		public readonly string ParamName;
		public readonly object Value;

		// tableName и fieldName - поле, для которого задан параметр
		public QueryParam( string tableName , string fieldName , string paramName , object value )
		{
			this.ParamName = paramName;
			this.Value = value;
		}
	}
}
