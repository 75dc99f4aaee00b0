/*
 * End-to-end export tests. Each test seeds its own file IDs in the database and runs the program
 * with a command, version, ID list, host, connection string and output folder. It then checks the
 * XML written and the result code stored in the file header. Each test uses separate file IDs
 * between 901 and 906, so reseeding in one test never touches another's data.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace PragmaToGPAIS.Tests
{
    // PutProductList ir PutRegistryList per Main su MariaDB pakaitalu
    public class ExportTests
    {
        /// <summary>
        /// Elements are looked up by namespace-qualified name, so an element in any other namespace
        /// is not found.
        /// </summary>
        private static readonly XNamespace P = "urn:x-gpais:vvs:produktai";
        private static readonly XNamespace Z = "urn:x-gpais:vvs:zurnalas";

        [Fact]
        public void PutProductListRasoVisusProduktus()
        {
            Aplinka.Produktai(901);
            string katalogas = Aplinka.Katalogas();
            string isvestis;

            // Exit code 0 is expected. Single requires exactly one file whose name starts with
            // GPAIS_Produktai_901_.
            Assert.Equal(0, Aplinka.Paleisti(out isvestis, "PutProductList", Aplinka.Versija, "901", "localhost", Aplinka.Rysys, katalogas));

            string failas = Aplinka.Failai(katalogas, "GPAIS_Produktai_901_").Single();
            XElement produktai = XDocument.Load(failas).Root;
            Assert.Equal(P + "produktuSarasas", produktai.Name);
            Assert.Equal("123456789", (string)produktai.Element(P + "subjektas").Attribute("kodas"));
            // The products element must hold exactly one item per kind, in this order.
            Assert.Equal(new[] { "apmokestinamasGaminys", "alyvosGaminys", "baterija", "elektronineIranga", "transportoPriemone", "prekinisVienetas" },
                produktai.Element(P + "produktai").Elements().Select(e => e.Name.LocalName));

            XElement ap = produktai.Descendants(P + "apmokestinamasGaminys").Single();
            Assert.Equal("5001", (string)ap.Element(P + "registracijosId"));
            Assert.Equal("0.125", (string)ap.Element(P + "svoris"));
            Assert.Equal("2024-01-15", (string)ap.Element(P + "pradetaTiektiNuo"));
            // A NULL end date must leave tiektaIki out entirely, not write an empty element.
            Assert.Null(ap.Element(P + "tiektaIki"));
            Assert.Equal("CL110:3", (string)ap.Element(P + "klasifikacija"));
            XElement pak = ap.Descendants(P + "gaminioPakuote").Single();
            // The expected order is the inherited Pakuote fields followed by registracijosId last.
            // Booleans appear as lowercase true and false, and the weight uses a decimal point.
            Assert.Equal(new[] { "Dėžė 1", "CL138:1", "CL130:2", "4", "true", "false", "0.0005", "2024-01-15", "2024-12-31", "7001" },
                pak.Elements().Select(e => e.Value));

            // Seeded as 1.23456789 and expected to be rounded to six decimal places.
            Assert.Equal("1.234568", (string)produktai.Descendants(P + "alyvosGaminys").Single().Element(P + "svoris"));
            // Skip(1) drops the apmokestinamasGaminys packaging checked above; the remaining four
            // follow the product order.
            Assert.Equal(new[] { "Dėžė 2", "Dėžė 3", "Dėžė 4", "Dėžė 5" },
                produktai.Descendants(P + "gaminioPakuote").Skip(1).Select(e => (string)e.Element(P + "pavadinimas")));
            XElement bt = produktai.Descendants(P + "baterija").Single();
            Assert.Equal("AKUMULIATORIUS", (string)bt.Element(P + "baterijosRusis"));
            Assert.Equal("CL127:2", (string)bt.Element(P + "chemineSudetis"));
            Assert.Equal("true", (string)bt.Element(P + "imontuota"));
            Assert.Equal("true", (string)produktai.Descendants(P + "buitineIranga").Single());
            Assert.Equal("2025-05-01", (string)produktai.Descendants(P + "transportoPriemone").Single().Element(P + "tiektaIki"));
            XElement pv = produktai.Descendants(P + "prekinisVienetas").Single().Element(P + "pakuotes");
            // The two deposit packagings come before the plain one, in the order of the Items
            // attributes.
            Assert.Equal(new[] { "daugkartineUzstatinePakuote", "vienkartineUzstatinePakuote", "pvPakuote" }, pv.Elements().Select(e => e.Name.LocalName));
            Assert.Equal("302222222", (string)pv.Element(P + "vienkartineUzstatinePakuote").Element(P + "organizacijosKodas"));
            Assert.Equal("Plėvelė", (string)pv.Element(P + "pvPakuote").Element(P + "pavadinimas"));

            // The header must hold result 1 after the export.
            Assert.Equal(1, Aplinka.Rezultatas(901).Item1);
        }

        [Fact]
        public void PutRegistryListRasoIrasusSuPoslinkiu()
        {
            Aplinka.Irasai(902);
            // The offset table is emptied and given the single value 1000000, which is expected to
            // be added to every exported entry ID.
            Aplinka.Sql("DELETE FROM IEGPAIS_IrasasAddToID");
            Aplinka.Sql("INSERT INTO IEGPAIS_IrasasAddToID VALUES (1000000)");
            string katalogas = Aplinka.Katalogas();
            string isvestis;

            Assert.Equal(0, Aplinka.Paleisti(out isvestis, "PutRegistryList", Aplinka.Versija, "902", "localhost", Aplinka.Rysys, katalogas));

            XElement zurnalas = XDocument.Load(Aplinka.Failai(katalogas, "GPAIS_Zurnalas_902_").Single()).Root;
            Assert.Equal(Z + "irasuSarasas", zurnalas.Name);
            // 9021 + 1000000 = 1009021: removed IDs are shifted by the same offset as new entries.
            Assert.Equal(new[] { "1009021", "1009022" }, zurnalas.Descendants(Z + "salinamas").Select(e => (string)e.Attribute("id")));
            XElement irasas = zurnalas.Descendants(Z + "irasas").Single();
            Assert.Equal("1009023", (string)irasas.Attribute("id"));
            // The child order follows the Irasas field order, with id as an attribute. The final
            // true shows that daugkartinesNeuzstatines was marked as specified.
            Assert.Equal(new[] { "5001", "AP-1", "2024-07-01", "CL140:2", "CL118:1", "12.5", "PVM-42", "2024-07-02", "Pastaba", "true" },
                irasas.Elements().Select(e => e.Value));
            Assert.Equal(1, Aplinka.Rezultatas(902).Item1);
        }

        [Fact]
        public void IdSarasoKlaidos()
        {
            Aplinka.Produktai(903);
            // 904 is a header with no data; 905 is deleted, so it has no header at all.
            Aplinka.Antraste(904);
            Aplinka.Sql("DELETE FROM IEGPAIS_Failas WHERE IEGPAIS_FailasID = 905");
            string katalogas = Aplinka.Katalogas();
            string isvestis;

            // du ID - du failai
            Assert.Equal(0, Aplinka.Paleisti(out isvestis, "PutProductList", Aplinka.Versija, "903;904", "localhost", Aplinka.Rysys, katalogas));
            // An ID list separated by ; yields one file per ID, even for the empty header 904.
            Assert.Single(Aplinka.Failai(katalogas, "GPAIS_Produktai_903_"));
            Assert.Single(Aplinka.Failai(katalogas, "GPAIS_Produktai_904_"));

            // antraštės nėra
            Aplinka.Antraste(906);
            // With 905 missing the run returns -1 and reports the error, yet 906 is still
            // exported.
            Assert.Equal(-1, Aplinka.Paleisti(out isvestis, "PutRegistryList", Aplinka.Versija, "905;906", "localhost", Aplinka.Rysys, katalogas));
            Assert.Contains("Gauta klaida: Negauti eksportuotini duomenys", isvestis);
            Assert.Single(Aplinka.Failai(katalogas, "GPAIS_Zurnalas_906_"));

            // tuščias sąrašas ir 0
            Assert.Equal(-5, Aplinka.Paleisti(out isvestis, "PutProductList", Aplinka.Versija, "", "localhost", Aplinka.Rysys, katalogas));
            // An ID of 0 is rejected with -5, like an empty list.
            Assert.Equal(-5, Aplinka.Paleisti(out isvestis, "PutRegistryList", Aplinka.Versija, "0", "localhost", Aplinka.Rysys, katalogas));
            // Three files in total (903, 904 and 906); the rejected runs write nothing.
            Assert.Equal(3, Directory.GetFiles(katalogas).Length);
        }
    }
}
