/*
 * XML serialization model of the registry journal. It holds a subject, the IDs of entries to
 * remove (salinamas elements with an id attribute), and new entries (irasas elements with id as an
 * attribute and every other field as a child element).
 */
using System.Xml.Serialization;
using WS_062_Client;

namespace PragmaToGPAIS.EntityTypesRegystry
{
    // GPAIS žurnalo failas (urn:x-gpais:vvs:zurnalas)
    [XmlRoot("irasuSarasas")]
    public class IrasuSarasas
    {
        public Subjektas subjektas;
        [XmlArrayItem("salinamas")]
        public SalinamasIrasas[] salinamiIrasai;
        [XmlArrayItem("irasas")]
        public Irasas[] irasai;
    }

    public class Subjektas
    {
        [XmlAttribute]
        public string kodas;
    }

    public class SalinamasIrasas
    {
        [XmlAttribute]
        public long id;
    }

    public class Irasas
    {
        [XmlAttribute]
        public long id;
        public long registracijosId;
        public string produktoKodas;
        public string tiekimoRinkaiData;
        public CL140 gavimoBudas;
        public CL118 veiklosBudas;
        public string kiekis;
        public string dokumentoNr;
        public string dokumentoData;
        public string pastaba;
        public bool daugkartinesNeuzstatines;
        /// <summary>
        /// daugkartinesNeuzstatines is written only when this flag is true; otherwise the element
        /// is left out.
        /// </summary>
        [XmlIgnore]
        public bool daugkartinesNeuzstatinesSpecified;
    }
}
