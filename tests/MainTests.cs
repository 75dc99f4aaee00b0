/*
 * Tests of Main's argument checks and of the Helpers row-reading rules the export relies on. Each
 * Helpers test builds a one-column, object-typed table, so values of any type pass through the
 * same field name.
 */
using System;
using System.Data;
using Xunit;

namespace PragmaToGPAIS.Tests
{
    // Main patikrinimai ir Helpers taisyklės, kuriomis remiasi eksportas
    public class MainTests
    {
        /// <summary>
        /// Each case expects exit code -6 and its own message: too few arguments, a version
        /// different from the program's, or an unknown command.
        /// </summary>
        [Theory]
        [InlineData("Klaida - nepaduota arba paduotas netinkamas kiekis paleidimo parametrų", "PutProductList", "1.0.0.0")]
        [InlineData("Klaida - neatitinka Pragma duomenų struktūra ir šios programos versijos. Pragma struktūra: 9.9.9.9, šios programos versija: 1.0.0.0", "PutProductList", "9.9.9.9", "1", "localhost", Aplinka.Rysys, "")]
        [InlineData("Klaida - komanda: PutSomething nerasta", "PutSomething", "1.0.0.0", "1", "localhost", Aplinka.Rysys, "")]
        public void NetinkamiParametraiGrazina6(string klaida, params string[] args)
        {
            string isvestis;
            Assert.Equal(-6, Aplinka.Paleisti(out isvestis, args));
            Assert.Contains(klaida, isvestis);
        }

        /// <summary>
        /// The object column keeps each value's own type, so DBNull, strings, doubles, decimals and
        /// DateTime values reach Helpers unchanged.
        /// </summary>
        private static DataRow Eilute(object reiksme)
        {
            DataTable lentele = new DataTable();
            lentele.Columns.Add("Laukas", typeof(object));
            return lentele.Rows.Add(reiksme);
        }

        [Fact]
        public void TusciasLaukasDuodaNumatytasReiksmes()
        {
            // Whitespace-only text counts as empty, just like DBNull, and each extractor falls
            // back to its default: an empty string, "0", zero or null.
            foreach (object tuscia in new object[] { DBNull.Value, "   " })
            {
                DataRow dr = Eilute(tuscia);
                Assert.False(Helpers.DataRowFieldIsNotEmpty(dr, "Laukas"));
                Assert.Equal("", Helpers.ExtractStringFromDataRow(dr, "Laukas"));
                Assert.Equal("0", Helpers.ExtractBooleanStringFromDataRow(dr, "Laukas"));
                Assert.Equal(0M, Helpers.ExtractDecimalFromDataRow(dr, "Laukas"));
                Assert.Null(Helpers.ExtractNullableDecimalFromDataRow(dr, "Laukas"));
                Assert.Equal("", Helpers.ExtractDateStringFromDataRow(dr, "Laukas"));
                Assert.Equal(0L, Helpers.ExtractLongFromDataRow(dr, "Laukas"));
                Assert.Null(Helpers.ExtractCL138FromDataRow(dr, "Laukas").Value);
            }
        }

        [Fact]
        public void BoolTekstasTikTrueArbaFalse()
        {
            // Surrounding spaces are ignored, so the text " true " gives "1".
            Assert.Equal("1", Helpers.ExtractBooleanStringFromDataRow(Eilute(" true "), "Laukas"));
            Assert.True(Helpers.ExtractBooleanFromDataRow(Eilute(true), "Laukas"));
            // ExtractBooleanFromDataRow does not accept "1" as true; it throws FormatException.
            Assert.Throws<FormatException>(() => Helpers.ExtractBooleanFromDataRow(Eilute("1"), "Laukas"));
        }

        [Fact]
        public void DecimalIsDoubleArDecimalApvalinamasIki6()
        {
            // Double and decimal inputs both round to six decimal places, so 1.23456789 becomes
            // 1.234568.
            Assert.Equal(1.234568M, Helpers.ExtractDecimalFromDataRow(Eilute(1.23456789), "Laukas"));
            Assert.Equal(1.234568M, Helpers.ExtractDecimalFromDataRow(Eilute(1.23456789M), "Laukas"));
            // A comma decimal in text comes out with a point: "12,5" becomes "12.5".
            Assert.Equal("12.5", Helpers.ExtractDecimalStringFromDataRow(Eilute("12,5"), "Laukas"));
        }

        [Fact]
        public void DataBeLaiko()
        {
            // The time of day is dropped and only the date is returned, as yyyy-MM-dd.
            Assert.Equal("2024-01-15", Helpers.ExtractDateStringFromDataRow(Eilute(new DateTime(2024, 1, 15, 13, 45, 0)), "Laukas"));
        }
    }
}
