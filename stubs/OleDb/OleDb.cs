// Stand-in for System.Data.OleDb, which Mono does not implement: the few members that the table
// adapters in src/DataAccess call, each handed on to MariaDB through MySqlConnector. Compiled into
// the program only when it is not built on Windows (see src/Pragma32ToGPAIS.csproj).
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using MySqlConnector;

namespace System.Data.OleDb
{
    public class OleDbConnection
    {
        internal readonly MySqlConnection Inner;

        // OLE DB eilutė be Provider dalies perduodama MySqlConnector
        public OleDbConnection(string connectionString)
        {
            DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
            builder.ConnectionString = connectionString;
            builder.Remove("Provider");
            Inner = new MySqlConnection(builder.ConnectionString);
        }

        public ConnectionState State
        {
            get { return Inner.State; }
        }

        public void Open()
        {
            Inner.Open();
        }

        public void Close()
        {
            Inner.Close();
        }
    }

    public class OleDbParameterCollection
    {
        internal readonly List<object> Values = new List<object>();

        // OLE DB parametrai yra poziciniai, todėl vardas nenaudojamas
        public void AddWithValue(string parameterName, object value)
        {
            Values.Add(value);
        }
    }

    public class OleDbCommand
    {
        private readonly string commandText;
        private readonly OleDbConnection connection;

        public OleDbCommand(string commandText, OleDbConnection connection)
        {
            this.commandText = commandText;
            this.connection = connection;
            Parameters = new OleDbParameterCollection();
        }

        public CommandType CommandType { get; set; }

        public OleDbParameterCollection Parameters { get; private set; }

        // saugoma procedūra kviečiama CALL <vardas>(?, ?, ...)
        private MySqlCommand Komanda()
        {
            string text = commandText;
            if (CommandType == CommandType.StoredProcedure)
            {
                text = "CALL " + commandText + "(" + string.Join(", ", Parameters.Values.ConvertAll(v => "?")) + ")";
            }
            MySqlCommand command = new MySqlCommand(text, connection.Inner);
            foreach (object value in Parameters.Values)
            {
                command.Parameters.Add(new MySqlParameter { Value = value });
            }
            return command;
        }

        public DbDataReader ExecuteReader()
        {
            return Komanda().ExecuteReader();
        }

        public int ExecuteNonQuery()
        {
            return Komanda().ExecuteNonQuery();
        }
    }
}
