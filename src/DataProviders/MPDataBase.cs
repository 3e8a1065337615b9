/*
 * Implements both data interfaces over one open DbConnection, using the connection's provider
 * factory to build adapters and command builders. Every command is created through CreateCommand,
 * which attaches the current transaction, so work done between BeginTransaction and EndTransaction
 * commits or rolls back together. DataTables loaded by GetDir(string) carry their table name, so
 * UpdateDir can write them back with the same select.
 */
using System.Data;
using System.Data.Common;

namespace QuaneRen.MP2003.DataProviders
{
	public class MPDataBase : IMPDataBase , IMPDbCommandExecuter
	{
		DbConnection connection;
		DBType engineType;
		DbProviderFactory factory;
		/// <summary>
		/// Null outside a transaction; EndTransaction requires a preceding BeginTransaction.
		/// </summary>
		DbTransaction transaction;

		public MPDataBase( DbConnection connection , DBType engineType )
		{
			this.connection = connection;
			this.engineType = engineType;
			this.factory = DbProviderFactories.GetFactory( connection );
		}

		public DBType GetEngineType()
		{
			return engineType;
		}

		public bool InTransaction()
		{
			return transaction != null;
		}

		public void BeginTransaction()
		{
			transaction = connection.BeginTransaction();
		}

		public void EndTransaction( bool commit )
		{
			if ( commit )
				transaction.Commit();
			else
				transaction.Rollback();
			transaction.Dispose();
			// Clearing the field lets later commands run without a transaction and makes
			// InTransaction report false.
			transaction = null;
		}

		public object GetScalar( string queryText )
		{
			return GetScalar( new PrepQuery( queryText , new QueryParamCollection() ) );
		}

		public object GetScalar( PrepQuery query )
		{
			using ( DbCommand command = CreateCommand( query ) )
				return command.ExecuteScalar();
		}

		public int ExecuteNonQuery( string queryText )
		{
			return ExecuteNonQuery( new PrepQuery( queryText , new QueryParamCollection() ) );
		}

		public int ExecuteNonQuery( PrepQuery query )
		{
			using ( DbCommand command = CreateCommand( query ) )
				return command.ExecuteNonQuery();
		}

		public DataTable GetDir( string tableName )
		{
			// Key schema is loaded so the table has a primary key, which the command builder in
			// UpdateDir needs to generate update and delete commands.
			DataTable table = GetDir( new PrepQuery( "select * from " + tableName , new QueryParamCollection() ) , true );
			table.TableName = tableName;
			return table;
		}

		public DataTable GetDir( PrepQuery query , bool withKey )
		{
			DbDataAdapter adapter = CreateAdapter( query );
			if ( withKey )
				adapter.MissingSchemaAction = MissingSchemaAction.AddWithKey;
			DataTable table = new DataTable();
			adapter.Fill( table );
			return table;
		}

		public void UpdateDir( DataTable table )
		{
			DbDataAdapter adapter = CreateAdapter( new PrepQuery( "select * from " + table.TableName , new QueryParamCollection() ) );
			// Assigning the adapter to the builder makes it generate insert, update and delete
			// statements from the select when Update runs.
			DbCommandBuilder builder = factory.CreateCommandBuilder();
			builder.DataAdapter = adapter;
			adapter.Update( table );
		}

		public ISchemaProvider CreateSchemaProvider()
		{
			return new SchemaProvider( this );
		}

		private DbDataAdapter CreateAdapter( PrepQuery query )
		{
			DbDataAdapter adapter = factory.CreateDataAdapter();
			adapter.SelectCommand = CreateCommand( query );
			return adapter;
		}

		private DbCommand CreateCommand( PrepQuery query )
		{
			DbCommand command = connection.CreateCommand();
			command.CommandText = query.QueryText;
			command.Transaction = transaction;
			foreach ( QueryParam param in query.Params )
			{
				DbParameter dbParam = command.CreateParameter();
				// A parameter named ID becomes @ID, which must match the placeholder written in
				// the query text.
				dbParam.ParameterName = QueryParam.ParamsPref + param.ParamName;
				dbParam.Value = param.Value;
				command.Parameters.Add( dbParam );
			}
			return command;
		}
	}
}
