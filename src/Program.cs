/*
 * Reads export data for one or more file ids from an OLE DB database through typed table adapters,
 * turns it into XML, writes the XML to disk and can post it to a web service. PutProductList and
 * PutRegistryList split a semicolon-separated id string and call SyncProductListData or
 * SyncRegistryListData once per positive id. Each call reports back through two shared ref
 * variables, err and errMessage. The Put method then stores that outcome per id with
 * IEGPAIS_FailasImportResultsApp and folds it into one return code: 0, -1, -5, -6 or -9. SendViaWS
 * is called only from the two Sync methods, after their file has been closed, and it turns a
 * failed HTTP call into an exception for them to catch.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Globalization;
using System.Net.Http;

using System.IO;
using System.Xml.Serialization;

using ET = PragmaToGPAIS.EntityTypesProduct;
using EI = PragmaToGPAIS.EntityTypesRegystry;
using System.Collections.Generic;
using System.Net;
using System.Text;

namespace PragmaToGPAIS
{
    /// <summary>
    /// Holds nothing but the connection string, so one instance can run any number of exports one
    /// after another. Each Put call builds its own OleDbConnection from the string. The Sync
    /// methods use that string again for any adapter that gets its own connection.
    /// </summary>
    public class Sync
    {
        /// <summary>
        /// Set once by the constructor and never reassigned. It is read whenever a new
        /// OleDbConnection is created, both in the Put methods and inside the Sync methods.
        /// </summary>
        private string dbConnectionString;

        /// <summary>
        /// The string is stored as given and not checked here. A malformed value shows up only when
        /// a Put method builds its connection, where the outer catch returns -9.
        /// </summary>
        public Sync(string dbConnectionString)
        {
            this.dbConnectionString = dbConnectionString;
        }

        /// <summary>
        /// Exports each product file id in the list and returns one code for the whole run. The
        /// code is 0 when every id succeeded. Otherwise it is -1, -5 or -6 as set in the loop, or
        /// -9 when something outside the loop throws. Every positive id that parses gets a result
        /// row written through failasSelTA, whether its export succeeded or failed. Non-positive
        /// ids and ids that fail to parse get no result row.
        /// </summary>
        public int PutProductList(string iegpaisIDString, string komanda, bool sendViaWS, string customizationPar)
        {
            // The rules for this code are uneven. -1 is set only while the code is still 0, but -5
            // and -6 always overwrite it. Example with "5;0;7" where id 5 fails: the code becomes
            // -1 after id 5 and -5 after id 0. Id 7 then succeeds and leaves it at -5, so the
            // method returns -5.
            int action_result = 0;
            Console.WriteLine("Formuojamas failas...");
            try
            {
                // Empty pieces are kept by Split. "12;;34" gives "12", "" and "34", and the middle
                // piece fails long.Parse in the loop. A trailing semicolon behaves the same way.
                string[] idStrings = iegpaisIDString.Split(';');
                // Only a completely empty string is stopped here. Input like ";" or " " passes
                // this check and then fails piece by piece in the loop, which gives -6 instead of
                // -5. A null string throws at the Split call above and ends in the outer catch
                // with -9.
                if (iegpaisIDString == "")
                {
                    action_result = -5;                 //Nenurodytas failo ID
                    Console.WriteLine("Nenurodytas failo ID");
                    return action_result;
                }
                // This one connection object is shared by the result-storing adapter and, through
                // the parameter, by most adapters inside SyncProductListData. Closing it in the
                // catch below therefore affects all of them for the next id.
                OleDbConnection dbConn = new OleDbConnection(dbConnectionString);
                DataAccess.dsDuomenysTableAdapters.IEGPAIS_FailasSelTableAdapter failasSelTA = new DataAccess.dsDuomenysTableAdapters.IEGPAIS_FailasSelTableAdapter();
                failasSelTA.Connection = dbConn;
                // err and errMessage live across loop iterations. SyncProductListData resets both
                // as its first step, so a failure on one id does not carry over into the next id's
                // result.
                bool? err = null;
                string errMessage = "";
                for (int i = 0; i < idStrings.Length; i++)
                {
                    try
                    {
                        // long.Parse throws FormatException for "" or "abc" and OverflowException
                        // for digits beyond the long range. Both derive from SystemException, so
                        // the catch below takes them, sets -6 and moves on to the next piece.
                        long iegpaisID = long.Parse(idStrings[i]);
                        // Zero and negative ids are reported as -5 and skipped. Nothing is
                        // exported for them and no result row is stored.
                        if (iegpaisID > 0)
                        {
                            // SyncProductListData catches its own exceptions and reports them
                            // through err and errMessage. Failures inside the export therefore
                            // never reach the catch below. That catch sees mainly parse failures
                            // and failures of the result-storing call.
                            SyncProductListData(dbConn, iegpaisID, customizationPar, komanda, sendViaWS, ref err, ref errMessage);
                            if (err.HasValue && err.Value)
                            {
                                // A failed export only moves a clean 0 to -1. An earlier -5 or -6
                                // stays, because both are below -1.
                                if (action_result > -1) { action_result = -1; }        //Klaida
                                if (errMessage.Length > 0) { Console.WriteLine("Gauta klaida: " + errMessage); }
                            }
                            else
                            {
                                if (errMessage.Length > 0) { Console.WriteLine("Gautas atsakymas: " + errMessage); }
                            }
                            // Messages longer than 500 characters are cut to their first 497 plus
                            // "...", which is exactly 500 characters. A 620-character response
                            // message is stored as 497 characters followed by "...".
                            if (errMessage.Length > 500) { errMessage = errMessage.Substring(0, 497) + "..."; }
                            // The stored outcome is -1 when the export reported an error and 1
                            // otherwise. It is 1 even when no upload was attempted, for example
                            // when sendViaWS is false.
                            int? editionResult = 0;
                            if (err.HasValue && err.Value)
                            {
                                editionResult = -1;
                            }
                            else
                            {
                                //eilutė buvo perduota sėkmingai
                                editionResult = 1;
                            }
                            if (errMessage.Length > 500) { errMessage = errMessage.Substring(0, 497) + "..."; }
                            // Replacing an empty message with a single space means the stored
                            // message text is never an empty string, including for a successful
                            // export.
                            if (errMessage == "") { errMessage = " "; }
                            // The result is written against the same file id, narrowed to int,
                            // that the Sync method used for its GetData calls. This happens on
                            // both the success and the failure branch.
                            failasSelTA.IEGPAIS_FailasImportResultsApp(editionResult, errMessage, (int)iegpaisID);
                        }
                        else
                        {
                            // The loop continues after this. A later id that fails to parse can
                            // still replace -5 with -6.
                            action_result = -5; //Nenurodytas failo ID
                            Console.WriteLine("Nenurodytas  failo ID");
                        }
                    }
                    catch (SystemException ef)
                    {
                        // Closing the shared connection resets it for the next id. Any exception
                        // from Close itself is ignored, so the catch always goes on to record -6.
                        try { dbConn.Close(); } catch { }
                        // -6 replaces whatever code earlier ids produced, including -1 and -5.
                        action_result = -6;
                        Console.WriteLine("Klaida: " + ef.Message);
                        continue;
                    }
                }
            }
            catch (SystemException e)
            {
                // Reached only for SystemException thrown outside the per-id try, such as a null
                // id string or a malformed connection string. A failure after some ids were
                // already processed leaves their result rows stored.
                action_result = -9;
                Console.WriteLine("Klaida: " + e.Message);
            }

            return action_result;
        }

        /// <summary>
        /// Same control flow and return codes as PutProductList, but each id goes to
        /// SyncRegistryListData. There are two differences. The per-id catch takes any Exception,
        /// not only SystemException. It also leaves the shared connection untouched after a
        /// failure.
        /// </summary>
        public int PutRegistryList(string iegpaisIDString, string komanda, bool sendViaWS, string customizationPar)
        {
            int action_result = 0;
            Console.WriteLine("Formuojamas failas...");
            try
            {
                string[] idStrings = iegpaisIDString.Split(';');
                if (iegpaisIDString == "")
                {
                    action_result = -5;                 //Nenurodytas failo ID
                    Console.WriteLine("Nenurodytas failo ID");
                    return action_result;
                }
                // Shared by failasSelTA and passed on to SyncRegistryListData for each id.
                var dbConn = new OleDbConnection(dbConnectionString);
                Console.WriteLine("Formuojamas xml failas...");
                var failasSelTA = new DataAccess.dsDuomenysTableAdapters.IEGPAIS_FailasSelTableAdapter();
                failasSelTA.Connection = dbConn;
                // Reset at the start of every SyncRegistryListData call, so each id's stored
                // result reflects only that id.
                bool? err = null;
                string errMessage = "";
                for (int i = 0; i < idStrings.Length; i++)
                {
                    try
                    {
                        // Same parse rules as in PutProductList. An empty piece or non-numeric
                        // text throws here and ends in the catch below with -6.
                        long iegpaisID = long.Parse(idStrings[i]);
                        if (iegpaisID > 0)
                        {
                            // SyncRegistryListData reports through err and errMessage rather than
                            // by throwing. The branches below read only those two values.
                            SyncRegistryListData(dbConn, iegpaisID, customizationPar, komanda, sendViaWS, ref err, ref errMessage);
                            if (err.HasValue && err.Value)
                            {
                                // Only a clean 0 becomes -1. Earlier -5 or -6 codes are kept.
                                if (action_result > -1) { action_result = -1; }     //Klaida
                                if (errMessage.Length > 0) { Console.WriteLine("Gauta klaida: " + errMessage); }
                            }
                            else
                            {
                                if (errMessage.Length > 0) { Console.WriteLine("Gautas atsakymas: " + errMessage); }
                            }
                            // Same 500-character limit as in PutProductList: longer messages keep
                            // 497 characters plus "...".
                            if (errMessage.Length > 500) { errMessage = errMessage.Substring(0, 497) + "..."; }
                            int? editionResult = 0;
                            if (err.HasValue && err.Value)
                            {
                                editionResult = -1;
                            }
                            else
                            {
                                //eilutė buvo perduota sėkmingai
                                editionResult = 1;
                            }
                            if (errMessage.Length > 500) { errMessage = errMessage.Substring(0, 497) + "..."; }
                            if (errMessage == "") { errMessage = " "; }
                            // Stores -1 or 1 together with the message for this registry file id.
                            // This runs only for ids that parsed and are positive.
                            failasSelTA.IEGPAIS_FailasImportResultsApp(editionResult, errMessage, (int)iegpaisID);
                        }
                        else
                        {
                            // A non-positive id is skipped without a stored result, and the loop
                            // goes on.
                            action_result = -5; //Nenurodytas failo ID
                            Console.WriteLine("Nenurodytas  failo ID");
                        }
                    }
                    catch (Exception ef)
                    {
                        // Any exception from parsing or from storing the result lands here. The
                        // code becomes -6 whatever it was before.
                        action_result = -6;
                        Console.WriteLine("Klaida: " + ef.Message);
                        continue;
                    }
                }
            }
            catch (SystemException ex)
            {
                // Covers failures before the loop, for example a null id string. It returns -9
                // even if the loop had already set another code.
                action_result = -9;
                Console.WriteLine("Klaida: " + ex.Message);
            }

            return action_result;
        }

        /// <summary>
        /// Builds one product list for a file id and writes it as XML. For each row of the file
        /// query it loads six product tables by the same file id and maps every row to a product
        /// object. It loads each product's packaging rows by that product's own id. Everything is
        /// collected into one ET.ProduktuSarasas, serialized to a file and, when asked, posted with
        /// SendViaWS. Every exception, including one from the upload, is caught at the bottom and
        /// turned into err true plus the exception message. It is never rethrown.
        /// </summary>
        public void SyncProductListData(OleDbConnection dbConn, long failasID, string customizationPar, string komanda, bool sendViaWS, ref bool? err, ref string errMessage)
        {
            try
            {
                // These resets come first, so that the caller's shared variables describe only
                // this call. That holds even if the method returns early or throws later.
                err = false;
                errMessage = "";
                // Filled from the file row's SubjektoKodas and later passed to SendViaWS for
                // signing. It stays empty when that column is empty.
                string subjektoKodas = "";
                // All adapters below run on the caller's dbConn, except taBaterija, which gets its
                // own new connection from the stored string. A Close on dbConn in the caller does
                // not touch the battery adapter.
                var taFailas = new DataAccess.dsDuomenysTableAdapters.IEGPAIS_FailasSelTableAdapter();
                taFailas.Connection = dbConn;
                var taAlyvosGam = new DataAccess.dsDuomenysTableAdapters.IEGPAIS_FailasAlyvosGaminysSelTableAdapter();
                taAlyvosGam.Connection = dbConn;
                var taApmokGam = new DataAccess.dsDuomenysTableAdapters.IEGPAIS_FailasApmokestinamasGaminysSelTableAdapter();
                taApmokGam.Connection = dbConn;
                var taBaterija = new DataAccess.dsDuomenysTableAdapters.IEGPAIS_FailasBaterijaSelTableAdapter();
                taBaterija.Connection = new OleDbConnection(dbConnectionString);
                var taEEI = new DataAccess.dsDuomenysTableAdapters.IEGPAIS_FailasElektronineIrangaSelTableAdapter();
                taEEI.Connection = dbConn;
                var taPVienetas = new DataAccess.dsDuomenysTableAdapters.IEGPAIS_FailasPrekinisVienetasSelTableAdapter();
                taPVienetas.Connection = dbConn;
                var taTP = new DataAccess.dsDuomenysTableAdapters.IEGPAIS_FailasTransportoPriemoneSelTableAdapter();
                taTP.Connection = dbConn;

                var taAgPak = new DataAccess.dsDuomenysTableAdapters.IEGPAIS_FailasAlyvosGaminysPakuoteSelTableAdapter();
                taAgPak.Connection = dbConn;
                var taApPak = new DataAccess.dsDuomenysTableAdapters.IEGPAIS_FailasApmokestinamasGaminysPakuoteSelTableAdapter();
                taApPak.Connection = dbConn;
                var taBtPak = new DataAccess.dsDuomenysTableAdapters.IEGPAIS_FailasBaterijaPakuoteSelTableAdapter();
                taBtPak.Connection = dbConn;
                var taEeiPak = new DataAccess.dsDuomenysTableAdapters.IEGPAIS_FailasElektronineIrangaPakuoteSelTableAdapter();
                taEeiPak.Connection = dbConn;
                var taTpPak = new DataAccess.dsDuomenysTableAdapters.IEGPAIS_FailasTransportoPriemonePakuoteSelTableAdapter();
                taTpPak.Connection = dbConn;
                var taPVienetasDaug = new DataAccess.dsDuomenysTableAdapters.IEGPAIS_FailasPrekinisVienetasDaugUzsPakuoteSelTableAdapter();
                taPVienetasDaug.Connection = dbConn;
                var taPVienetasPV = new DataAccess.dsDuomenysTableAdapters.IEGPAIS_FailasPrekinisVienetasPVPakuoteSelTableAdapter();
                taPVienetasPV.Connection = dbConn;
                var taPVienetasVien = new DataAccess.dsDuomenysTableAdapters.IEGPAIS_FailasPrekinisVienetasVienUzsPakuoteSelTableAdapter();
                taPVienetasVien.Connection = dbConn;
                string orgKodas = "";

                // The file id is narrowed to int for the adapter. No rows means nothing to export,
                // so the method reports an error and returns without writing a file.
                DataAccess.dsDuomenys.IEGPAIS_FailasSelDataTable taFailasData = taFailas.GetData((int)failasID);
                if (taFailasData.Rows.Count == 0)
                {
                    err = true;
                    errMessage = "Negauti eksportuotini duomenys";
                    return;
                }

                // Each file row starts a full export. The six product queries inside use failasID,
                // not values from the row, so every iteration builds the same products. Only the
                // SubjektoKodas can differ, and every iteration writes and possibly uploads its
                // own file.
                for (int i = 0; i < taFailasData.Rows.Count; i++)
                {
                    DataAccess.dsDuomenys.IEGPAIS_FailasAlyvosGaminysSelDataTable taAgData = taAlyvosGam.GetData((int)failasID);
                    DataAccess.dsDuomenys.IEGPAIS_FailasApmokestinamasGaminysSelDataTable taApData = taApmokGam.GetData((int)failasID);
                    DataAccess.dsDuomenys.IEGPAIS_FailasBaterijaSelDataTable taBtData = taBaterija.GetData((int)failasID);
                    DataAccess.dsDuomenys.IEGPAIS_FailasPrekinisVienetasSelDataTable taPVData = taPVienetas.GetData((int)failasID);
                    DataAccess.dsDuomenys.IEGPAIS_FailasElektronineIrangaSelDataTable taEEIData = taEEI.GetData((int)failasID);
                    DataAccess.dsDuomenys.IEGPAIS_FailasTransportoPriemoneSelDataTable taTPData = taTP.GetData((int)failasID);

                    // The subjektas object is always created, but its kodas is set only when the
                    // file row has a SubjektoKodas.
                    ET.ProduktuSarasas xmlProdukai = new ET.ProduktuSarasas();
                    xmlProdukai.subjektas = new ET.Subjektas();

                    if (Helpers.DataRowFieldIsNotEmpty(taFailasData[i], "SubjektoKodas"))
                    {
                        xmlProdukai.subjektas.kodas = Helpers.ExtractStringFromDataRow(taFailasData[i], "SubjektoKodas");
                        subjektoKodas = xmlProdukai.subjektas.kodas;
                    }
                    // Products of all six kinds go into one list of the base type, in a fixed
                    // order: taxable items, oils, batteries, electronic equipment, vehicles, then
                    // trade units. That order becomes their order in the XML.
                    xmlProdukai.produktai = new ET.ProduktuSarasasProduktai();
                    List<ET.Produktas> xmlProduktai = new List<ET.Produktas>();

                    //----
                    //Apmokestinami

                    for (int j = 0; j < taApData.Rows.Count; j++)
                    {
                        Int64 taApID = 0;
                        // The product row's own key is read here because the packaging query below
                        // is keyed by it, not by the file id.
                        taApID = Helpers.ExtractLongFromDataRow(taApData[j], "IEGPAIS_FailasApmokestinamasGaminysID");
                        ET.ApmokestinamasGaminys xmlApGaminys = new ET.ApmokestinamasGaminys();

                        // Each optional column is copied only when DataRowFieldIsNotEmpty says it
                        // has a value. Otherwise the XML property keeps whatever the ET type gives
                        // it by default. The same pattern repeats for every product and packaging
                        // kind below.
                        if (Helpers.DataRowFieldIsNotEmpty(taApData[j], "RegistracijosID"))
                        {
                            xmlApGaminys.registracijosId = Helpers.ExtractLongFromDataRow(taApData[j], "RegistracijosID");
                        }
                        if (Helpers.DataRowFieldIsNotEmpty(taApData[j], "Kodas"))
                        {
                            xmlApGaminys.kodas = Helpers.ExtractStringFromDataRow(taApData[j], "Kodas");
                        }
                        if (Helpers.DataRowFieldIsNotEmpty(taApData[j], "Pavadinimas"))
                        {
                            xmlApGaminys.pavadinimas = Helpers.ExtractStringFromDataRow(taApData[j], "Pavadinimas");
                        }
                        if (Helpers.DataRowFieldIsNotEmpty(taApData[j], "SvorisTonomis"))
                        {
                            // Written with the invariant culture, so a weight of 0.125 is "0.125"
                            // under a culture with a comma decimal separator too.
                            xmlApGaminys.svoris = Helpers.ExtractDecimalFromDataRow(taApData[j], "SvorisTonomis").ToString(CultureInfo.InvariantCulture);
                        }
                        if (Helpers.DataRowFieldIsNotEmpty(taApData[j], "PradetaTiektiNuo"))
                        {
                            // Dates are copied as strings produced by the helper, not as DateTime
                            // values. Their text format comes entirely from
                            // ExtractDateStringFromDataRow.
                            xmlApGaminys.pradetaTiektiNuo = Helpers.ExtractDateStringFromDataRow(taApData[j], "PradetaTiektiNuo");
                        }
                        if (Helpers.DataRowFieldIsNotEmpty(taApData[j], "TiektaIki"))
                        {
                            xmlApGaminys.tiektaIki = Helpers.ExtractDateStringFromDataRow(taApData[j], "TiektaIki");
                        }

                        //Pakuotės
                        List<ET.GAMPakuote> xmlApPakuotes = new List<ET.GAMPakuote>();
                        // Packaging rows for this one taxable product, keyed by its id narrowed to
                        // int.
                        DataAccess.dsDuomenys.IEGPAIS_FailasApmokestinamasGaminysPakuoteSelDataTable taApPakData = taApPak.GetData((int)taApID);

                        // Count on the typed table is the same as Rows.Count. Each packaging row
                        // becomes one ET.GAMPakuote, and rows with every column empty still add an
                        // empty element.
                        for (int k = 0; k < taApPakData.Count; k++)
                        {
                            ET.GAMPakuote xmlApPakuote = new ET.GAMPakuote();
                            if (Helpers.DataRowFieldIsNotEmpty(taApPakData[k], "Pavadinimas"))
                            {
                                xmlApPakuote.pavadinimas = Helpers.ExtractStringFromDataRow(taApPakData[k], "Pavadinimas");
                            }
                            if (Helpers.DataRowFieldIsNotEmpty(taApPakData[k], "KategorijaCL138Kodas"))
                            {
                                // Classifier code columns are turned into ET values by dedicated
                                // helpers, one per classifier. Any exception a helper throws ends
                                // the whole export in the catch at the bottom, and no file is
                                // written.
                                xmlApPakuote.kategorija = Helpers.ExtractCL138FromDataRow(taApPakData[k], "KategorijaCL138Kodas");
                            }
                            if (Helpers.DataRowFieldIsNotEmpty(taApPakData[k], "RusisCL130Kodas"))
                            {
                                xmlApPakuote.rusis = Helpers.ExtractCL130FromDataRow(taApPakData[k], "RusisCL130Kodas");
                            }
                            if (Helpers.DataRowFieldIsNotEmpty(taApPakData[k], "RegistracijosID"))
                            {
                                xmlApPakuote.registracijosId = Helpers.ExtractLongFromDataRow(taApPakData[k], "RegistracijosID");
                            }
                            if (Helpers.DataRowFieldIsNotEmpty(taApPakData[k], "KiekisPakuoteje"))
                            {
                                // KiekisPakuoteje is read as a 32-bit int, while the registration
                                // id above is read as a long.
                                xmlApPakuote.kiekisPakuoteje = Helpers.ExtractInt32FromDataRow(taApPakData[k], "KiekisPakuoteje");
                            }
                            if (Helpers.DataRowFieldIsNotEmpty(taApPakData[k], "Perdirbama"))
                            {
                                xmlApPakuote.perdirbama = Helpers.ExtractBooleanFromDataRow(taApPakData[k], "Perdirbama");
                            }
                            if (Helpers.DataRowFieldIsNotEmpty(taApPakData[k], "Vienkartine"))
                            {
                                xmlApPakuote.vienkartine = Helpers.ExtractBooleanFromDataRow(taApPakData[k], "Vienkartine");
                            }
                            if (Helpers.DataRowFieldIsNotEmpty(taApPakData[k], "SvorisTonomis"))
                            {
                                xmlApPakuote.svoris = Helpers.ExtractDecimalFromDataRow(taApPakData[k], "SvorisTonomis").ToString(CultureInfo.InvariantCulture);
                            }
                            if (Helpers.DataRowFieldIsNotEmpty(taApPakData[k], "PradetaTiektiNuo"))
                            {
                                xmlApPakuote.pradetaTiektiNuo = Helpers.ExtractDateStringFromDataRow(taApPakData[k], "PradetaTiektiNuo");
                            }
                            if (Helpers.DataRowFieldIsNotEmpty(taApPakData[k], "TiektaIki"))
                            {
                                xmlApPakuote.tiektaIki = Helpers.ExtractDateStringFromDataRow(taApPakData[k], "TiektaIki");
                            }
                            xmlApPakuotes.Add(xmlApPakuote);
                        }

                        // The packaging list is copied into an array sized to the list. A product
                        // with no packaging rows gets a zero-length array, not null.
                        xmlApGaminys.gaminioPakuotes = new ET.GAMPakuote[xmlApPakuotes.Count];
                        for (int k = 0; k < xmlApPakuotes.Count; k++)
                        {
                            xmlApGaminys.gaminioPakuotes[k] = xmlApPakuotes[k];
                        }

                        // Setting klasifikacija after the packaging does not change the output.
                        // XmlSerializer writes elements in the order the members are declared on
                        // the type, not in assignment order.
                        if (Helpers.DataRowFieldIsNotEmpty(taApData[j], "KlasifikacijaCL110Kodas"))
                        {
                            xmlApGaminys.klasifikacija = Helpers.ExtractCL110FromDataRow(taApData[j], "KlasifikacijaCL110Kodas");
                        }
                        // The taxable item is added to the shared list only after its packaging
                        // array is complete.
                        xmlProduktai.Add(xmlApGaminys);

                    }

                    //Alyvų gaminiai

                    for (int j = 0; j < taAgData.Rows.Count; j++)
                    {
                        Int64 taAgID = 0;
                        // Key used below to load this oil product's packaging rows.
                        taAgID = Helpers.ExtractLongFromDataRow(taAgData[j], "IEGPAIS_FailasAlyvosGaminysID");

                        ET.Alyva xmlAlyvosGam = new ET.Alyva();

                        if (Helpers.DataRowFieldIsNotEmpty(taAgData[j], "RegistracijosID"))
                        {
                            xmlAlyvosGam.registracijosId = Helpers.ExtractLongFromDataRow(taAgData[j], "RegistracijosID");
                        }
                        if (Helpers.DataRowFieldIsNotEmpty(taAgData[j], "Kodas"))
                        {
                            xmlAlyvosGam.kodas = Helpers.ExtractStringFromDataRow(taAgData[j], "Kodas");
                        }
                        if (Helpers.DataRowFieldIsNotEmpty(taAgData[j], "Pavadinimas"))
                        {
                            xmlAlyvosGam.pavadinimas = Helpers.ExtractStringFromDataRow(taAgData[j], "Pavadinimas");
                        }
                        if (Helpers.DataRowFieldIsNotEmpty(taAgData[j], "SvorisTonomis"))
                        {
                            xmlAlyvosGam.svoris = Helpers.ExtractDecimalFromDataRow(taAgData[j], "SvorisTonomis").ToString(CultureInfo.InvariantCulture);
                        }
                        if (Helpers.DataRowFieldIsNotEmpty(taAgData[j], "PradetaTiektiNuo"))
                        {
                            xmlAlyvosGam.pradetaTiektiNuo = Helpers.ExtractDateStringFromDataRow(taAgData[j], "PradetaTiektiNuo");
                        }
                        if (Helpers.DataRowFieldIsNotEmpty(taAgData[j], "TiektaIki"))
                        {
                            xmlAlyvosGam.tiektaIki = Helpers.ExtractDateStringFromDataRow(taAgData[j], "TiektaIki");
                        }
                        if (Helpers.DataRowFieldIsNotEmpty(taAgData[j], "KlasifikacijaCL113Kodas"))
                        {
                            // Oils use their own classifier helper, different from the taxable
                            // items' one. Its column name also differs.
                            xmlAlyvosGam.klasifikacija = Helpers.ExtractCL113FromDataRow(taAgData[j], "KlasifikacijaCL113Kodas");
                        }
                        // XmlSerializer writes a member only while its matching ...Specified flag
                        // is true. Clearing these three means that no tankisVntId, tankis or turis
                        // element is ever emitted for an oil product.
                        xmlAlyvosGam.tankisVntIdSpecified = false;
                        xmlAlyvosGam.tankisSpecified = false;
                        xmlAlyvosGam.turisSpecified = false;

                        //Pakuotės
                        List<ET.GAMPakuote> xmlAgPakuotes = new List<ET.GAMPakuote>();
                        // Packaging for this oil product, keyed by its id narrowed to int. The
                        // mapping that follows is the same as for taxable items.
                        DataAccess.dsDuomenys.IEGPAIS_FailasAlyvosGaminysPakuoteSelDataTable taAgPakData = taAgPak.GetData((int)taAgID);

                        for (int k = 0; k < taAgPakData.Count; k++)
                        {
                            ET.GAMPakuote xmlAgPakuote = new ET.GAMPakuote();
                            if (Helpers.DataRowFieldIsNotEmpty(taAgPakData[k], "Pavadinimas"))
                            {
                                xmlAgPakuote.pavadinimas = Helpers.ExtractStringFromDataRow(taAgPakData[k], "Pavadinimas");
                            }
                            if (Helpers.DataRowFieldIsNotEmpty(taAgPakData[k], "KategorijaCL138Kodas"))
                            {
                                xmlAgPakuote.kategorija = Helpers.ExtractCL138FromDataRow(taAgPakData[k], "KategorijaCL138Kodas");
                            }
                            if (Helpers.DataRowFieldIsNotEmpty(taAgPakData[k], "RusisCL130Kodas"))
                            {
                                xmlAgPakuote.rusis = Helpers.ExtractCL130FromDataRow(taAgPakData[k], "RusisCL130Kodas");
                            }
                            if (Helpers.DataRowFieldIsNotEmpty(taAgPakData[k], "RegistracijosID"))
                            {
                                xmlAgPakuote.registracijosId = Helpers.ExtractLongFromDataRow(taAgPakData[k], "RegistracijosID");
                            }
                            if (Helpers.DataRowFieldIsNotEmpty(taAgPakData[k], "KiekisPakuoteje"))
                            {
                                xmlAgPakuote.kiekisPakuoteje = Helpers.ExtractInt32FromDataRow(taAgPakData[k], "KiekisPakuoteje");
                            }
                            if (Helpers.DataRowFieldIsNotEmpty(taAgPakData[k], "Perdirbama"))
                            {
                                xmlAgPakuote.perdirbama = Helpers.ExtractBooleanFromDataRow(taAgPakData[k], "Perdirbama");
                            }
                            if (Helpers.DataRowFieldIsNotEmpty(taAgPakData[k], "Vienkartine"))
                            {
                                xmlAgPakuote.vienkartine = Helpers.ExtractBooleanFromDataRow(taAgPakData[k], "Vienkartine");
                            }
                            if (Helpers.DataRowFieldIsNotEmpty(taAgPakData[k], "SvorisTonomis"))
                            {
                                xmlAgPakuote.svoris = Helpers.ExtractDecimalFromDataRow(taAgPakData[k], "SvorisTonomis").ToString(CultureInfo.InvariantCulture);
                            }
                            if (Helpers.DataRowFieldIsNotEmpty(taAgPakData[k], "PradetaTiektiNuo"))
                            {
                                xmlAgPakuote.pradetaTiektiNuo = Helpers.ExtractDateStringFromDataRow(taAgPakData[k], "PradetaTiektiNuo");
                            }
                            if (Helpers.DataRowFieldIsNotEmpty(taAgPakData[k], "TiektaIki"))
                            {
                                xmlAgPakuote.tiektaIki = Helpers.ExtractDateStringFromDataRow(taAgPakData[k], "TiektaIki");
                            }

                            xmlAgPakuotes.Add(xmlAgPakuote);
                        }

                        // As with taxable items, no packaging rows gives an empty array.
                        xmlAlyvosGam.gaminioPakuotes = new ET.GAMPakuote[xmlAgPakuotes.Count];
                        for (int k = 0; k < xmlAgPakuotes.Count; k++)
                        {
                            xmlAlyvosGam.gaminioPakuotes[k] = xmlAgPakuotes[k];
                        }
                        // Oils follow all taxable items in the product list.
                        xmlProduktai.Add(xmlAlyvosGam);
                    }

                    //---------------------------------
                    //Baterijos
                    for (int j = 0; j < taBtData.Rows.Count; j++)
                    {
                        Int64 taBtID = 0;
                        // Battery key for the packaging query below.
                        taBtID = Helpers.ExtractLongFromDataRow(taBtData[j], "IEGPAIS_FailasBaterijaID");
                        ET.Baterija xmlBaterijaGam = new ET.Baterija();

                        if (Helpers.DataRowFieldIsNotEmpty(taBtData[j], "RegistracijosID"))
                        {
                            xmlBaterijaGam.registracijosId = Helpers.ExtractLongFromDataRow(taBtData[j], "RegistracijosID");
                        }
                        if (Helpers.DataRowFieldIsNotEmpty(taBtData[j], "Kodas"))
                        {
                            xmlBaterijaGam.kodas = Helpers.ExtractStringFromDataRow(taBtData[j], "Kodas");
                        }
                        if (Helpers.DataRowFieldIsNotEmpty(taBtData[j], "Pavadinimas"))
                        {
                            xmlBaterijaGam.pavadinimas = Helpers.ExtractStringFromDataRow(taBtData[j], "Pavadinimas");
                        }
                        if (Helpers.DataRowFieldIsNotEmpty(taBtData[j], "SvorisTonomis"))
                        {
                            xmlBaterijaGam.svoris = Helpers.ExtractDecimalFromDataRow(taBtData[j], "SvorisTonomis").ToString(CultureInfo.InvariantCulture);
                        }
                        if (Helpers.DataRowFieldIsNotEmpty(taBtData[j], "PradetaTiektiNuo"))
                        {
                            xmlBaterijaGam.pradetaTiektiNuo = Helpers.ExtractDateStringFromDataRow(taBtData[j], "PradetaTiektiNuo");
                        }
                        if (Helpers.DataRowFieldIsNotEmpty(taBtData[j], "TiektaIki"))
                        {
                            xmlBaterijaGam.tiektaIki = Helpers.ExtractDateStringFromDataRow(taBtData[j], "TiektaIki");
                        }
                        if (Helpers.DataRowFieldIsNotEmpty(taBtData[j], "BaterijosRusisKodas"))
                        {
                            // Enum.Parse maps the stored code text to a BaterijosRusis member by
                            // its name and is case-sensitive. A code that matches no member throws
                            // ArgumentException, which aborts this export through the bottom catch
                            // with that exception's message.
                            xmlBaterijaGam.baterijosRusis = (ET.BaterijosRusis)Enum.Parse(typeof(ET.BaterijosRusis), Helpers.ExtractStringFromDataRow(taBtData[j], "BaterijosRusisKodas"));
                        }
                        if (Helpers.DataRowFieldIsNotEmpty(taBtData[j], "Imontuota"))
                        {
                            // Battery rows also carry a built-in flag and two classifier codes,
                            // each converted with its own helper. The other product kinds do not
                            // have these fields.
                            xmlBaterijaGam.imontuota = Helpers.ExtractBooleanFromDataRow(taBtData[j], "Imontuota");
                        }
                        if (Helpers.DataRowFieldIsNotEmpty(taBtData[j], "ChemineSudetisCL127Kodas"))
                        {
                            xmlBaterijaGam.chemineSudetis = Helpers.ExtractCL127FromDataRow(taBtData[j], "ChemineSudetisCL127Kodas");
                        }
                        if (Helpers.DataRowFieldIsNotEmpty(taBtData[j], "KlasifikacijaCL126Kodas"))
                        {
                            xmlBaterijaGam.klasifikacija = Helpers.ExtractCL126FromDataRow(taBtData[j], "KlasifikacijaCL126Kodas");
                        }

                        //Pakuotės
                        List<ET.GAMPakuote> xmlBtPakuotes = new List<ET.GAMPakuote>();
                        // Battery packaging is read on dbConn through taBtPak, even though the
                        // battery rows themselves came through the separate connection.
                        DataAccess.dsDuomenys.IEGPAIS_FailasBaterijaPakuoteSelDataTable taBtPakData = taBtPak.GetData((int)taBtID);

                        for (int k = 0; k < taBtPakData.Count; k++)
                        {
                            ET.GAMPakuote xmlBtPakuote = new ET.GAMPakuote();
                            if (Helpers.DataRowFieldIsNotEmpty(taBtPakData[k], "Pavadinimas"))
                            {
                                xmlBtPakuote.pavadinimas = Helpers.ExtractStringFromDataRow(taBtPakData[k], "Pavadinimas");
                            }
                            if (Helpers.DataRowFieldIsNotEmpty(taBtPakData[k], "KategorijaCL138Kodas"))
                            {
                                xmlBtPakuote.kategorija = Helpers.ExtractCL138FromDataRow(taBtPakData[k], "KategorijaCL138Kodas");
                            }
                            if (Helpers.DataRowFieldIsNotEmpty(taBtPakData[k], "RusisCL130Kodas"))
                            {
                                xmlBtPakuote.rusis = Helpers.ExtractCL130FromDataRow(taBtPakData[k], "RusisCL130Kodas");
                            }
                            if (Helpers.DataRowFieldIsNotEmpty(taBtPakData[k], "RegistracijosID"))
                            {
                                xmlBtPakuote.registracijosId = Helpers.ExtractLongFromDataRow(taBtPakData[k], "RegistracijosID");
                            }
                            if (Helpers.DataRowFieldIsNotEmpty(taBtPakData[k], "KiekisPakuoteje"))
                            {
                                xmlBtPakuote.kiekisPakuoteje = Helpers.ExtractInt32FromDataRow(taBtPakData[k], "KiekisPakuoteje");
                            }
                            if (Helpers.DataRowFieldIsNotEmpty(taBtPakData[k], "Perdirbama"))
                            {
                                xmlBtPakuote.perdirbama = Helpers.ExtractBooleanFromDataRow(taBtPakData[k], "Perdirbama");
                            }
                            if (Helpers.DataRowFieldIsNotEmpty(taBtPakData[k], "Vienkartine"))
                            {
                                xmlBtPakuote.vienkartine = Helpers.ExtractBooleanFromDataRow(taBtPakData[k], "Vienkartine");
                            }
                            if (Helpers.DataRowFieldIsNotEmpty(taBtPakData[k], "SvorisTonomis"))
                            {
                                xmlBtPakuote.svoris = Helpers.ExtractDecimalFromDataRow(taBtPakData[k], "SvorisTonomis").ToString(CultureInfo.InvariantCulture);
                            }
                            if (Helpers.DataRowFieldIsNotEmpty(taBtPakData[k], "PradetaTiektiNuo"))
                            {
                                xmlBtPakuote.pradetaTiektiNuo = Helpers.ExtractDateStringFromDataRow(taBtPakData[k], "PradetaTiektiNuo");
                            }
                            if (Helpers.DataRowFieldIsNotEmpty(taBtPakData[k], "TiektaIki"))
                            {
                                xmlBtPakuote.tiektaIki = Helpers.ExtractDateStringFromDataRow(taBtPakData[k], "TiektaIki");
                            }

                            xmlBtPakuotes.Add(xmlBtPakuote);
                        }

                        // Copied into an array in the same way as for the other product kinds.
                        xmlBaterijaGam.gaminioPakuotes = new ET.GAMPakuote[xmlBtPakuotes.Count];
                        for (int k = 0; k < xmlBtPakuotes.Count; k++)
                        {
                            xmlBaterijaGam.gaminioPakuotes[k] = xmlBtPakuotes[k];
                        }
                        xmlProduktai.Add(xmlBaterijaGam);

                    }

                    //---------------------------------

                    //Elektroninė įranga
                    for (int j = 0; j < taEEIData.Rows.Count; j++)
                    {
                        Int64 taEeiID = 0;
                        // Key for this equipment row's packaging query.
                        taEeiID = Helpers.ExtractLongFromDataRow(taEEIData[j], "IEGPAIS_FailasElektronineIrangaID");
                        ET.EEIGaminys xmlEEI = new ET.EEIGaminys();

                        if (Helpers.DataRowFieldIsNotEmpty(taEEIData[j], "RegistracijosID"))
                        {
                            xmlEEI.registracijosId = Helpers.ExtractLongFromDataRow(taEEIData[j], "RegistracijosID");
                        }
                        if (Helpers.DataRowFieldIsNotEmpty(taEEIData[j], "Kodas"))
                        {
                            xmlEEI.kodas = Helpers.ExtractStringFromDataRow(taEEIData[j], "Kodas");
                        }
                        if (Helpers.DataRowFieldIsNotEmpty(taEEIData[j], "Pavadinimas"))
                        {
                            xmlEEI.pavadinimas = Helpers.ExtractStringFromDataRow(taEEIData[j], "Pavadinimas");
                        }
                        if (Helpers.DataRowFieldIsNotEmpty(taEEIData[j], "SvorisTonomis"))
                        {
                            xmlEEI.svoris = Helpers.ExtractDecimalFromDataRow(taEEIData[j], "SvorisTonomis").ToString(CultureInfo.InvariantCulture);
                        }
                        if (Helpers.DataRowFieldIsNotEmpty(taEEIData[j], "PradetaTiektiNuo"))
                        {
                            xmlEEI.pradetaTiektiNuo = Helpers.ExtractDateStringFromDataRow(taEEIData[j], "PradetaTiektiNuo");
                        }
                        if (Helpers.DataRowFieldIsNotEmpty(taEEIData[j], "TiektaIki"))
                        {
                            xmlEEI.tiektaIki = Helpers.ExtractDateStringFromDataRow(taEEIData[j], "TiektaIki");
                        }
                        if (Helpers.DataRowFieldIsNotEmpty(taEEIData[j], "BuitineIranga"))
                        {
                            // BuitineIranga exists only for electronic equipment and is copied as
                            // a boolean when present.
                            xmlEEI.buitineIranga = Helpers.ExtractBooleanFromDataRow(taEEIData[j], "BuitineIranga");
                        }
                        if (Helpers.DataRowFieldIsNotEmpty(taEEIData[j], "KlasifikacijaCL109Kodas"))
                        {
                            // Electronic equipment uses its own classifier helper.
                            xmlEEI.klasifikacija = Helpers.ExtractCL109FromDataRow(taEEIData[j], "KlasifikacijaCL109Kodas");
                        }

                        //Pakuotės
                        List<ET.GAMPakuote> xmlEEIPakuotes = new List<ET.GAMPakuote>();
                        // Packaging for this equipment item, mapped field by field like the other
                        // GAMPakuote packaging.
                        DataAccess.dsDuomenys.IEGPAIS_FailasElektronineIrangaPakuoteSelDataTable taEeiPakData = taEeiPak.GetData((int)taEeiID);

                        for (int k = 0; k < taEeiPakData.Count; k++)
                        {
                            ET.GAMPakuote xmlEeiPakuote = new ET.GAMPakuote();
                            if (Helpers.DataRowFieldIsNotEmpty(taEeiPakData[k], "Pavadinimas"))
                            {
                                xmlEeiPakuote.pavadinimas = Helpers.ExtractStringFromDataRow(taEeiPakData[k], "Pavadinimas");
                            }
                            if (Helpers.DataRowFieldIsNotEmpty(taEeiPakData[k], "KategorijaCL138Kodas"))
                            {
                                xmlEeiPakuote.kategorija = Helpers.ExtractCL138FromDataRow(taEeiPakData[k], "KategorijaCL138Kodas");
                            }
                            if (Helpers.DataRowFieldIsNotEmpty(taEeiPakData[k], "RusisCL130Kodas"))
                            {
                                xmlEeiPakuote.rusis = Helpers.ExtractCL130FromDataRow(taEeiPakData[k], "RusisCL130Kodas");
                            }
                            if (Helpers.DataRowFieldIsNotEmpty(taEeiPakData[k], "RegistracijosID"))
                            {
                                xmlEeiPakuote.registracijosId = Helpers.ExtractLongFromDataRow(taEeiPakData[k], "RegistracijosID");
                            }
                            if (Helpers.DataRowFieldIsNotEmpty(taEeiPakData[k], "KiekisPakuoteje"))
                            {
                                xmlEeiPakuote.kiekisPakuoteje = Helpers.ExtractInt32FromDataRow(taEeiPakData[k], "KiekisPakuoteje");
                            }
                            if (Helpers.DataRowFieldIsNotEmpty(taEeiPakData[k], "Perdirbama"))
                            {
                                xmlEeiPakuote.perdirbama = Helpers.ExtractBooleanFromDataRow(taEeiPakData[k], "Perdirbama");
                            }
                            if (Helpers.DataRowFieldIsNotEmpty(taEeiPakData[k], "Vienkartine"))
                            {
                                xmlEeiPakuote.vienkartine = Helpers.ExtractBooleanFromDataRow(taEeiPakData[k], "Vienkartine");
                            }
                            if (Helpers.DataRowFieldIsNotEmpty(taEeiPakData[k], "SvorisTonomis"))
                            {
                                xmlEeiPakuote.svoris = Helpers.ExtractDecimalFromDataRow(taEeiPakData[k], "SvorisTonomis").ToString(CultureInfo.InvariantCulture);
                            }
                            if (Helpers.DataRowFieldIsNotEmpty(taEeiPakData[k], "PradetaTiektiNuo"))
                            {
                                xmlEeiPakuote.pradetaTiektiNuo = Helpers.ExtractDateStringFromDataRow(taEeiPakData[k], "PradetaTiektiNuo");
                            }
                            if (Helpers.DataRowFieldIsNotEmpty(taEeiPakData[k], "TiektaIki"))
                            {
                                xmlEeiPakuote.tiektaIki = Helpers.ExtractDateStringFromDataRow(taEeiPakData[k], "TiektaIki");
                            }

                            xmlEEIPakuotes.Add(xmlEeiPakuote);
                        }

                        // Zero packaging rows gives a zero-length array here as well.
                        xmlEEI.gaminioPakuotes = new ET.GAMPakuote[xmlEEIPakuotes.Count];                        
                        for (int k = 0; k < xmlEEIPakuotes.Count; k++)
                        {
                            xmlEEI.gaminioPakuotes[k] = xmlEEIPakuotes[k];
                        }
                        xmlProduktai.Add(xmlEEI);
                    }
                    //----------------------
                    //Transporto priemonės


                    for (int j = 0; j < taTPData.Rows.Count; j++)
                    {
                        Int64 taTpID = 0;
                        // Key for the vehicle's packaging query.
                        taTpID = Helpers.ExtractLongFromDataRow(taTPData[j], "IEGPAIS_FailasTransportoPriemoneID");
                        ET.TransportoPriemone xmlTP = new ET.TransportoPriemone();
                        if (Helpers.DataRowFieldIsNotEmpty(taTPData[j], "RegistracijosID"))
                        {
                            xmlTP.registracijosId = Helpers.ExtractLongFromDataRow(taTPData[j], "RegistracijosID");
                        }
                        if (Helpers.DataRowFieldIsNotEmpty(taTPData[j], "Kodas"))
                        {
                            xmlTP.kodas = Helpers.ExtractStringFromDataRow(taTPData[j], "Kodas");
                        }
                        if (Helpers.DataRowFieldIsNotEmpty(taTPData[j], "Pavadinimas"))
                        {
                            xmlTP.pavadinimas = Helpers.ExtractStringFromDataRow(taTPData[j], "Pavadinimas");
                        }
                        if (Helpers.DataRowFieldIsNotEmpty(taTPData[j], "SvorisTonomis"))
                        {
                            xmlTP.svoris = Helpers.ExtractDecimalFromDataRow(taTPData[j], "SvorisTonomis").ToString(CultureInfo.InvariantCulture);
                        }
                        if (Helpers.DataRowFieldIsNotEmpty(taTPData[j], "PradetaTiektiNuo"))
                        {
                            xmlTP.pradetaTiektiNuo = Helpers.ExtractDateStringFromDataRow(taTPData[j], "PradetaTiektiNuo");
                        }
                        if (Helpers.DataRowFieldIsNotEmpty(taTPData[j], "TiektaIki"))
                        {
                            xmlTP.tiektaIki = Helpers.ExtractDateStringFromDataRow(taTPData[j], "TiektaIki");
                        }
                        if (Helpers.DataRowFieldIsNotEmpty(taTPData[j], "KlasifikacijaCL114Kodas"))
                        {
                            // Vehicles use their own classifier column and helper. Beyond that
                            // they carry only the fields common to all products.
                            xmlTP.klasifikacija = Helpers.ExtractCL114FromDataRow(taTPData[j], "KlasifikacijaCL114Kodas");
                        }


                        //Pakuotės
                        List<ET.GAMPakuote> xmlTPPakuotes = new List<ET.GAMPakuote>();
                        // Vehicle packaging, keyed by the vehicle id narrowed to int.
                        DataAccess.dsDuomenys.IEGPAIS_FailasTransportoPriemonePakuoteSelDataTable taTpPakData = taTpPak.GetData((int)taTpID);

                        for (int k = 0; k < taTpPakData.Count; k++)
                        {
                            ET.GAMPakuote xmlTpPakuote = new ET.GAMPakuote();
                            if (Helpers.DataRowFieldIsNotEmpty(taTpPakData[k], "Pavadinimas"))
                            {
                                xmlTpPakuote.pavadinimas = Helpers.ExtractStringFromDataRow(taTpPakData[k], "Pavadinimas");
                            }
                            if (Helpers.DataRowFieldIsNotEmpty(taTpPakData[k], "KategorijaCL138Kodas"))
                            {
                                xmlTpPakuote.kategorija = Helpers.ExtractCL138FromDataRow(taTpPakData[k], "KategorijaCL138Kodas");
                            }
                            if (Helpers.DataRowFieldIsNotEmpty(taTpPakData[k], "RusisCL130Kodas"))
                            {
                                xmlTpPakuote.rusis = Helpers.ExtractCL130FromDataRow(taTpPakData[k], "RusisCL130Kodas");
                            }
                            if (Helpers.DataRowFieldIsNotEmpty(taTpPakData[k], "RegistracijosID"))
                            {
                                xmlTpPakuote.registracijosId = Helpers.ExtractLongFromDataRow(taTpPakData[k], "RegistracijosID");
                            }
                            if (Helpers.DataRowFieldIsNotEmpty(taTpPakData[k], "KiekisPakuoteje"))
                            {
                                xmlTpPakuote.kiekisPakuoteje = Helpers.ExtractInt32FromDataRow(taTpPakData[k], "KiekisPakuoteje");
                            }
                            if (Helpers.DataRowFieldIsNotEmpty(taTpPakData[k], "Perdirbama"))
                            {
                                xmlTpPakuote.perdirbama = Helpers.ExtractBooleanFromDataRow(taTpPakData[k], "Perdirbama");
                            }
                            if (Helpers.DataRowFieldIsNotEmpty(taTpPakData[k], "Vienkartine"))
                            {
                                xmlTpPakuote.vienkartine = Helpers.ExtractBooleanFromDataRow(taTpPakData[k], "Vienkartine");
                            }
                            if (Helpers.DataRowFieldIsNotEmpty(taTpPakData[k], "SvorisTonomis"))
                            {
                                xmlTpPakuote.svoris = Helpers.ExtractDecimalFromDataRow(taTpPakData[k], "SvorisTonomis").ToString(CultureInfo.InvariantCulture);
                            }
                            if (Helpers.DataRowFieldIsNotEmpty(taTpPakData[k], "PradetaTiektiNuo"))
                            {
                                xmlTpPakuote.pradetaTiektiNuo = Helpers.ExtractDateStringFromDataRow(taTpPakData[k], "PradetaTiektiNuo");
                            }
                            if (Helpers.DataRowFieldIsNotEmpty(taTpPakData[k], "TiektaIki"))
                            {
                                xmlTpPakuote.tiektaIki = Helpers.ExtractDateStringFromDataRow(taTpPakData[k], "TiektaIki");
                            }
                            xmlTPPakuotes.Add(xmlTpPakuote);
                        }

                        // The vehicle is added after its packaging array is filled.
                        xmlTP.gaminioPakuotes = new ET.GAMPakuote[xmlTPPakuotes.Count];                        
                        for (int k = 0; k < xmlTPPakuotes.Count; k++)
                        {
                            xmlTP.gaminioPakuotes[k] = xmlTPPakuotes[k];
                        }                        
                        xmlProduktai.Add(xmlTP);
                    }

                    //--------------------

                    //Prekiniai vienetai

                    for (int j = 0; j < taPVData.Rows.Count; j++)
                    {
                        // This key is nullable, unlike the other product keys, because the three
                        // trade-unit packaging adapters take int?. The cast below narrows long? to
                        // int?.
                        Int64? taPvID = 0;
                        taPvID = Helpers.ExtractLongFromDataRow(taPVData[j], "IEGPAIS_FailasPrekinisVienetasID");
                        ET.PrekinisVienetas xmlPrekVien = new ET.PrekinisVienetas();
                        if (Helpers.DataRowFieldIsNotEmpty(taPVData[j], "RegistracijosID"))
                        {
                            xmlPrekVien.registracijosId = Helpers.ExtractLongFromDataRow(taPVData[j], "RegistracijosID");
                        }
                        if (Helpers.DataRowFieldIsNotEmpty(taPVData[j], "Kodas"))
                        {
                            xmlPrekVien.kodas = Helpers.ExtractStringFromDataRow(taPVData[j], "Kodas");
                        }
                        if (Helpers.DataRowFieldIsNotEmpty(taPVData[j], "Pavadinimas"))
                        {
                            xmlPrekVien.pavadinimas = Helpers.ExtractStringFromDataRow(taPVData[j], "Pavadinimas");
                        }
                        if (Helpers.DataRowFieldIsNotEmpty(taPVData[j], "SvorisTonomis"))
                        {
                            xmlPrekVien.svoris = Helpers.ExtractDecimalFromDataRow(taPVData[j], "SvorisTonomis").ToString(CultureInfo.InvariantCulture);
                        }
                        if (Helpers.DataRowFieldIsNotEmpty(taPVData[j], "PradetaTiektiNuo"))
                        {
                            xmlPrekVien.pradetaTiektiNuo = Helpers.ExtractDateStringFromDataRow(taPVData[j], "PradetaTiektiNuo");
                        }
                        if (Helpers.DataRowFieldIsNotEmpty(taPVData[j], "TiektaIki"))
                        {
                            xmlPrekVien.tiektaIki = Helpers.ExtractDateStringFromDataRow(taPVData[j], "TiektaIki");
                        }

                        //Pakuotės
                        List<object> xmlPVPakuotes = new List<object>();

                        // Trade units have three separate packaging sources. They are queried in
                        // the order deposit reusable, plain, deposit single-use, but added to the
                        // list below as deposit reusable, deposit single-use, then plain.
                        var taPVPakDaugkart = taPVienetasDaug.GetData((int?)taPvID);
                        var taPVPakPV = taPVienetasPV.GetData((int?)taPvID);
                        var taPVPakVien = taPVienetasVien.GetData((int?)taPvID);

                        // Reusable deposit packaging carries only a code, supply dates and a
                        // count. It does not share the GAMPakuote fields.
                        for (int k = 0; k < taPVPakDaugkart.Count; k++)
                        {
                            ET.DaugkartineUzstatinePakuote xmlPVDaugUzs = new ET.DaugkartineUzstatinePakuote();
                            if (Helpers.DataRowFieldIsNotEmpty(taPVPakDaugkart[k], "PakuotesKodas"))
                            {
                                xmlPVDaugUzs.pakuotesKodas = Helpers.ExtractStringFromDataRow(taPVPakDaugkart[k], "PakuotesKodas");
                            }
                            if (Helpers.DataRowFieldIsNotEmpty(taPVPakDaugkart[k], "PradetaTiektiNuo"))
                            {
                                xmlPVDaugUzs.pradetaTiektiNuo = Helpers.ExtractDateStringFromDataRow(taPVPakDaugkart[k], "PradetaTiektiNuo");
                            }
                            if (Helpers.DataRowFieldIsNotEmpty(taPVPakDaugkart[k], "TiektaIki"))
                            {
                                xmlPVDaugUzs.tiektaIki = Helpers.ExtractDateStringFromDataRow(taPVPakDaugkart[k], "TiektaIki");
                            }
                            if (Helpers.DataRowFieldIsNotEmpty(taPVPakDaugkart[k], "PakuociuSkaicius"))
                            {
                                xmlPVDaugUzs.pakuociuSkaicius = Helpers.ExtractInt32FromDataRow(taPVPakDaugkart[k], "PakuociuSkaicius");
                            }
                            xmlPVPakuotes.Add(xmlPVDaugUzs);
                        }

                        // Single-use deposit packaging adds OrganizacijosKodas, which no other
                        // packaging kind reads.
                        for (int k = 0; k < taPVPakVien.Count; k++)
                        {
                            ET.VienkartineUzstatinePakuote xmlPVVienUzs = new ET.VienkartineUzstatinePakuote();
                            if (Helpers.DataRowFieldIsNotEmpty(taPVPakVien[k], "PakuotesKodas"))
                            {
                                xmlPVVienUzs.pakuotesKodas = Helpers.ExtractStringFromDataRow(taPVPakVien[k], "PakuotesKodas");
                            }
                            if (Helpers.DataRowFieldIsNotEmpty(taPVPakVien[k], "PradetaTiektiNuo"))
                            {
                                xmlPVVienUzs.pradetaTiektiNuo = Helpers.ExtractDateStringFromDataRow(taPVPakVien[k], "PradetaTiektiNuo");
                            }
                            if (Helpers.DataRowFieldIsNotEmpty(taPVPakVien[k], "TiektaIki"))
                            {
                                xmlPVVienUzs.tiektaIki = Helpers.ExtractDateStringFromDataRow(taPVPakVien[k], "TiektaIki");
                            }
                            if (Helpers.DataRowFieldIsNotEmpty(taPVPakVien[k], "OrganizacijosKodas"))
                            {
                                xmlPVVienUzs.organizacijosKodas = Helpers.ExtractStringFromDataRow(taPVPakVien[k], "OrganizacijosKodas");
                            }
                            if (Helpers.DataRowFieldIsNotEmpty(taPVPakVien[k], "PakuociuSkaicius"))
                            {
                                xmlPVVienUzs.pakuociuSkaicius = Helpers.ExtractInt32FromDataRow(taPVPakVien[k], "PakuociuSkaicius");
                            }
                            xmlPVPakuotes.Add(xmlPVVienUzs);
                        }

                        // Plain trade-unit packaging uses ET.PVPakuote. Unlike GAMPakuote it has
                        // no RegistracijosID.
                        for (int k = 0; k < taPVPakPV.Count; k++)
                        {
                            ET.PVPakuote xmlPVPakuote = new ET.PVPakuote();
                            if (Helpers.DataRowFieldIsNotEmpty(taPVPakPV[k], "Pavadinimas"))
                            {
                                xmlPVPakuote.pavadinimas = Helpers.ExtractStringFromDataRow(taPVPakPV[k], "Pavadinimas");
                            }
                            if (Helpers.DataRowFieldIsNotEmpty(taPVPakPV[k], "KategorijaCL138Kodas"))
                            {
                                xmlPVPakuote.kategorija = Helpers.ExtractCL138FromDataRow(taPVPakPV[k], "KategorijaCL138Kodas");
                            }
                            if (Helpers.DataRowFieldIsNotEmpty(taPVPakPV[k], "RusisCL130Kodas"))
                            {
                                xmlPVPakuote.rusis = Helpers.ExtractCL130FromDataRow(taPVPakPV[k], "RusisCL130Kodas");
                            }
                            if (Helpers.DataRowFieldIsNotEmpty(taPVPakPV[k], "KiekisPakuoteje"))
                            {
                                xmlPVPakuote.kiekisPakuoteje = Helpers.ExtractInt32FromDataRow(taPVPakPV[k], "KiekisPakuoteje");
                            }
                            if (Helpers.DataRowFieldIsNotEmpty(taPVPakPV[k], "Perdirbama"))
                            {
                                xmlPVPakuote.perdirbama = Helpers.ExtractBooleanFromDataRow(taPVPakPV[k], "Perdirbama");
                            }
                            if (Helpers.DataRowFieldIsNotEmpty(taPVPakPV[k], "Vienkartine"))
                            {
                                xmlPVPakuote.vienkartine = Helpers.ExtractBooleanFromDataRow(taPVPakPV[k], "Vienkartine");
                            }
                            if (Helpers.DataRowFieldIsNotEmpty(taPVPakPV[k], "SvorisTonomis"))
                            {
                                xmlPVPakuote.svoris = Helpers.ExtractDecimalFromDataRow(taPVPakPV[k], "SvorisTonomis").ToString(CultureInfo.InvariantCulture);
                            }
                            if (Helpers.DataRowFieldIsNotEmpty(taPVPakPV[k], "PradetaTiektiNuo"))
                            {
                                xmlPVPakuote.pradetaTiektiNuo = Helpers.ExtractDateStringFromDataRow(taPVPakPV[k], "PradetaTiektiNuo");
                            }
                            if (Helpers.DataRowFieldIsNotEmpty(taPVPakPV[k], "TiektaIki"))
                            {
                                xmlPVPakuote.tiektaIki = Helpers.ExtractDateStringFromDataRow(taPVPakPV[k], "TiektaIki");
                            }

                            xmlPVPakuotes.Add(xmlPVPakuote);
                        }

                        // The three packaging kinds share one object array. The XML element
                        // written for each entry depends on the entry's runtime type, and entries
                        // keep the order in which they were added.
                        xmlPrekVien.pakuotes = new ET.PrekinisVienetasPakuotes();
                        xmlPrekVien.pakuotes.Items = new object[xmlPVPakuotes.Count];
                        for (int k = 0; k < xmlPVPakuotes.Count; k++)
                        {
                            xmlPrekVien.pakuotes.Items[k] = xmlPVPakuotes[k];
                        }

                        xmlProduktai.Add(xmlPrekVien);
                    }

                    // Once all six kinds are collected, the list is copied into the array that the
                    // serializer reads.
                    xmlProdukai.produktai.Items = new ET.Produktas[xmlProduktai.Count];
                    for (int k = 0; k < xmlProduktai.Count; k++)
                    {
                        xmlProdukai.produktai.Items[k] = xmlProduktai[k];
                    }

                    Console.WriteLine("Ekpsportuojamas failas... ");
                    // The file name is built from the file id and the current time to the minute.
                    // For id 42 it looks like GPAIS_Produktai_42_yyyyMMdd_HHmm.xml. Two exports of
                    // the same id in the same minute therefore get the same path, and the second
                    // replaces the first.
                    string faile = "";

                    // A non-empty ExportPath is joined with a backslash. Otherwise the name is
                    // relative to the process's current directory.
                    if (GlbSettings.ExportPath != "")
                    {
                        faile = GlbSettings.ExportPath + "\\GPAIS_Produktai_" + failasID.ToString() + "_" +
                        DateTime.Now.ToString("yyyyMMdd_HHmm") + orgKodas + ".xml";
                    }
                    else
                    {
                        faile = "GPAIS_Produktai_" + failasID.ToString() + "_" +
                        DateTime.Now.ToString("yyyyMMdd_HHmm") + orgKodas + ".xml";
                    }

                    //XML serializavimas i faila
                    XmlSerializer myProdukai = new XmlSerializer(typeof(ET.ProduktuSarasas),
                     "urn:x-gpais:vvs:produktai");
                    // The second argument false makes the writer overwrite any existing file.
                    // UTF8Encoding(false) writes UTF-8 without a byte order mark.
                    using (StreamWriter sw = new
                        StreamWriter(faile, false,
                            new UTF8Encoding(false)))
                    {
                        // The whole object graph is written in one call. An exception here leaves
                        // a partial file behind and goes to the bottom catch.
                        myProdukai.Serialize(sw, xmlProdukai);
                    }
                    Console.WriteLine("Suformuotas xml failas: " + faile);

                    // The upload reads the file just written, so it must come after the using
                    // block has flushed and closed the stream.
                    // TERM režimu failas suformuojamas, bet neperduodamas.
                    if (sendViaWS && customizationPar.ToUpper() != "TERM")
                    {
                        // SendViaWS throws on an unknown komanda or a non-success response. That
                        // lands in the catch below, so the written file stays on disk while the id
                        // is reported as failed. Because of short-circuit evaluation,
                        // customizationPar is only read when sendViaWS is true.
                        this.SendViaWS(komanda, subjektoKodas, faile);
                    }

                }

            }
            catch (Exception er)
            {

                // Only the inner exception is printed, which is an empty line when there is none.
                // The message stored for the caller is the outer exception's message.
                Console.WriteLine(er.InnerException);
                err = true;
                errMessage = er.Message;
            }
        }

        /// <summary>
        /// Builds one journal of entries and removed entries for a file id and writes it as XML.
        /// The flow matches SyncProductListData: one file row query, then per row the entry
        /// queries, serialization and an optional upload. All exceptions are reported through err
        /// and errMessage. Every entry id is shifted by an offset read from
        /// IEGPAIS_FailasIrasasAddToID before it is written.
        /// </summary>
        public void SyncRegistryListData(OleDbConnection dbConn, long failasID, string customizationPar, string komanda, bool sendViaWS, ref bool? err, ref string errMessage)
        {
            try
            {
                // Resetting first keeps the caller's shared variables from carrying a previous
                // id's outcome.
                err = false;
                errMessage = "";
                string subjektoKodas = "";
                var taFailas = new DataAccess.dsDuomenysTableAdapters.IEGPAIS_FailasSelTableAdapter();
                // Each of the four adapters gets its own new connection built from the stored
                // connection string.
                taFailas.Connection = new OleDbConnection(dbConnectionString);
                var taIrasoi = new DataAccess.dsDuomenysTableAdapters.IEGPAIS_FailasIrasasAddToIDTableAdapter();
                taIrasoi.Connection = new OleDbConnection(dbConnectionString);
                var taSalinIrasoi = new DataAccess.dsDuomenysTableAdapters.IEGPAIS_FailasSalinamasIrasasSelTableAdapter();
                taSalinIrasoi.Connection = new OleDbConnection(dbConnectionString);
                var taIrasas = new DataAccess.dsDuomenysTableAdapters.IEGPAIS_FailasIrasasSelTableAdapter();
                taIrasas.Connection = new OleDbConnection(dbConnectionString);

                string orgKodas = "";

                // No file rows means an error result and no file, the same as for products.
                DataAccess.dsDuomenys.IEGPAIS_FailasSelDataTable taFailasData = taFailas.GetData((int)failasID);

                if (taFailasData.Rows.Count == 0)
                {
                    err = true;
                    errMessage = "Negauti eksportuotini duomenys";
                    return;
                }

                // The offset is taken from the first row's AddToID, or stays 0 when the query
                // returns nothing. A null AddToID turns into "" through ToString, so long.Parse
                // throws and the export ends in the bottom catch.
                long AdditionalID = 0;
                var taIrasoiIDadd = taIrasoi.GetData();
                if (taIrasoiIDadd.Rows.Count > 0)
                {
                    AdditionalID = long.Parse(taIrasoiIDadd.Rows[0]["AddToID"].ToString());
                }

                // As for products, the entry queries use failasID and not row values, so each file
                // row produces the same entries with that row's SubjektoKodas.
                for (int i = 0; i < taFailasData.Rows.Count; i++)
                {
                    //Ne produktu sarasas
                    DataAccess.dsDuomenys.IEGPAIS_FailasSalinamasIrasasSelDataTable taSalinIrasoiData = taSalinIrasoi.GetData((int)failasID);
                    // Regular entries for this file id. Removed entries are loaded just above from
                    // their own adapter.
                    DataAccess.dsDuomenys.IEGPAIS_FailasIrasasSelDataTable taIrasasData = taIrasas.GetData((int)failasID);

                    // Root of the journal XML. Its subjektas is always present, with kodas filled
                    // only when SubjektoKodas is not empty.
                    EI.IrasuSarasas xmlIrasai = new EI.IrasuSarasas();
                    xmlIrasai.subjektas = new EI.Subjektas();

                    if (Helpers.DataRowFieldIsNotEmpty(taFailasData[i], "SubjektoKodas"))
                    {
                        xmlIrasai.subjektas.kodas = Helpers.ExtractStringFromDataRow(taFailasData[i], "SubjektoKodas");
                        subjektoKodas = xmlIrasai.subjektas.kodas;
                    }

                    //Salinami irasai
                    xmlIrasai.salinamiIrasai = new EI.SalinamasIrasas[0];
                    // Each removed-entry row yields one SalinamasIrasas. A row with an empty ID
                    // still adds an element, with id left unset.
                    List<EI.SalinamasIrasas> xmlSalinamiIrasai = new List<EI.SalinamasIrasas>();
                    for (int j = 0; j < taSalinIrasoiData.Rows.Count; j++)
                    {
                        EI.SalinamasIrasas xmlSalinIrasas = new EI.SalinamasIrasas();
                        if (Helpers.DataRowFieldIsNotEmpty(taSalinIrasoiData[j], "ID"))
                        {
                            // The stored ID is shifted by the offset. With AddToID 1000, a row ID
                            // of 25 is written as 1025.
                            xmlSalinIrasas.id = Helpers.ExtractLongFromDataRow(taSalinIrasoiData[j], "ID") + AdditionalID;
                        }
                        xmlSalinamiIrasai.Add(xmlSalinIrasas);
                    }
                    // This replaces the empty array assigned above. With no rows the result is
                    // still a zero-length array.
                    xmlIrasai.salinamiIrasai = new EI.SalinamasIrasas[xmlSalinamiIrasai.Count];
                    for (int j = 0; j < xmlSalinamiIrasai.Count; j++)
                    {
                        xmlIrasai.salinamiIrasai[j] = xmlSalinamiIrasai[j];
                    }

                    //Irasai
                    xmlIrasai.irasai = new EI.Irasas[0];
                    List<EI.Irasas> xmlIrasasLst = new List<EI.Irasas>();
                    for (int j = 0; j < taIrasasData.Rows.Count; j++)
                    {
                        EI.Irasas xmlIrasas = new EI.Irasas();
                        if (Helpers.DataRowFieldIsNotEmpty(taIrasasData[j], "ID"))
                        {
                            // Regular entries are shifted by the same offset as removed entries,
                            // so both lists stay in one id range.
                            xmlIrasas.id = Helpers.ExtractLongFromDataRow(taIrasasData[j], "ID") + AdditionalID;
                        }
                        if (Helpers.DataRowFieldIsNotEmpty(taIrasasData[j], "ProduktoKodas"))
                        {
                            xmlIrasas.produktoKodas = Helpers.ExtractStringFromDataRow(taIrasasData[j], "ProduktoKodas");
                        }
                        if (Helpers.DataRowFieldIsNotEmpty(taIrasasData[j], "Kiekis"))
                        {
                            // Quantities are written with the invariant culture, so 2.5 is always
                            // "2.5".
                            xmlIrasas.kiekis = Helpers.ExtractDecimalFromDataRow(taIrasasData[j], "Kiekis").ToString(CultureInfo.InvariantCulture);
                        }
                        if (Helpers.DataRowFieldIsNotEmpty(taIrasasData[j], "RegistracijosID"))
                        {
                            xmlIrasas.registracijosId = Helpers.ExtractLongFromDataRow(taIrasasData[j], "RegistracijosID");
                        }
                        if (Helpers.DataRowFieldIsNotEmpty(taIrasasData[j], "TiekimoRinkaiData"))
                        {
                            xmlIrasas.tiekimoRinkaiData = Helpers.ExtractDateStringFromDataRow(taIrasasData[j], "TiekimoRinkaiData");
                        }
                        if (Helpers.DataRowFieldIsNotEmpty(taIrasasData[j], "VeiklosBudasCL118Kodas"))
                        {
                            // Two classifier columns are converted by their own helpers. A helper
                            // exception ends this export in the bottom catch.
                            xmlIrasas.veiklosBudas = Helpers.ExtractCL118FromDataRow(taIrasasData[j], "VeiklosBudasCL118Kodas");
                        }
                        if (Helpers.DataRowFieldIsNotEmpty(taIrasasData[j], "GavimoBudasCL140Kodas"))
                        {
                            xmlIrasas.gavimoBudas = Helpers.ExtractCL140FromDataRow(taIrasasData[j], "GavimoBudasCL140Kodas");
                        }
                        if (Helpers.DataRowFieldIsNotEmpty(taIrasasData[j], "DokumentoData"))
                        {
                            xmlIrasas.dokumentoData = Helpers.ExtractDateStringFromDataRow(taIrasasData[j], "DokumentoData");
                        }
                        if (Helpers.DataRowFieldIsNotEmpty(taIrasasData[j], "DokumentoNr"))
                        {
                            xmlIrasas.dokumentoNr = Helpers.ExtractStringFromDataRow(taIrasasData[j], "DokumentoNr");
                        }
                        if (Helpers.DataRowFieldIsNotEmpty(taIrasasData[j], "Pastaba"))
                        {
                            xmlIrasas.pastaba = Helpers.ExtractStringFromDataRow(taIrasasData[j], "Pastaba");
                        }
                        if (Helpers.DataRowFieldIsNotEmpty(taIrasasData[j], "DaugkartinesNeuzstatines"))
                        {
                            // The Specified flag decides whether XmlSerializer writes this element
                            // at all. An empty column omits it entirely, rather than writing
                            // false.
                            xmlIrasas.daugkartinesNeuzstatines = Helpers.ExtractBooleanFromDataRow(taIrasasData[j], "DaugkartinesNeuzstatines");
                            xmlIrasas.daugkartinesNeuzstatinesSpecified = true;
                        }
                        else
                        {
                            xmlIrasas.daugkartinesNeuzstatinesSpecified = false;
                        }

                        xmlIrasasLst.Add(xmlIrasas);
                    }

                    // The entry list is copied into the array that is serialized.
                    xmlIrasai.irasai = new EI.Irasas[xmlIrasasLst.Count];
                    for (int j = 0; j < xmlIrasasLst.Count; j++)
                    {
                        xmlIrasai.irasai[j] = xmlIrasasLst[j];
                    }

                    Console.WriteLine("Eksportuojamas failas... ");
                    //Formuojamas XML
                    string faile = "";
                    if (GlbSettings.ExportPath != "")
                    {
                        // Same naming rule as the product file, with GPAIS_Zurnalas_ as prefix.
                        // The same id exported twice within one minute reuses the path.
                        faile = GlbSettings.ExportPath + "\\GPAIS_Zurnalas_" + failasID.ToString() + "_" +
                        DateTime.Now.ToString("yyyyMMdd_HHmm") + orgKodas + ".xml";
                    }
                    else
                    {
                        faile = "GPAIS_Zurnalas_" + failasID.ToString() + "_" +
                        DateTime.Now.ToString("yyyyMMdd_HHmm") + orgKodas + ".xml";
                    }


                    //XML serializavimas i faila
                    XmlSerializer myIrasas = new XmlSerializer(typeof(EI.IrasuSarasas),
                        "urn:x-gpais:vvs:zurnalas");
                    // Overwrites any existing file and writes UTF-8 without a byte order mark. The
                    // using block closes the file before the upload below reads it back.
                    using (StreamWriter sw = new
                        StreamWriter(faile, false,
                            new UTF8Encoding(false)))
                    {
                        myIrasas.Serialize(sw, xmlIrasai);
                    }
                    Console.WriteLine("Suformuotas xml failas: " + faile);

                    // Only attempted when sendViaWS is true and the customization is not TERM. Its
                    // exceptions become the error reported for this id.
                    if (sendViaWS && customizationPar.ToUpper() != "TERM")
                    {
                        SendViaWS(komanda, subjektoKodas, faile);
                    }
                }

            }
            catch (Exception er)
            {
                // The inner exception is printed, and the outer message is passed back to
                // PutRegistryList for storing.
                Console.WriteLine(er.InnerException);
                err = true;
                errMessage = er.Message;
            }
        }

        /// <summary>
        /// Posts a written XML file to the web service that matches komanda. It signs with
        /// subjektoKodas through ClientHelper.SignPsw, sends the file's text and throws on any
        /// non-success status. A result of "" from SignPsw skips the upload entirely, and the
        /// method then returns without error, so the caller records success.
        /// </summary>
        public void SendViaWS(string komanda, string subjektoKodas, string xmlFile)
        {
            Console.WriteLine("Siunčiamas failas per web servisą...");

            string serviceUrl = "";
            // The match is exact and case-sensitive. Only these two command strings select a
            // service path, and anything else throws before any network work.
            switch (komanda)
            {
                case "PutProductListWS":
                    serviceUrl = ClientHelper.productsUrl;
                    break;
                case "PutRegistryListWS":
                    serviceUrl = ClientHelper.journalUrl;
                    break;
                default:
                    throw new Exception(komanda + " nerealizuota (SendViaWS)");
            }


            // The endpoint comes from application settings. It is joined to serviceUrl as plain
            // strings, so any separating slash must already be part of one of the two values.
            string wsEndpoint = Properties.Settings.Default.WSEndpoint;
            Console.WriteLine("Web serviso adresas: " + wsEndpoint);

            // The signature depends on the subject code from the file row. That code may be empty
            // if the row had none.
            string md = ClientHelper.SignPsw(subjektoKodas);
            if (md != "")
            {
                // ServicePointManager.SecurityProtocol is process-wide. Setting TLS 1.2 here
                // affects every later connection in the process, not only this client.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                using (var client = ClientHelper.GetClient(wsEndpoint, md))
                {
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                    // The file is read back whole as text and sent as UTF-8 with content type
                    // application/xml.
                    string xml = File.ReadAllText(xmlFile);

                    var content = new StringContent(xml, Encoding.UTF8, "application/xml");

                    // Result blocks until the call finishes. A network failure surfaces as an
                    // AggregateException, whose generic message is what the Sync method's catch
                    // stores as errMessage.
                    var response = client.PostAsync(wsEndpoint + serviceUrl, content).Result;

                    // A non-success status is printed and then thrown, so the caller stores an
                    // error result for this file.
                    if (response.IsSuccessStatusCode)
                    {
                        // Success here only means the service accepted the HTTP request. The
                        // printed text tells the user to check processing results on the service's
                        // site.
                        Console.WriteLine("---------------------------------");
                        Console.WriteLine("Perduota sėkmingai - prisijunkite prie GPAIS svetainės ir pasitikrinkite perduotų duomenų apdorojimo rezultatus");
                        Console.WriteLine("---------------------------------");
                    }
                    else
                    {
                        Console.WriteLine("---------------------------------");
                        // HttpResponseMessage.ToString prints the status line and headers but not
                        // the response body. The log therefore shows what was sent and the status,
                        // without any error text from the body.
                        Console.WriteLine("Užklausimas:\n" + response.RequestMessage.ToString());
                        Console.WriteLine("---------------------------------");

                        Console.WriteLine("Atsakymas:\n" + response.ToString());

                        Console.WriteLine("---------------------------------");
                        Console.WriteLine("Nepavyko perduoti. Klaidos kodas: " + response.StatusCode);
                        Console.WriteLine("---------------------------------");
                        // The status code in this message is what the caller stores, after its
                        // 500-character limit, as the failed result for the file.
                        throw new Exception("Nepavyko perduoti. Klaidos kodas: " + response.StatusCode);
                    }
                }
            }
        }

    }
}
