/*
 * Upper-case table and column names for synchronized tables, grouped per table in nested static
 * classes so SQL can be composed from constants. DelFlagField sits at the top level rather than
 * inside any single table's group.
 */
namespace QuaneRen.MP2003.Globals
{
	public static class SyncConst
	{
		public const string DelFlagField = "DELFLAG";

		public static class SAUserPvg
		{
			public const string TableName = "SAUSERPVG";
			public const string SAUserPvgKey = "PVGKEY";
			public const string SAUserPvgValue = "PVGVALUE";
		}

		public static class CashReq
		{
			public const string TableName = "CASHREQ";
			public const string SareaId = "SAREAID";
			public const string SystemId = "SYSTEMID";
		}

		public static class LocalCashProfile
		{
			public const string TableName = "LOCALCASHPROFILE";
			public const string SareaId = "SAREAID";
			public const string CashDeskId = "CASHDESKID";
			public const string IActive = "IACTIVE";
		}

		public static class TSServerCfg
		{
			public const string TableName = "TSSERVERCFG";
			/// <summary>
			/// TSServerCfg and SAreaClientConfig share the CFGKEY and CFGVALUE column pair, and
			/// SAreaClientConfig also has an SAREAID column.
			/// </summary>
			public const string Key = "CFGKEY";
			public const string Value = "CFGVALUE";
			// числовой ключ строки с идентификатором системы
			public const int SystemID = 1;
		}

		public static class SAreaClientConfig
		{
			public const string TableName = "SAREACLIENTCONFIG";
			public const string Key = "CFGKEY";
			public const string Value = "CFGVALUE";
			public const string SAreaID = "SAREAID";
		}
	}
}
