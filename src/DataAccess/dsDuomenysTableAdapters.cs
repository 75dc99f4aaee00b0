/*
 * Runs stored procedures over an OleDb connection and loads their result sets into the typed
 * tables of dsDuomenys. A caller sets Connection, then calls GetData or a non-query method. Each
 * call builds a stored-procedure command whose values are bound by position in argument order. It
 * opens the connection only if it was closed, and closes it again afterwards. The generic base
 * serves procedures that take one nullable ID; the AddToID adapter calls its procedure with no
 * arguments, and the file adapter also writes import results back.
 */
using System;
using System.Data;
using System.Data.OleDb;

namespace PragmaToGPAIS.DataAccess.dsDuomenysTableAdapters
{
    // bendra adapterių dalis: ryšys ir saugomos procedūros vykdymas
    public abstract class ProcedurosTableAdapter
    {
        /// <summary>
        /// Must be set through Connection before any call, because Vykdyti reads its State first.
        /// </summary>
        private OleDbConnection connection;

        public OleDbConnection Connection
        {
            get { return connection; }
            set { connection = value; }
        }

        // procedūros komanda, reikšmės perduodamos parametrais eilės tvarka
        private OleDbCommand Komanda(string procedura, object[] reiksmes)
        {
            OleDbCommand command = new OleDbCommand(procedura, connection);
            command.CommandType = CommandType.StoredProcedure;
            foreach (object reiksme in reiksmes)
            {
                // Every parameter is named "?", so only the order of reiksmes decides which
                // procedure argument gets which value. A null value is sent as DBNull, so
                // GetData(null) passes SQL NULL as the ID.
                command.Parameters.AddWithValue("?", reiksme ?? DBNull.Value);
            }
            return command;
        }

        // ryšys atidaromas, jei buvo uždarytas, ir po vykdymo vėl uždaromas
        private T Vykdyti<T>(Func<T> veiksmas)
        {
            // Remembers whether this call opened the connection. A connection the caller already
            // opened stays open afterwards, and one opened here is closed in finally even when the
            // action throws.
            bool uzdaryti = connection.State == ConnectionState.Closed;
            if (uzdaryti)
            {
                connection.Open();
            }
            try
            {
                return veiksmas();
            }
            finally
            {
                if (uzdaryti)
                {
                    connection.Close();
                }
            }
        }

        // lentelė <procedūra>DataTable užpildoma tos procedūros rezultatu
        protected T Uzpildyti<T>(params object[] reiksmes) where T : DataTable, new()
        {
            // Cuts the nine characters of the DataTable suffix from the type name; for example,
            // IEGPAIS_FailasIrasasSelDataTable gives the procedure IEGPAIS_FailasIrasasSel.
            string procedura = typeof(T).Name.Substring(0, typeof(T).Name.Length - "DataTable".Length);
            return Vykdyti(() =>
            {
                T lentele = new T();
                // The reader is disposed before the lambda returns, so Vykdyti can close the
                // connection afterwards. Load fills the new table from the result set.
                using (IDataReader reader = Komanda(procedura, reiksmes).ExecuteReader())
                {
                    lentele.Load(reader);
                }
                return lentele;
            });
        }

        /// <summary>
        /// Returns the affected-row count from ExecuteNonQuery, for procedures whose result set is
        /// not read.
        /// </summary>
        protected int VykdytiBeRezultato(string procedura, params object[] reiksmes)
        {
            return Vykdyti(() => Komanda(procedura, reiksmes).ExecuteNonQuery());
        }
    }

    // procedūra su vienu ID parametru
    public abstract class ProcedurosTableAdapter<T> : ProcedurosTableAdapter where T : DataTable, new()
    {
        /// <summary>
        /// The id is the procedure's only argument, and null becomes SQL NULL.
        /// </summary>
        public T GetData(int? id)
        {
            return Uzpildyti<T>(id);
        }
    }

    public class IEGPAIS_FailasSelTableAdapter : ProcedurosTableAdapter<dsDuomenys.IEGPAIS_FailasSelDataTable>
    {
        // eksporto rezultatas ir pranešimas įrašomi failo antraštėje
        public int IEGPAIS_FailasImportResultsApp(int? result, string message, int? fileId)
        {
            // The argument order (result, message, fileId) must match the procedure's parameter
            // order, since binding is positional.
            return VykdytiBeRezultato("IEGPAIS_FailasImportResultsApp", result, message, fileId);
        }
    }

