using System.Configuration;
using System.Data;

namespace FENMERO.DataAccess
{
    /// <summary>
    /// Base of every database type: runs stored procedures through the connection, command and
    /// adapter that the derived class builds.
    /// </summary>
    public abstract class DBAccess
    {
        /// <summary>
        /// Connection string that the derived class opens its connections and adapters with.
        /// </summary>
        protected string connectionString;

        protected DBAccess() { }

        /// <param name="dbKey">Key of process to be run: the name of its connection string in the settings</param>
        /// <param name="dbType">Database Type</param>
        protected DBAccess(string dbKey, string dbType)
        {
            connectionString = ConfigurationManager.ConnectionStrings[dbKey].ConnectionString;
        }

        protected abstract IDbCommand CreateCommand();
        protected abstract IDbCommand CreateCommand(string commandText, CommandType commandType);
        protected abstract IDbDataAdapter GetDataAdapter(string commandText);
        protected abstract IDbDataAdapter GetDataAdapter();
        protected abstract IDbConnection GetConnection();
        protected abstract DataSet FillAdapter(string commandText, int startRecord, int maxRecords, string srcTable);
        protected abstract void DeriveParameters(IDbCommand cmd);
        protected abstract IDataParameter[] GetDataParameters(int size);

        /// <summary>
        /// Runs the stored procedure with the given parameters and returns the count of rows it
        /// affected.
        /// </summary>
        public int ExecuteNonQuery(string commandText, IDataParameter[] parameters)
        {
            using (IDbConnection connection = GetConnection())
            {
                IDbCommand command = CreateCommand(commandText, CommandType.StoredProcedure);
                command.Connection = connection;
                foreach (IDataParameter parameter in parameters) command.Parameters.Add(parameter);
                connection.Open();
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Runs the stored procedure with the given parameters and returns every result set it
        /// gives.
        /// </summary>
        public DataSet ExecuteDataSet(string commandText, IDataParameter[] parameters)
        {
            using (IDbConnection connection = GetConnection())
            {
                IDbDataAdapter adapter = GetDataAdapter();
                adapter.SelectCommand = CreateCommand(commandText, CommandType.StoredProcedure);
                adapter.SelectCommand.Connection = connection;
                foreach (IDataParameter parameter in parameters) adapter.SelectCommand.Parameters.Add(parameter);
                DataSet result = new DataSet();
                adapter.Fill(result);
                return result;
            }
        }

        /// <summary>
        /// Runs the stored procedure without parameters and returns every result set it gives.
        /// </summary>
        public DataSet ExecuteDataSet(string commandText)
        {
            return ExecuteDataSet(commandText, new IDataParameter[0]);
        }
    }
}
