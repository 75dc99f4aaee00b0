/*
 * Typed result tables for stored procedures, one DataTable subclass per procedure, all sharing a
 * base that exposes the row count and row lookup by index. The adapter base class derives the
 * procedure name from a table's type name, so each class name must be a procedure name followed by
 * DataTable.
 */
using System.Data;

namespace PragmaToGPAIS.DataAccess
{
    // saugomų procedūrų rezultatų lentelės
    public class dsDuomenys : DataSet
    {
        // procedūros rezultatas: eilučių skaičius ir eilutė pagal indeksą
        public abstract class ProcedurosDataTable : DataTable
        {
            /// <summary>
            /// Same value as Rows.Count, so it is zero when the procedure returned no rows.
            /// </summary>
            public int Count
            {
                get { return this.Rows.Count; }
            }

            /// <summary>
            /// Delegates to Rows[index], so an index outside 0..Count-1 throws just as
            /// DataRowCollection does.
            /// </summary>
            public DataRow this[int index]
            {
                get { return this.Rows[index]; }
            }
        }

        /// <summary>
        /// Renaming any of these classes changes the procedure that Uzpildyti calls, because the
        /// type name minus its DataTable suffix is the procedure name; for example,
        /// IEGPAIS_FailasSelDataTable calls IEGPAIS_FailasSel.
        /// </summary>
        public class IEGPAIS_FailasSelDataTable : ProcedurosDataTable { }
        public class IEGPAIS_FailasApmokestinamasGaminysSelDataTable : ProcedurosDataTable { }
        public class IEGPAIS_FailasAlyvosGaminysSelDataTable : ProcedurosDataTable { }
        public class IEGPAIS_FailasBaterijaSelDataTable : ProcedurosDataTable { }
        public class IEGPAIS_FailasElektronineIrangaSelDataTable : ProcedurosDataTable { }
        public class IEGPAIS_FailasTransportoPriemoneSelDataTable : ProcedurosDataTable { }
        public class IEGPAIS_FailasPrekinisVienetasSelDataTable : ProcedurosDataTable { }
        public class IEGPAIS_FailasApmokestinamasGaminysPakuoteSelDataTable : ProcedurosDataTable { }
        public class IEGPAIS_FailasAlyvosGaminysPakuoteSelDataTable : ProcedurosDataTable { }
        public class IEGPAIS_FailasBaterijaPakuoteSelDataTable : ProcedurosDataTable { }
        public class IEGPAIS_FailasElektronineIrangaPakuoteSelDataTable : ProcedurosDataTable { }
        public class IEGPAIS_FailasTransportoPriemonePakuoteSelDataTable : ProcedurosDataTable { }
        public class IEGPAIS_FailasPrekinisVienetasDaugUzsPakuoteSelDataTable : ProcedurosDataTable { }
        public class IEGPAIS_FailasPrekinisVienetasPVPakuoteSelDataTable : ProcedurosDataTable { }
        public class IEGPAIS_FailasPrekinisVienetasVienUzsPakuoteSelDataTable : ProcedurosDataTable { }
        public class IEGPAIS_FailasSalinamasIrasasSelDataTable : ProcedurosDataTable { }
        public class IEGPAIS_FailasIrasasSelDataTable : ProcedurosDataTable { }
        public class IEGPAIS_FailasIrasasAddToIDDataTable : ProcedurosDataTable { }
    }
}