    public class IEGPAIS_FailasIrasasAddToIDTableAdapter : ProcedurosTableAdapter
    {
        public dsDuomenys.IEGPAIS_FailasIrasasAddToIDDataTable GetData()
        {
            // Calls the procedure with an empty parameter list.
            return Uzpildyti<dsDuomenys.IEGPAIS_FailasIrasasAddToIDDataTable>();
        }
    }

    /// <summary>
    /// Each adapter only binds a table type to GetData; the procedure it calls is named after that
    /// table type.
    /// </summary>
    public class IEGPAIS_FailasApmokestinamasGaminysSelTableAdapter : ProcedurosTableAdapter<dsDuomenys.IEGPAIS_FailasApmokestinamasGaminysSelDataTable> { }
    public class IEGPAIS_FailasAlyvosGaminysSelTableAdapter : ProcedurosTableAdapter<dsDuomenys.IEGPAIS_FailasAlyvosGaminysSelDataTable> { }
    public class IEGPAIS_FailasBaterijaSelTableAdapter : ProcedurosTableAdapter<dsDuomenys.IEGPAIS_FailasBaterijaSelDataTable> { }
    public class IEGPAIS_FailasElektronineIrangaSelTableAdapter : ProcedurosTableAdapter<dsDuomenys.IEGPAIS_FailasElektronineIrangaSelDataTable> { }
    public class IEGPAIS_FailasTransportoPriemoneSelTableAdapter : ProcedurosTableAdapter<dsDuomenys.IEGPAIS_FailasTransportoPriemoneSelDataTable> { }
    public class IEGPAIS_FailasPrekinisVienetasSelTableAdapter : ProcedurosTableAdapter<dsDuomenys.IEGPAIS_FailasPrekinisVienetasSelDataTable> { }
    public class IEGPAIS_FailasApmokestinamasGaminysPakuoteSelTableAdapter : ProcedurosTableAdapter<dsDuomenys.IEGPAIS_FailasApmokestinamasGaminysPakuoteSelDataTable> { }
    public class IEGPAIS_FailasAlyvosGaminysPakuoteSelTableAdapter : ProcedurosTableAdapter<dsDuomenys.IEGPAIS_FailasAlyvosGaminysPakuoteSelDataTable> { }
    public class IEGPAIS_FailasBaterijaPakuoteSelTableAdapter : ProcedurosTableAdapter<dsDuomenys.IEGPAIS_FailasBaterijaPakuoteSelDataTable> { }
    public class IEGPAIS_FailasElektronineIrangaPakuoteSelTableAdapter : ProcedurosTableAdapter<dsDuomenys.IEGPAIS_FailasElektronineIrangaPakuoteSelDataTable> { }
    public class IEGPAIS_FailasTransportoPriemonePakuoteSelTableAdapter : ProcedurosTableAdapter<dsDuomenys.IEGPAIS_FailasTransportoPriemonePakuoteSelDataTable> { }
    public class IEGPAIS_FailasPrekinisVienetasDaugUzsPakuoteSelTableAdapter : ProcedurosTableAdapter<dsDuomenys.IEGPAIS_FailasPrekinisVienetasDaugUzsPakuoteSelDataTable> { }
    public class IEGPAIS_FailasPrekinisVienetasPVPakuoteSelTableAdapter : ProcedurosTableAdapter<dsDuomenys.IEGPAIS_FailasPrekinisVienetasPVPakuoteSelDataTable> { }
    public class IEGPAIS_FailasPrekinisVienetasVienUzsPakuoteSelTableAdapter : ProcedurosTableAdapter<dsDuomenys.IEGPAIS_FailasPrekinisVienetasVienUzsPakuoteSelDataTable> { }
    public class IEGPAIS_FailasSalinamasIrasasSelTableAdapter : ProcedurosTableAdapter<dsDuomenys.IEGPAIS_FailasSalinamasIrasasSelDataTable> { }
    public class IEGPAIS_FailasIrasasSelTableAdapter : ProcedurosTableAdapter<dsDuomenys.IEGPAIS_FailasIrasasSelDataTable> { }
}
