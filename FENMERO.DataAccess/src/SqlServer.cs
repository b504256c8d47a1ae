using System;
using System.Data;
using System.Data.SqlClient;

namespace FENMERO.DataAccess
{
    /// <summary>
    /// Data access implementation for Microsoft SQL Server.
    /// </summary>
    public class SqlServer : DBAccess
    {
        public SqlServer() { }

        /// <param name="dbKey">Key of process to be run</param>
        /// <param name="dbType">Database Type</param>
        public SqlServer(string dbKey, string dbType) : base(dbKey, dbType) { }
        
        /// <summary>
        /// Create an IDbCommand instance typed for Sql Server
        /// </summary>
        protected override IDbCommand CreateCommand()
        {
            return new SqlCommand();
        }

        /// <summary>
        /// Create an IDbDataAdapter instance typed for Sql Server
        /// </summary>
        protected override IDbDataAdapter GetDataAdapter(string commandText)
        {
            return new SqlDataAdapter(commandText, connectionString);
        }

        /// <summary>
        /// Create an IDbDataAdapter instance typed for Sql Server
        /// </summary>
        protected override IDbDataAdapter GetDataAdapter()
        {
            return new SqlDataAdapter();
        }

        /// <summary>
        /// Create an IDbConnection instance typed for Sql Server
        /// </summary>
        protected override IDbConnection GetConnection()
        {
            return new SqlConnection(connectionString);
        }


        /// <summary>
        /// Loads one page of the query's rows into a new data set under srcTable, opening a
        /// connection from connectionString for the fill. Returns null instead of throwing when the
        /// fill fails, so callers must check for null.
        /// </summary>
        protected override DataSet FillAdapter(string commandText, int startRecord, int maxRecords, string srcTable)
        {
            DataSet tempSet = new DataSet();
            // The cast holds because the string overload here always returns a SqlDataAdapter.
            SqlDataAdapter tempAdapter = (SqlDataAdapter)GetDataAdapter(commandText);
            try
            {
                // startRecord is zero-based; rows before it are still read from the server and
                // then discarded, so later pages cost more.
                tempAdapter.Fill(tempSet, startRecord, maxRecords, srcTable);
                return tempSet;
            }
            catch
            {
                return null;
            }
        }


        /// <summary>
        /// Fill IDbCommand with parameters for a stored procedure
        /// </summary>
        protected override void DeriveParameters(IDbCommand cmd)
        {
            // SqlCommandBuilder only accepts a SqlCommand, so other IDbCommand types are rejected
            // up front with a named argument.
            if (!(cmd is SqlCommand)) throw new ArgumentException("The command provided is not a SqlCommand instance.", "cmd");

            // Queries the server for the procedure named in CommandText, so the command needs an
            // open connection and CommandType.StoredProcedure.
            SqlCommandBuilder.DeriveParameters((SqlCommand)cmd);
        }

        /// <summary>
        /// Create an IDataParameter array typed for Sql Server
        /// </summary>
        protected override IDataParameter[] GetDataParameters(int size)
        {
            // Every slot starts null; callers must fill each element before use.
            return new SqlParameter[size];
        }

        /// <summary>
        /// Create an IDbCommand instance typed for Sql Server
        /// </summary>
        protected override IDbCommand CreateCommand(string commandText, CommandType commandType)
        {
            var result = new SqlCommand();
            result.CommandText = commandText;
            result.CommandType = commandType;

            return result;
        }
    }
}
