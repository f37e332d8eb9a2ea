/*
 * RSA-encrypts a UTF-8 string through PCLCrypto with PKCS#1 padding, using a public key supplied
 * as X.509 SubjectPublicKeyInfo bytes, and converts between hex text and byte arrays.
 */
using System;
using System.Linq;
using System.Text;

namespace Elnorex.Mobile.Areas.AccountSetup.Services
{
    using global::PCLCrypto;

    public class RsaEncrypter
    {
        /// <summary>
        /// keyBuffer must hold a DER SubjectPublicKeyInfo key. The whole UTF-8 input goes to a
        /// single Encrypt call, so it must fit in one PKCS#1 block, which is the key size in bytes
        /// minus 11.
        /// </summary>
        public static byte[] EncryptString(string inputString, byte[] keyBuffer)
        {
            //get the key...
            var asymProvider = WinRTCrypto
                .AsymmetricKeyAlgorithmProvider
                .OpenAlgorithm(AsymmetricAlgorithm.RsaPkcs1)
                .ImportPublicKey(keyBuffer, CryptographicPublicKeyBlobType.X509SubjectPublicKeyInfo);

            //prepare the input string...
            var inpArray = WinRTCrypto
                .CryptographicBuffer
                .ConvertStringToBinary(inputString, System.Text.Encoding.UTF8);

            //encrypt...
            return WinRTCrypto
                .CryptographicEngine
                .Encrypt(asymProvider, inpArray);
        }

        /// <summary>
        /// Reads two hex digits per byte starting at each even position, so "0aFF" gives {0x0A,
        /// 0xFF}. An odd length leaves one digit at the end, and Substring then throws.
        /// </summary>
        public static byte[] HexStringToByteArray(string hex)
        {
            return Enumerable.Range(0, hex.Length)
                     .Where(x => x % 2 == 0)
                     .Select(x => Convert.ToByte(hex.Substring(x, 2), 16))
                     .ToArray();
        }

        /// <summary>
        /// Writes two upper-case digits per byte, so {0x0A, 0xFF} gives "0AFF". An empty array
        /// makes Aggregate throw InvalidOperationException.
        /// </summary>
        public static string ByteArrayToHexString(byte[] bytes)
        {
            return bytes
                .Select(b => b.ToString("X2"))
                .Aggregate((s1, s2) => s1 + s2);
        }
    }
}
