/*
 * XML serialization model of the product list: a subject with its code, and a products array. Each
 * product item is written as an apmokestinamasGaminys, alyvosGaminys, baterija, elektronineIranga,
 * transportoPriemone or prekinisVienetas element, chosen by its runtime type. Gaminys kinds carry
 * a list of gaminioPakuote entries, while PrekinisVienetas carries a mix of deposit and plain
 * packagings. Weights and dates are strings, so their text is written exactly as filled in.
 * Classifier fields appear as element text.
 */
using System.Xml.Serialization;
using WS_062_Client;

namespace PragmaToGPAIS.EntityTypesProduct
{
    // GPAIS produktų failas (urn:x-gpais:vvs:produktai)
    [XmlRoot("produktuSarasas")]
    public class ProduktuSarasas
    {
        public Subjektas subjektas;
        public ProduktuSarasasProduktai produktai;
    }

    public class Subjektas
    {
        [XmlAttribute]
        public string kodas;
    }

    public class ProduktuSarasasProduktai
    {
        /// <summary>
        /// XmlSerializer picks each element name from the item's runtime type and writes items in
        /// array order. An item of a Produktas subtype not listed here makes serialization fail.
        /// </summary>
        [XmlElement("apmokestinamasGaminys", typeof(ApmokestinamasGaminys))]
        [XmlElement("alyvosGaminys", typeof(Alyva))]
        [XmlElement("baterija", typeof(Baterija))]
        [XmlElement("elektronineIranga", typeof(EEIGaminys))]
        [XmlElement("transportoPriemone", typeof(TransportoPriemone))]
        [XmlElement("prekinisVienetas", typeof(PrekinisVienetas))]
        public Produktas[] Items;
    }

    public abstract class Produktas
    {
        public long registracijosId;
        public string kodas;
        public string pavadinimas;
        /// <summary>
        /// Kept as text and written unchanged; the export test expects a point as the decimal
        /// separator, for example 0.125.
        /// </summary>
        public string svoris;
        public string pradetaTiektiNuo;
        public string tiektaIki;
    }

    public abstract class Gaminys : Produktas
    {
        /// <summary>
        /// Serialized as a gaminioPakuotes wrapper holding one gaminioPakuote element per entry; a
        /// null array leaves the wrapper out.
        /// </summary>
        [XmlArrayItem("gaminioPakuote")]
        public GAMPakuote[] gaminioPakuotes;
    }

    public class ApmokestinamasGaminys : Gaminys
    {
        public CL110 klasifikacija;
    }

    public class Alyva : Gaminys
    {
        public CL113 klasifikacija;
        /// <summary>
        /// XmlSerializer writes tankis only when tankisSpecified is true, and the same pattern
        /// governs tankisVntId and turis. Leaving a flag false omits its element even when the
        /// value is set.
        /// </summary>
        public decimal tankis;
        [XmlIgnore]
        public bool tankisSpecified;
        public int tankisVntId;
        [XmlIgnore]
        public bool tankisVntIdSpecified;
        public decimal turis;
        [XmlIgnore]
        public bool turisSpecified;
    }

    public enum BaterijosRusis
    {
        BATERIJA,
        AKUMULIATORIUS
    }

    public class Baterija : Gaminys
    {
        /// <summary>
        /// The enum member name is written as the element text, for example AKUMULIATORIUS.
        /// </summary>
        public BaterijosRusis baterijosRusis;
        public CL127 chemineSudetis;
        public bool imontuota;
        public CL126 klasifikacija;
    }

    public class EEIGaminys : Gaminys
    {
        public bool buitineIranga;
        public CL109 klasifikacija;
    }

    public class TransportoPriemone : Gaminys
    {
        public CL114 klasifikacija;
    }

    public class PrekinisVienetas : Produktas
    {
        public PrekinisVienetasPakuotes pakuotes;
    }

    public class PrekinisVienetasPakuotes
    {
        /// <summary>
        /// The element name comes from each item's runtime type; an item of any other type makes
        /// serialization fail.
        /// </summary>
        [XmlElement("daugkartineUzstatinePakuote", typeof(DaugkartineUzstatinePakuote))]
        [XmlElement("vienkartineUzstatinePakuote", typeof(VienkartineUzstatinePakuote))]
        [XmlElement("pvPakuote", typeof(PVPakuote))]
        public object[] Items;
    }

    public abstract class Pakuote
    {
        public string pavadinimas;
        public CL138 kategorija;
        public CL130 rusis;
        public int kiekisPakuoteje;
        public bool perdirbama;
        public bool vienkartine;
        public string svoris;
        public string pradetaTiektiNuo;
        public string tiektaIki;
    }

    public class GAMPakuote : Pakuote
    {
        /// <summary>
        /// XmlSerializer writes base-class fields first, so registracijosId comes after all the
        /// Pakuote fields; the export test checks exactly that order.
        /// </summary>
        public long registracijosId;
    }

    public class PVPakuote : Pakuote
    {
    }

    public abstract class UzstatinePakuote
    {
        public int pakuociuSkaicius;
        public string pradetaTiektiNuo;
        public string tiektaIki;
    }

    public class DaugkartineUzstatinePakuote : UzstatinePakuote
    {
        public string pakuotesKodas;
    }

    public class VienkartineUzstatinePakuote : UzstatinePakuote
    {
        public string organizacijosKodas;
        public string pakuotesKodas;
    }
}
