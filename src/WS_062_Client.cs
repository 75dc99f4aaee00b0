/*
 * Classifier value types for XML serialization. Each CL class has the same shape: a code string
 * written as the element's text content, not as a child element. The subclasses differ only in
 * type, so each field is typed to its classifier.
 */
using System.Xml.Serialization;

namespace WS_062_Client
{
    // GPAIS klasifikatoriaus reikšmė: kodas rašomas kaip elemento tekstas
    public abstract class Klasifikatorius
    {
        [XmlText]
        public string Value;
    }

    public class CL109 : Klasifikatorius { }
    public class CL110 : Klasifikatorius { }
    public class CL113 : Klasifikatorius { }
    public class CL114 : Klasifikatorius { }
    public class CL118 : Klasifikatorius { }
    public class CL126 : Klasifikatorius { }
    public class CL127 : Klasifikatorius { }
    public class CL130 : Klasifikatorius { }
    public class CL138 : Klasifikatorius { }
    public class CL140 : Klasifikatorius { }
}
