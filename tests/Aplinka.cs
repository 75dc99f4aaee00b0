/*
 * Shared test helpers that run the program's entry point in-process with captured console output,
 * create fresh export folders, and seed or read MariaDB tables directly. Seeding always starts
 * with Antraste, which deletes every child row of a file ID and then its header before inserting a
 * new header, so tests can rerun with the same IDs. Parallel test execution is turned off because
 * Paleisti swaps the process-wide console writer and the thread culture, and all tests share one
 * database.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using MySqlConnector;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PragmaToGPAIS.Tests
{
    // bendra testų aplinka: programos paleidimas per Main ir stubs/ pakaitalai
    public static class Aplinka
    {
        /// <summary>
        /// OLE DB-style string passed to the program. Its Provider part is dropped before
        /// connecting, and the rest points at the same database as MariaDb.
        /// </summary>
        public const string Rysys = "Provider=SQLOLEDB;Data Source=localhost;Initial Catalog=pragma;User ID=pragma;Password=pragma";
        public const string Versija = "1.0.0.0";
        /// <summary>
        /// Used only by Sql and Rezultatas, to seed and read tables without going through the
        /// program.
        /// </summary>
        private const string MariaDb = "Server=localhost;Database=pragma;User ID=pragma;Password=pragma";

        public static readonly string AppPath = Path.GetDirectoryName(typeof(Sync).Assembly.Location);
        /// <summary>
        /// Found by walking up from the test assembly's folder to the first folder that contains
        /// stubs.
        /// </summary>
        public static readonly string Stubs = Path.Combine(RastiSakni(AppPath), "stubs");
        public static readonly string Gauti = Path.Combine(Stubs, "run", "received");

        private static string RastiSakni(string katalogas)
        {
            // Checks the starting folder itself first, then climbs one parent at a time.
            while (!Directory.Exists(Path.Combine(katalogas, "stubs")))
            {
                katalogas = Path.GetDirectoryName(katalogas);
            }
            return katalogas;
        }

        // programa paleidžiama kaip iš komandinės eilutės, lietuviška kultūra (dešimtainis kablelis);
        // grąžinamas kodas ir išvestis
        public static int Paleisti(out string isvestis, params string[] args)
        {
            StringWriter rasytojas = new StringWriter();
            TextWriter senas = Console.Out;
            CultureInfo senaKultura = Thread.CurrentThread.CurrentCulture;
            // The empty input makes any console read get end of input at once instead of waiting.
            Console.SetOut(rasytojas);
            Console.SetIn(new StringReader(""));
            // lt-LT writes decimals with a comma, so any culture-dependent formatting in the
            // program would show up in its output.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("lt-LT");
            try
            {
                // Main is invoked by reflection with args wrapped once as its single string[]
                // parameter; its return value is the exit code, cast to int.
                return (int)typeof(Sync).Assembly.EntryPoint.Invoke(null, new object[] { args });
            }
            finally
            {
                // Restored in finally, so a run that throws does not leave later tests with lt-LT
                // or the captured writer; isvestis is filled even then.
                Thread.CurrentThread.CurrentCulture = senaKultura;
                Console.SetOut(senas);
                isvestis = rasytojas.ToString();
            }
        }

        // naujas tuščias eksporto katalogas
        public static string Katalogas()
        {
            // A GUID-named temp folder keeps files from other runs out of the file counts the
            // tests check.
            string katalogas = Path.Combine(Path.GetTempPath(), "gpais-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(katalogas);
            return katalogas;
        }

        public static string[] Failai(string katalogas, string pradzia)
        {
            // Matches names starting with pradzia and ending in .xml, sorted by path so callers
            // get a stable order.
            return Directory.GetFiles(katalogas, pradzia + "*.xml").OrderBy(f => f).ToArray();
        }

        public static void Sql(string sql, params object[] reiksmes)
        {
            using (MySqlConnection conn = new MySqlConnection(MariaDb))
            using (MySqlCommand cmd = new MySqlCommand(sql, conn))
            {
                // Values bind to the ? placeholders in the order given.
                foreach (object reiksme in reiksmes)
                {
                    cmd.Parameters.Add(new MySqlParameter { Value = reiksme });
                }
                conn.Open();
                cmd.ExecuteNonQuery();
            }
        }

        // failo antraštėje įrašytas rezultatas ir pranešimas
        public static Tuple<int?, string> Rezultatas(int failasID)
        {
            using (MySqlConnection conn = new MySqlConnection(MariaDb))
            using (MySqlCommand cmd = new MySqlCommand("SELECT ImportoRezultatas, ImportoPranesimas FROM IEGPAIS_Failas WHERE IEGPAIS_FailasID = ?", conn))
            {
                cmd.Parameters.Add(new MySqlParameter { Value = failasID });
                conn.Open();
                using (MySqlDataReader r = cmd.ExecuteReader())
                {
                    // The result of Read is not checked, so the file ID must already have a header
                    // row.
                    r.Read();
                    // A NULL column comes back as null in the tuple rather than as zero or an
                    // empty string.
                    return Tuple.Create(r.IsDBNull(0) ? (int?)null : r.GetInt32(0), r.IsDBNull(1) ? null : r.GetString(1));
                }
            }
        }

        // antraštė su visų rūšių produktais ir jų pakuotėmis (produktų ID = failasID * 10 + n)
        public static void Produktai(int failasID)
        {
            Antraste(failasID);
            // For file 901, products get IDs 9011 to 9016, one per kind in the order inserted
            // below.
            int p = failasID * 10;
            Sql("INSERT INTO IEGPAIS_FailasApmokestinamasGaminys VALUES (?, ?, 5001, 'AP-1', 'Padanga', 0.125, '2024-01-15', NULL, 'CL110:3')", p + 1, failasID);
            // The weight 1.23456789 is stored unrounded so the export test can check that it comes
            // out as 1.234568.
            Sql("INSERT INTO IEGPAIS_FailasAlyvosGaminys VALUES (?, ?, 5002, 'AL-1', 'Alyva', 1.23456789, '2024-02-01', NULL, 'CL113:1')", p + 2, failasID);
            Sql("INSERT INTO IEGPAIS_FailasBaterija VALUES (?, ?, 5003, 'BT-1', 'Akumuliatorius', 0.02, '2024-03-01', NULL, 'AKUMULIATORIUS', TRUE, 'CL127:2', 'CL126:4')", p + 3, failasID);
            Sql("INSERT INTO IEGPAIS_FailasElektronineIranga VALUES (?, ?, 5004, 'EEI-1', 'Šaldytuvas', 45, '2024-04-01', NULL, TRUE, 'CL109:1')", p + 4, failasID);
            Sql("INSERT INTO IEGPAIS_FailasTransportoPriemone VALUES (?, ?, 5005, 'TP-1', 'Automobilis', 1.5, '2024-05-01', '2025-05-01', 'CL114:1')", p + 5, failasID);
            Sql("INSERT INTO IEGPAIS_FailasPrekinisVienetas VALUES (?, ?, 5006, 'PV-1', 'Gėrimas', 0.5, '2024-06-01', NULL)", p + 6, failasID);
            // Packaging i belongs to product p + 1 + i and gets the name Dėžė i+1 and registration
            // ID 7001 + i. For 901, the battery product 9013 gets Dėžė 3 with registration ID
            // 7003.
            string[] pakuotes = { "ApmokestinamasGaminys", "AlyvosGaminys", "Baterija", "ElektronineIranga", "TransportoPriemone" };
            for (int i = 0; i < pakuotes.Length; i++)
            {
                Sql("INSERT INTO IEGPAIS_Failas" + pakuotes[i] + "Pakuote (IEGPAIS_Failas" + pakuotes[i] + "ID, Pavadinimas, KategorijaCL138Kodas, RusisCL130Kodas, RegistracijosID, KiekisPakuoteje, Perdirbama, Vienkartine, SvorisTonomis, PradetaTiektiNuo, TiektaIki) " +
                    "VALUES (?, ?, 'CL138:1', 'CL130:2', ?, 4, TRUE, FALSE, 0.0005, '2024-01-15', '2024-12-31')", p + 1 + i, "Dėžė " + (i + 1), 7001 + i);
            }
            // The product p + 6 gets one row in each of the PVPakuote, DaugUzsPakuote and
            // VienUzsPakuote tables.
            Sql("INSERT INTO IEGPAIS_FailasPrekinisVienetasPVPakuote (IEGPAIS_FailasPrekinisVienetasID, Pavadinimas, KategorijaCL138Kodas, RusisCL130Kodas, KiekisPakuoteje, Perdirbama, Vienkartine, SvorisTonomis, PradetaTiektiNuo) VALUES (?, 'Plėvelė', 'CL138:2', 'CL130:3', 6, FALSE, TRUE, 0.001, '2024-06-01')", p + 6);
            Sql("INSERT INTO IEGPAIS_FailasPrekinisVienetasDaugUzsPakuote (IEGPAIS_FailasPrekinisVienetasID, PakuotesKodas, PradetaTiektiNuo, PakuociuSkaicius) VALUES (?, 'D-1', '2024-06-01', 6)", p + 6);
            Sql("INSERT INTO IEGPAIS_FailasPrekinisVienetasVienUzsPakuote (IEGPAIS_FailasPrekinisVienetasID, PakuotesKodas, PradetaTiektiNuo, OrganizacijosKodas, PakuociuSkaicius) VALUES (?, 'V-1', '2024-06-01', '302222222', 1)", p + 6);
        }

        // antraštė su šalinamais ir naujais žurnalo įrašais (įrašų ID = failasID * 10 + n)
        public static void Irasai(int failasID)
        {
            Antraste(failasID);
            int p = failasID * 10;
            // For 902, the removal list holds 9021 and 9022, and the new entry gets ID 9023.
            Sql("INSERT INTO IEGPAIS_FailasSalinamasIrasas (IEGPAIS_FailasID, ID) VALUES (?, ?), (?, ?)", failasID, p + 1, failasID, p + 2);
            Sql("INSERT INTO IEGPAIS_FailasIrasas VALUES (?, ?, 'AP-1', 12.5, 5001, '2024-07-01', 'CL118:1', 'CL140:2', '2024-07-02', 'PVM-42', 'Pastaba', TRUE)", p + 3, failasID);
        }

        // antraštė be duomenų; ankstesni šio ID duomenys ištrinami
        public static void Antraste(int failasID)
        {
            // Children go before parents. Packaging rows are deleted first, found through their
            // product's file ID, then product and entry rows, then the header.
            foreach (string lentele in new[] { "ApmokestinamasGaminys", "AlyvosGaminys", "Baterija", "ElektronineIranga", "TransportoPriemone" })
            {
                Sql("DELETE FROM IEGPAIS_Failas" + lentele + "Pakuote WHERE IEGPAIS_Failas" + lentele + "ID IN (SELECT IEGPAIS_Failas" + lentele + "ID FROM IEGPAIS_Failas" + lentele + " WHERE IEGPAIS_FailasID = ?)", failasID);
            }
            foreach (string lentele in new[] { "PVPakuote", "DaugUzsPakuote", "VienUzsPakuote" })
            {
                Sql("DELETE FROM IEGPAIS_FailasPrekinisVienetas" + lentele + " WHERE IEGPAIS_FailasPrekinisVienetasID IN (SELECT IEGPAIS_FailasPrekinisVienetasID FROM IEGPAIS_FailasPrekinisVienetas WHERE IEGPAIS_FailasID = ?)", failasID);
            }
            // The final empty string makes the last statement delete from IEGPAIS_Failas itself.
            foreach (string lentele in new[] { "ApmokestinamasGaminys", "AlyvosGaminys", "Baterija", "ElektronineIranga", "TransportoPriemone", "PrekinisVienetas", "SalinamasIrasas", "Irasas", "" })
            {
                Sql("DELETE FROM IEGPAIS_Failas" + lentele + " WHERE IEGPAIS_FailasID = ?", failasID);
            }
            // Every seeded header gets the subject code 123456789, which the export test expects
            // in subjektas.
            Sql("INSERT INTO IEGPAIS_Failas (IEGPAIS_FailasID, SubjektoKodas) VALUES (?, '123456789')", failasID);
        }
    }
}
