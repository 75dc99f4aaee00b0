/*
 * Runs as a console tool that takes six arguments, checks the caller's version string against this
 * assembly's version, and then hands one of four commands to a Sync object built from the
 * configured connection string. The commands map onto PutProductList or PutRegistryList, with a
 * flag that is true only for the "WS" variants. Before Sync is created, Main fills GlbSettings
 * with the executable folder, the export folder and the termination flag, so that state is ready
 * by the time any command runs. Helpers turns DataRow fields into strings, numbers, booleans,
 * dates and CL wrapper objects, mapping null, DBNull and blank text to defaults. Every exit path
 * waits for a console line and returns 0 or the Sync result on success, -6 for argument or version
 * errors, and -9 for a caught SystemException.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using WS_062_Client;

namespace PragmaToGPAIS
{
    #region GlbSettings
    /// <summary>
    /// Process-wide settings held in static fields with plain get/set properties and no locking;
    /// Main writes all three before constructing Sync.
    /// </summary>
    class GlbSettings
    {
        //glibalūs nustatymai

        private static bool term = false;
        /// <summary>
        /// Stays empty until Main assigns the resolved export folder, which may be the executable's
        /// folder when no path argument is given.
        /// </summary>
        private static string exportPath = "";
        private static string appPath = "";

        public static bool Term
        {
            get { return term; }
            set { term = value; }
        }

        public static string AppPath
        {
            get { return appPath; }
            set { appPath = value; }
        }

        public static string ExportPath
        {
            get { return exportPath; }
            set { exportPath = value; }
        }
    }
    #endregion

    /// <summary>
    /// Every reader applies the same guard: the value must not be null, not DBNull, and its trimmed
    /// text must not be empty; otherwise the type's default is returned. The DataRow indexer throws
    /// ArgumentException for an unknown column name, so callers must pass existing columns.
    /// </summary>
    public static class Helpers
    {
        //metodas, kuris paima boolean reiksme is datu eiluciu lauko ir suformuoja boolean tipo verte stringe kaip 1 arba 0 GPAIS XML duomenu failui
        public static string ExtractBooleanStringFromDataRow(DataRow dr, string fieldName)
        {
            string result = "";
            bool tempbool = false;

            // bool.Parse accepts only "True" or "False" in any case, which is how a boxed bool
            // prints; text such as "1" or "yes" throws FormatException.
            if (dr[fieldName] != null && dr[fieldName] != System.DBNull.Value && dr[fieldName].ToString().Trim() != "")
            {
                tempbool = bool.Parse(dr[fieldName].ToString().Trim());
            }

            // Maps the parsed flag to the digit form, e.g. a row holding True gives "1", while
            // DBNull or blank text gives "0".
            if (tempbool)
            {
                result = "1";
            }
            else
            {
                result = "0";
            }
            return result;
        }

        // metodas, kuris paima boolean reiksme is datu eiluciu lauko ir suformuoja boolean tipo verte XML duomenu nodo send
        public static bool ExtractBooleanFromDataRow(DataRow dr, string fieldName)
        {
            bool result = false;

            // Same parsing rule as the string variant, but returns the bool itself; a missing
            // value reads as false, so false and absent cannot be told apart.
            if (dr[fieldName] != null && dr[fieldName] != System.DBNull.Value && dr[fieldName].ToString().Trim() != "")
            {
                result = bool.Parse(dr[fieldName].ToString().Trim());
            }
            return result;
        }

        //metodas, kuris paima dec reiksme is datu eiluciu lauko ir suformuoja stringa XML duomenu nodo send
        public static string ExtractDecimalStringFromDataRow(DataRow dr, string fieldName)
        {
            string result = "";

            if (dr[fieldName] != null && dr[fieldName] != System.DBNull.Value && dr[fieldName].ToString().Trim() != "")
            {
                // ToString follows the current culture, so a decimal may print with a comma as its
                // separator.
                result = dr[fieldName].ToString().Trim();
            }

            // Forces a dot as the decimal separator, e.g. "12,50" becomes "12.50"; an empty field
            // stays "" because Replace has nothing to change.
            result = result.Replace(',', '.');

            return result;
        }

        //metodas, kuris paima dec reiksme is datu eiluciu lauko ir suformuoja dec tipo reiksme XML duomenu nodo send
        public static decimal ExtractDecimalFromDataRow(DataRow dr, string fieldName)
        {

            decimal result = 0M;

            if (dr[fieldName] != null && dr[fieldName] != System.DBNull.Value && dr[fieldName].ToString().Trim() != "")
            {
                // The field may hold a boxed double or decimal (numeric SQL types). The result is
                // rounded to 6 places with banker's rounding, e.g. 1.23456789 gives 1.234568.
                result = Math.Round(Convert.ToDecimal(dr[fieldName]), 6);
            }

            return result;
        }

        //metodas, kuris paima dec reiksme is datu eiluciu lauko ir suformuoja nullable dec tipo reiksme XML duomenu nodo send
        public static decimal? ExtractNullableDecimalFromDataRow(DataRow dr, string fieldName)
        {
            // Unlike ExtractDecimalFromDataRow, an absent value yields null instead of 0, letting
            // callers omit the element altogether.
            decimal? result = null;

            if (dr[fieldName] != null && dr[fieldName] != System.DBNull.Value && dr[fieldName].ToString().Trim() != "")
            {
                // decimal.Parse reads the trimmed text with the current culture, so the text must
                // use that culture's separator or parsing throws FormatException.
                result = decimal.Parse(dr[fieldName].ToString().Trim());
            }

            return result;
        }

        //metodas, kuris paima string reiksme is datu eiluciu lauko ir suformuoja stringa XML duomenu nodo send
        public static string ExtractStringFromDataRow(DataRow dr, string fieldName)
        {
            string result = "";

            if (dr[fieldName] != null && dr[fieldName] != System.DBNull.Value && dr[fieldName].ToString().Trim() != "")
            {
                result = dr[fieldName].ToString().Trim();
            }

            return result;
        }

        //metodai, kurie paima reiksmes is datu eiluciu lauko ir suformuoja specialaus tipo stringa XML duomenu nodo send
        public static CL109 ExtractCL109FromDataRow(DataRow dr, string fieldName)
        {
            // A new CL109 is returned even when the field is empty, and in that case Value keeps
            // whatever the constructor gives it; callers get an object, never null.
            CL109 result = new CL109();

            if (dr[fieldName] != null && dr[fieldName] != System.DBNull.Value && dr[fieldName].ToString().Trim() != "")
            {
                result.Value = dr[fieldName].ToString().Trim();
            }

            return result;
           
        }

        /// <summary>
        /// Same pattern as the CL109 reader: a fresh CL110 object, with Value set to the trimmed
        /// text only when the field passes the guard.
        /// </summary>
        public static CL110 ExtractCL110FromDataRow(DataRow dr, string fieldName)
        {
            CL110 result = new CL110();

            if (dr[fieldName] != null && dr[fieldName] != System.DBNull.Value && dr[fieldName].ToString().Trim() != "")
            {
                result.Value = dr[fieldName].ToString().Trim();
            }

            return result;
        }

        public static CL113 ExtractCL113FromDataRow(DataRow dr, string fieldName)
        {
            CL113 result = new CL113();

            if (dr[fieldName] != null && dr[fieldName] != System.DBNull.Value && dr[fieldName].ToString().Trim() != "")
            {
                result.Value = dr[fieldName].ToString().Trim();
            }

            return result;
        }
        
        /// <summary>
        /// Same pattern for CL114: a missing field still yields an object, so a check for presence
        /// has to look at Value or call DataRowFieldIsNotEmpty first.
        /// </summary>
        public static CL114 ExtractCL114FromDataRow(DataRow dr, string fieldName)
        {
            CL114 result = new CL114();

            if (dr[fieldName] != null && dr[fieldName] != System.DBNull.Value && dr[fieldName].ToString().Trim() != "")
            {
                result.Value = dr[fieldName].ToString().Trim();
            }

            return result;
        }

        public static CL118 ExtractCL118FromDataRow(DataRow dr, string fieldName)
        {
            CL118 result = new CL118();

            if (dr[fieldName] != null && dr[fieldName] != System.DBNull.Value && dr[fieldName].ToString().Trim() != "")
            {
                result.Value = dr[fieldName].ToString().Trim();
            }

            return result;
        }
        
        /// <summary>
        /// Same pattern for CL126; the trimmed text is copied as it is, without checking it against
        /// any set of allowed codes.
        /// </summary>
        public static CL126 ExtractCL126FromDataRow(DataRow dr, string fieldName)
        {
            CL126 result = new CL126();

            if (dr[fieldName] != null && dr[fieldName] != System.DBNull.Value && dr[fieldName].ToString().Trim() != "")
            {
                result.Value = dr[fieldName].ToString().Trim();
            }

            return result;
        }

        public static CL127 ExtractCL127FromDataRow(DataRow dr, string fieldName)
        {
            CL127 result = new CL127();

            if (dr[fieldName] != null && dr[fieldName] != System.DBNull.Value && dr[fieldName].ToString().Trim() != "")
            {
                result.Value = dr[fieldName].ToString().Trim();
            }

            return result;
        }

        public static CL130 ExtractCL130FromDataRow(DataRow dr, string fieldName)
        {
            CL130 result = new CL130();

            if (dr[fieldName] != null && dr[fieldName] != System.DBNull.Value && dr[fieldName].ToString().Trim() != "")
            {
                result.Value = dr[fieldName].ToString().Trim();
            }

            return result;
        }

        /// <summary>
        /// Same pattern for CL138, with the same guard and trimming as the other CL readers.
        /// </summary>
        public static CL138 ExtractCL138FromDataRow(DataRow dr, string fieldName)
        {
            CL138 result = new CL138();

            if (dr[fieldName] != null && dr[fieldName] != System.DBNull.Value && dr[fieldName].ToString().Trim() != "")
            {
                result.Value = dr[fieldName].ToString().Trim();
            }

            return result;
        }

        public static CL140 ExtractCL140FromDataRow(DataRow dr, string fieldName)
        {
            CL140 result = new CL140();

            if (dr[fieldName] != null && dr[fieldName] != System.DBNull.Value && dr[fieldName].ToString().Trim() != "")
            {
                result.Value = dr[fieldName].ToString().Trim();
            }

            return result;
        }



        //metodas, kuris paima date reiksme is datu eiluciu lauko ir suformuoja stringa XML duomenu nodo send
        public static string ExtractDateStringFromDataRow(DataRow dr, string fieldName)
        {
            string result = "";
            DateTime temp = DateTime.Parse("1900.01.01");

            // When the field is empty the method returns "" and the fallback value of temp is
            // never formatted.
            if (dr[fieldName] != null && dr[fieldName] != System.DBNull.Value && dr[fieldName].ToString().Trim() != "")
            {
                // DateTime.Parse reads the field's text with the current culture, so the text
                // produced by ToString parses back on the same machine.
                temp = DateTime.Parse(dr[fieldName].ToString().Trim());
                // Keeps only the date part, as four-digit year, two-digit month and two-digit day
                // joined by hyphens; any time of day is dropped.
                result = temp.ToString("yyyy-MM-dd");
            }
            return result;
        }

        //metodas, kuris patikrina, ar duomenu eilutes lauke yra reiksme, ar ji tuscia
        public static bool DataRowFieldIsNotEmpty(DataRow dr, string fieldName)
        {
            bool result = false;

            // Uses the same emptiness test as the readers, so true here means the readers will
            // parse the value instead of returning a default.
            if (dr[fieldName] != null && dr[fieldName] != System.DBNull.Value && dr[fieldName].ToString().Trim() != "")
            {
                result = true;
            }

            return result;
        }

        //metodas, kuris paima int32 reiksme is datu eiluciu lauko ir suformuoja int32 reiksme XML duomenu nodo send
        public static int ExtractInt32FromDataRow(DataRow dr, string fieldName)
        {
            int result = 0;

            if (dr[fieldName] != null && dr[fieldName] != System.DBNull.Value && dr[fieldName].ToString().Trim() != "")
            {
                // int.Parse takes the trimmed text, so a value with a decimal part such as "12.0",
                // or one beyond the Int32 range, throws instead of being rounded or truncated.
                result = int.Parse(dr[fieldName].ToString().Trim());
            }

            return result;
        }

        //metodas, kuris paima int64 reiksme is datu eiluciu lauko ir suformuoja int64 reiksme XML duomenu nodo send
        public static long ExtractLongFromDataRow(DataRow dr, string fieldName)
        {
            long result = 0;

            if (dr[fieldName] != null && dr[fieldName] != System.DBNull.Value && dr[fieldName].ToString().Trim() != "")
            {
                // Same as the Int32 reader but with the Int64 range; blank or DBNull still gives
                // 0.
                result = long.Parse(dr[fieldName].ToString().Trim());
            }

            return result;
        }
    }




    //programos vykdymo vieta
    class Program
    {
        static int Main(string[] args)
        {

            // Stays 0 only on the TLS test path; the other paths overwrite it with the Sync
            // result, -6 or -9.
            int rv = 0;

            try
            {
                // Set before any branch, so every HTTP connection opened through
                // ServicePointManager in this process uses TLS 1.2.
                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;

                // The diagnostic mode needs exactly one argument, so it never clashes with the
                // six-argument command form.
                if (args != null && args.Length == 1 && args[0] == "TestTLS12")
                {
                    TestTLS12();
                    Console.WriteLine("-----------------------------------------------------------------------");
                    Console.WriteLine("Paspauskite betkokį klavišą, kad uždaryti...");
                    Console.ReadLine();
                    return rv;
                }


                // Any count other than six (or exactly one with the test word) falls through to
                // the argument error and returns -6.
                if (args != null && args.Length == 6)
                {
                    string command = "";
                    string version = "";
                    string file = "";
                    string host = "";
                    string database = "";
                    string path = "";

                    // Always true inside the outer check; the empty defaults above are overwritten
                    // before use.
                    if (args.Length == 6)
                    {
                        command = args[0];
                        version = args[1];
                        file = args[2];
                        host = args[3];
                        database = args[4];
                        path = args[5];
                    }

                    // An empty sixth argument means exports go to the folder that holds the
                    // executable.
                    if (path == "")
                    {
                        path = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
                    }

                    //jeigu gauni kelia uzdėtu kabutėm, kabutės nelieka
                    path = path.Replace("\"", "");

                    //paliekamas programos pascio failo kelias
                    GlbSettings.AppPath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);

                    //issaugojama duomenu perdavimu failu kelio reiksme
                    GlbSettings.ExportPath = path;

                    //nustatomas slaptas termination rezimas
                    if (host.ToUpper() == "TERM")
                    {
                        Console.WriteLine("-----------------------------------------------------------------------------------------");
                        Console.WriteLine("DEBUG with TERMINATION MODE - duomenys nebus perduoti WS, bet bus suformuotas request XML");
                        Console.WriteLine("-----------------------------------------------------------------------------------------");
                        GlbSettings.Term = true;
                    }
                    else if (host.ToUpper() == "DEBUG")
                    {
                        Console.WriteLine("-----------------------------------------------------------------------------------------");
                        Console.WriteLine("DEBUG MODE with pause at the end");
                        Console.WriteLine("-----------------------------------------------------------------------------------------");
                        // DEBUG sets the same flag as TERM, so the two modes differ only in the
                        // banner printed here.
                        GlbSettings.Term = true;

                    }

                    //nustatomi parametrai
                    Properties.Settings.Default.ChangeConnectionString = database;

                    // Created only after the database argument has been written into the settings,
                    // and before the version check, so a version mismatch still builds a Sync
                    // object.
                    Sync sync = new Sync(Properties.Settings.Default.P32ConnectionString);

                    //tikrinamas programos obejkto versijos sutapimas su duomenu bazes, kuria buvo kompiliuota xml failas 
                    System.Reflection.Assembly a = System.Reflection.Assembly.GetExecutingAssembly();
                    string productVersion = a.GetName().Version.ToString();

                    // The comparison is an exact string match, done before any command runs, so no
                    // data is sent when the versions differ.
                    if (version != productVersion)
                    {
                        Console.WriteLine("Klaida - neatitinka Pragma duomenų struktūra ir šios programos versijos. Pragma struktūra: " + version + ", šios programos versija: " + productVersion);
                        Console.WriteLine("\n... spauskite bet kurį klavišą, kad užbaigti vykdymą ...");
                        Console.ReadLine();
                        rv = -6;
                        return rv;
                    }

                    Console.WriteLine("Pragma32ToGPAIS versija: " + productVersion);

                    // The command word is args[0], and matching is case-sensitive, so
                    // "putproductlist" ends in the unknown-command branch.
                    if (args[0] == "PutProductList")
                    {
                        //PREKIU BAZES SINKRONIZAVIMAS

                        rv = sync.PutProductList(file, command, false, host);

                        Console.WriteLine("\n... spauskite bet kurį klavišą, kad užbaigti vykdymą ...");
                        Console.ReadLine();
                        return rv;
                    }

                    else if (args[0] == "PutProductListWS")
                    {
                        //PREKIU BAZES SINKRONIZAVIMAS

                        rv = sync.PutProductList(file, command, true, host);

                        // The "WS" variant differs from PutProductList only by the true flag
                        // passed to Sync; host is passed unchanged in both.
                        Console.WriteLine("\n... spauskite bet kurį klavišą, kad užbaigti vykdymą ...");
                        Console.ReadLine();
                        return rv;
                    }

                    else if (args[0] == "PutRegistryList")
                    {
                        //PREKIU BAZES SINKRONIZAVIMAS

                        rv = sync.PutRegistryList(file, command, false, host);

                        // The registry commands follow the same split: false here, true for
                        // PutRegistryListWS.
                        Console.WriteLine("\n... spauskite bet kurį klavišą, kad užbaigti vykdymą ...");
                        Console.ReadLine();
                        return rv;
                    }

                    else if (args[0] == "PutRegistryListWS")
                    {
                        //PREKIU BAZES SINKRONIZAVIMAS

                        rv = sync.PutRegistryList(file, command, true, host);

                        Console.WriteLine("\n... spauskite bet kurį klavišą, kad užbaigti vykdymą ...");
                        Console.ReadLine();
                        return rv;
                    }
                    else
                    {
                        //KOMANDA NERASTA
                        Console.WriteLine("Klaida - komanda: " + args[0] + " nerasta");
                        // An unknown command returns the same -6 code as a wrong argument count or
                        // a version mismatch.
                        Console.WriteLine("\n... spauskite bet kurį klavišą, kad užbaigti vykdymą ...");
                        Console.ReadLine();
                        rv = -6;
                        return rv;

                    }
                }
                else
                {
                    // Reached for zero arguments, a count other than six, or one argument that is
                    // not "TestTLS12".
                    Console.WriteLine("Klaida - nepaduota arba paduotas netinkamas kiekis paleidimo parametrų");
                    Console.WriteLine("\n... spauskite bet kurį klavišą, kad užbaigti vykdymą ...");
                    Console.ReadLine();
                    rv = -6;
                    return rv;
                }


            }
            catch (SystemException ex)
            {
                // Only exceptions derived from SystemException land here, such as FormatException
                // from the Helpers parsers; others are not caught by this handler.
                Console.WriteLine("Klaida: " + ex.Message);
                Console.WriteLine("\n... spauskite bet kurį klavišą, kad užbaigti vykdymą ...");
                Console.ReadLine();
                rv = -9;
                return rv;
            }
        }
        /// <summary>
        /// Sends a GET request to the URL held in settings and prints the response body, to check
        /// that a TLS 1.2 connection can be made from this machine.
        /// </summary>
        private static void TestTLS12()
        {
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;

            Console.WriteLine("--- TLS 1.2 test ---------------------------------------------");

            var httpClient = new System.Net.Http.HttpClient();

            var response = httpClient.GetStringAsync(Properties.Settings.Default.TLSTestUrl);

            // Reading Result blocks until the download finishes; a failed request surfaces as an
            // exception from this line.
            Console.WriteLine(response.Result);
        }




    }
}
