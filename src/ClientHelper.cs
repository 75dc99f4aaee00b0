/*
 * Builds a Basic-auth HttpClient for the sync service and produces a signed password. SignPsw
 * joins a subject code and a millisecond timestamp, writes the result to data.txt in the
 * application folder, and Sign reads it back and signs it with the key in id_rsa, returning
 * Base64. The timestamp comes from the Date header of the configured service endpoint, or from the
 * local clock if that request fails. GetClient pairs a username, read from the username file, with
 * the signed password it is given.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.Net.Http;
using System.Net.Http.Headers;
using System.IO;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;
using System.Net;

namespace PragmaToGPAIS
{
    public static class ClientHelper
    {
        /// <summary>
        /// Utc kind, so subtracting it from a UTC value gives the true offset since the Unix epoch.
        /// </summary>
        static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        public static readonly string productsUrl = "/o/vvs/srv/products/import";
        public static readonly string journalUrl = "/o/vvs/zrn/journal/import";

        // sukuriamas http klientas duomenų sinchronizacijai
        public static HttpClient GetClient(String address, String signedPassword)
        {
            try
            {

               
                string username = "";
                // Only the first line of the file is used. A missing file raises
                // FileNotFoundException, a SystemException, which the handler below turns into a
                // null return.
                using (StreamReader sr = new StreamReader(GlbSettings.AppPath + @"\username")) { username = sr.ReadLine(); sr.Close(); }


                if (username != "" && signedPassword != "")
                {
                    // Basic credentials are "username:password" in UTF-8 and then Base64; for
                    // example, "a" and "b" give "a:b", encoded as "YTpi".
                    var byteArray = Encoding.UTF8.GetBytes(string.Format("{0}:{1}", username.ToString(), signedPassword));

                    var authHeaderValue = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(byteArray));

                    // Five-minute timeout instead of the HttpClient default of 100 seconds.
                    var client = new HttpClient
                    {
                        DefaultRequestHeaders = { Authorization = authHeaderValue },
                        BaseAddress = new Uri(address),
                        Timeout = new TimeSpan(0, 5, 0)
                    };

                    return client;
                }else throw new Exception("Nepavyko pasirašyti siunčiamo pranešimo. Nerasti arba neužpildyti username, id_rsa failai programos kataloge.");
            }
            catch (SystemException e)
            {
                // Errors only reach the console; callers get null and must check for it.
                System.Console.WriteLine("GetClient ERROR: " + e.Message);
                return null;
            }
            

        }

        
        // gauti laiką iš paslaugos serverio atsakymo antraštės
        public static DateTime GetServerTime()
        {
            // A plain GET to the configured endpoint; only the response headers are used.
            var request = (HttpWebRequest)WebRequest.Create(PragmaToGPAIS.Properties.Settings.Default.WSEndpoint);
            var response = request.GetResponse();

            // date: Sat, 11 May 2019 03:57:49 GMT
            string utc = response.Headers["date"];
            // atsakymas uždaromas, kad ryšys neliktų užimtas kitam kreipiniui
            response.Close();

            // AssumeUniversal reads the value as GMT but returns it converted to local time, which
            // GetCurrentUnixTimestampMillis later converts back to UTC.
            return DateTime.ParseExact(utc,
                                      "ddd, dd MMM yyyy HH:mm:ss 'GMT'",
                                      System.Globalization.CultureInfo.InvariantCulture.DateTimeFormat,
                                      System.Globalization.DateTimeStyles.AssumeUniversal);
        }

        // gauti siuntimui sugeneruotą datą>
        public static long GetCurrentUnixTimestampMillis()
        {
            DateTime? serverTime = null;
            try
            {
                // Any failure, whether network, missing header or bad format, falls back to the
                // local clock.
                serverTime = GetServerTime();
            }catch { serverTime = null; }

            // sugeneruojamas timestamp miliseundėmis
            DateTime sendTime = serverTime.HasValue ?serverTime.Value : DateTime.Now;

            System.Console.WriteLine("Siuntimui naudojamas laikas: " + sendTime.ToLongDateString() + " " + sendTime.ToLongTimeString() );
            
            // Both sources hold local time here, so ToUniversalTime is needed before subtracting;
            // for example, 1970-01-01 00:00:01 UTC gives 1000.
            var UtcDate = sendTime.ToUniversalTime();
            return (long)(UtcDate - UnixEpoch).TotalMilliseconds;
        }

      

      
        // sukuriamas parasas
        public static String Sign(string dataFile, string privateKeyFile)
        {

            
            string data = System.IO.File.ReadAllText(dataFile);
            string key = System.IO.File.ReadAllText(privateKeyFile);


            // konstruojam raktą iš PEM
            RsaKeyParameters private_key;
            try
            {


                // The whole file text is decoded as Base64, so it must hold only the key body,
                // with no PEM header or footer lines.
                byte[] privatekeyBytes = Convert.FromBase64String(key);
                AsymmetricKeyParameter keyp = PrivateKeyFactory.CreateKey(privatekeyBytes);
                private_key = (RsaKeyParameters)keyp;
            }
            catch (Exception)
            {
                // Any decode, parse or cast failure becomes this one message, and the inner
                // exception is dropped.
                throw new Exception("Unable to load private key");
            }


            ISigner signer = SignerUtilities.GetSigner("RSA");
            signer.Init(true, private_key);

            // The signature covers the UTF-8 bytes of the file text exactly as read.
            var messageBytes = System.Text.Encoding.UTF8.GetBytes(data);
            signer.BlockUpdate(messageBytes, 0, messageBytes.Length);

            byte[] signature = signer.GenerateSignature();
            string signatureString = Convert.ToBase64String(signature);

            return signatureString;
        }

        // slaptažodžio pasirašymas
        public static string SignPsw(string subjektoKodas)
        {

            // siunciamas tekstas
            string dataFile = GlbSettings.AppPath + @"\data.txt";
            // This file is read by Sign as the private key.
            string privateKeyFile = GlbSettings.AppPath + @"\id_rsa";

            // pranesimo tekstas
            string data = subjektoKodas + "|" + GetCurrentUnixTimestampMillis().ToString();

            // UTF-8 without a byte order mark, overwriting any earlier contents of data.txt.
            StreamWriter sw = new StreamWriter(dataFile, false, new UTF8Encoding(false));
            sw.Write(data);
            sw.Close();

            System.Console.WriteLine("DATA: \n" + data + "\n\n");

            String signature = Sign(dataFile, privateKeyFile);

            // Only the signature length is printed, not the signature itself.
            System.Console.WriteLine("SIGNED_DATA: \n" + (signature != null ? signature.Length.ToString() + " simbolių" : "") + "\n\n");

            return signature;
        }


    }
}
