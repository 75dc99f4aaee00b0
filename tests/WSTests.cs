/*
 * These tests run the program's web-service commands through Aplinka.Paleisti against a local
 * HTTPS stub. Each test then checks the exit code, the console output, the files that land in the
 * stub's receiving folder (Aplinka.Gauti) and the result that Aplinka.Rezultatas reads back for
 * the file id. The constructor runs before every test, because xUnit builds a new instance per
 * test. It points the settings at localhost:8443 and puts the key and username files into the
 * program folder. Siusti bundles the successful-send checks that several tests share.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace PragmaToGPAIS.Tests
{
    // siuntimas į GPAIS pakaitalą (stubs/gpais.py) ir TLS 1.2 patikra
    public class WSTests
    {
        public WSTests()
        {
            // paslaugų adresai nukreipiami į pakaitalą, kaip Pragma32ToGPAIS.exe.config
            Properties.Settings.Default["WSEndpoint"] = "https://localhost:8443";
            Properties.Settings.Default["TLSTestUrl"] = "https://localhost:8443/v1/tlsinfo.json";
            // vartotojo raktas ir vardas programos kataloge, kaip juos padeda stubs/start.sh
            foreach (string failas in new[] { "id_rsa", "username" })
            {
                // Overwriting restores files that an earlier test changed or deleted, since the
                // failure test rewrites username and removes id_rsa.
                File.Copy(Path.Combine(Aplinka.Stubs, "run", failas), Path.Combine(Aplinka.AppPath, failas), true);
            }
        }

        private static string[] Gauti()
        {
            return Directory.GetFiles(Aplinka.Gauti);
        }

        private static void Siusti(string komanda, int failasID, string failoPradzia)
        {
            string katalogas = Aplinka.Katalogas();
            // A snapshot of the receiving folder taken before the run, so that only files from
            // this run are counted.
            string[] pries = Gauti();
            string isvestis;

            Assert.Equal(0, Aplinka.Paleisti(out isvestis, komanda, Aplinka.Versija, failasID.ToString(), "localhost", Aplinka.Rysys, katalogas));

            Assert.Contains("Perduota sėkmingai", isvestis);
            // Single fails if the run delivered no file or more than one.
            string gautas = Gauti().Except(pries).Single();
            // The local file in katalogas with the given name prefix must also be unique, and the
            // stub must have received exactly its bytes.
            Assert.Equal(File.ReadAllBytes(Aplinka.Failai(katalogas, failoPradzia).Single()), File.ReadAllBytes(gautas));
            // Result code 1 marks a successful transfer.
            Assert.Equal(1, Aplinka.Rezultatas(failasID).Item1);
        }

        [Fact]
        public void PutProductListWSPerduodaFaila()
        {
            Aplinka.Produktai(911);
            Siusti("PutProductListWS", 911, "GPAIS_Produktai_911_");

            // trys siuntimai vienu paleidimu: laiko užklausų atsakymai uždaromi, todėl ryšių nelaukiama 100 s
            string isvestis;
            Stopwatch laikas = Stopwatch.StartNew();
            Assert.Equal(0, Aplinka.Paleisti(out isvestis, "PutProductListWS", Aplinka.Versija, "911;911;911", "localhost", Aplinka.Rysys, Aplinka.Katalogas()));
            Assert.True(laikas.Elapsed.TotalSeconds < 60, laikas.Elapsed.ToString());
        }

        [Fact]
        public void PutRegistryListWSPerduodaFaila()
        {
            Aplinka.Irasai(912);
            Siusti("PutRegistryListWS", 912, "GPAIS_Zurnalas_912_");
        }

        [Fact]
        public void TestTLS12RodoTls12()
        {
            string isvestis;
            Assert.Equal(0, Aplinka.Paleisti(out isvestis, "TestTLS12"));
            // The stub answers with JSON describing the negotiated connection, which the program
            // prints, and the version field must read TLSv1.2.
            Assert.Contains("\"tls_version\": \"TLSv1.2\"", isvestis);
        }

        [Fact]
        public void NepavykesSiuntimasIrasomasKaipKlaida()
        {
            Aplinka.Produktai(913);
            string[] pries = Gauti();
            string isvestis;

            // paslauga atmeta failą (nežinomas vartotojas)
            File.WriteAllText(Path.Combine(Aplinka.AppPath, "username"), "kitas-vartotojas");
            // With an unknown user the program exits with -1.
            Assert.Equal(-1, Aplinka.Paleisti(out isvestis, "PutProductListWS", Aplinka.Versija, "913", "localhost", Aplinka.Rysys, Aplinka.Katalogas()));
            // The stored result is then code -1, with the HTTP status name Unauthorized in the
            // message.
            Assert.Equal(Tuple.Create((int?)-1, "Nepavyko perduoti. Klaidos kodas: Unauthorized"), Aplinka.Rezultatas(913));
            // The folder listing is unchanged, so nothing arrived at the stub.
            Assert.Equal(pries, Gauti());

            // be rakto failas nepasirašomas ir nesiunčiamas
            File.Delete(Path.Combine(Aplinka.AppPath, "id_rsa"));
            Assert.Equal(-1, Aplinka.Paleisti(out isvestis, "PutProductListWS", Aplinka.Versija, "913", "localhost", Aplinka.Rysys, Aplinka.Katalogas()));

            var rezultatas = Aplinka.Rezultatas(913);
            Assert.Equal(-1, rezultatas.Item1);
            Assert.Contains("id_rsa", rezultatas.Item2);
            // The same error text that is stored must also be printed after "Gauta klaida: ".
            Assert.Contains("Gauta klaida: " + rezultatas.Item2, isvestis);
            Assert.Equal(pries, Gauti());
        }

        [Fact]
        public void TermNeperduodaDebugPerduoda()
        {
            Aplinka.Produktai(914);
            string katalogas = Aplinka.Katalogas();
            string[] pries = Gauti();
            string isvestis;

            // Passing TERM in place of the host still exits with 0, writes the local file and
            // records result 1, yet delivers nothing.
            Assert.Equal(0, Aplinka.Paleisti(out isvestis, "PutProductListWS", Aplinka.Versija, "914", "TERM", Aplinka.Rysys, katalogas));
            Assert.Contains("DEBUG with TERMINATION MODE", isvestis);
            Assert.Single(Aplinka.Failai(katalogas, "GPAIS_Produktai_914_"));
            Assert.Equal(pries, Gauti());
            Assert.Equal(1, Aplinka.Rezultatas(914).Item1);

            // Lowercase term behaves the same way, here for the registry command.
            Assert.Equal(0, Aplinka.Paleisti(out isvestis, "PutRegistryListWS", Aplinka.Versija, "914", "term", Aplinka.Rysys, katalogas));
            Assert.Equal(pries, Gauti());

            Assert.Equal(0, Aplinka.Paleisti(out isvestis, "PutProductListWS", Aplinka.Versija, "914", "DEBUG", Aplinka.Rysys, katalogas));
            // DEBUG mode does send, so exactly one new file arrives.
            Assert.Single(Gauti().Except(pries));
        }
    }
}
