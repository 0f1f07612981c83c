// Stand-in for Microsoft.ApplicationBlocks.Data (not served by NuGet): the SqlHelper calls the
// module makes. A stored procedure is run as "EXEC name @p0, @p1, ..." with the values given, in
// order, null as DBNull.
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace Microsoft.ApplicationBlocks.Data
{
    public static class SqlHelper
    {
        /// <summary>The reader closes its connection when it is closed.</summary>
        public static SqlDataReader ExecuteReader(string connectionString, string spName, params object[] parameterValues)
        {
            SqlCommand command = CreateCommand(connectionString, spName, parameterValues);
            try
            {
                command.Connection.Open();
                return command.ExecuteReader(CommandBehavior.CloseConnection);
            }
            catch
            {
                command.Connection.Dispose();
                throw;
            }
        }

        public static object ExecuteScalar(string connectionString, string spName, params object[] parameterValues)
        {
            return Run(CreateCommand(connectionString, spName, parameterValues), c => c.ExecuteScalar());
        }

        public static object ExecuteScalar(string connectionString, CommandType commandType, string commandText, params SqlParameter[] commandParameters)
        {
            return Run(CreateCommand(connectionString, commandType, commandText, commandParameters), c => c.ExecuteScalar());
        }

        public static int ExecuteNonQuery(string connectionString, string spName, params object[] parameterValues)
        {
            return Run(CreateCommand(connectionString, spName, parameterValues), c => c.ExecuteNonQuery());
        }

        public static DataSet ExecuteDataset(string connectionString, string spName, params object[] parameterValues)
        {
            return Run(CreateCommand(connectionString, spName, parameterValues), c =>
            {
                var dataSet = new DataSet();
                new SqlDataAdapter(c).Fill(dataSet);
                return dataSet;
            });
        }

        private static T Run<T>(SqlCommand command, System.Func<SqlCommand, T> execute)
        {
            using (command.Connection)
            using (command)
            {
                command.Connection.Open();
                return execute(command);
            }
        }

        /// <summary>
        /// Unlike the application block, this stub checks neither argument. The block throws
        /// ArgumentNullException for a null or empty connection string and runs the procedure with
        /// no arguments when parameterValues is null. Here a null array fails in Select, and an
        /// empty connection string fails only at Open.
        /// </summary>
        private static SqlCommand CreateCommand(string connectionString, string spName, object[] parameterValues)
        {
            string arguments = string.Join(", ", parameterValues.Select((value, i) => "@p" + i));
            return CreateCommand(connectionString, CommandType.Text, "EXEC " + spName + " " + arguments,
                parameterValues.Select((value, i) => new SqlParameter("@p" + i, value ?? System.DBNull.Value)));
        }

        private static SqlCommand CreateCommand(string connectionString, CommandType commandType, string commandText, IEnumerable<SqlParameter> parameters)
        {
            var command = new SqlCommand(commandText, new SqlConnection(connectionString)) { CommandType = commandType };
            command.Parameters.AddRange(parameters.ToArray());
            return command;
        }
    }
}
