/*
 * Stand-in for the PCLCrypto library (WinRTCrypto and its enums), which no registry here serves.
 * It holds only the members Elnorex.Services calls (RSA PKCS#1 encryption with an X.509
 * SubjectPublicKeyInfo key, HMAC-SHA256) and hands the work to System.Security.Cryptography.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace PCLCrypto
{
    /// <summary>
    /// Does RSA public-key encryption with PKCS#1 padding and HMAC-SHA256 through
    /// System.Security.Cryptography: ImportPublicKey reads the DER key into RSAParameters, which
    /// Encrypt loads into a new RSA, and CryptographicHash buffers appended bytes until
    /// GetValueAndReset hashes and clears them.
    /// </summary>
    public enum AsymmetricAlgorithm
    {
        RsaPkcs1
    }

    public enum CryptographicPublicKeyBlobType
    {
        X509SubjectPublicKeyInfo
    }

    public enum MacAlgorithm
    {
        HmacSha256
    }

    public interface ICryptographicKey
    {
    }

    public static class WinRTCrypto
    {
        public static AsymmetricKeyAlgorithmProvider AsymmetricKeyAlgorithmProvider { get; } = new AsymmetricKeyAlgorithmProvider();

        public static CryptographicBuffer CryptographicBuffer { get; } = new CryptographicBuffer();

        public static CryptographicEngine CryptographicEngine { get; } = new CryptographicEngine();

        public static MacAlgorithmProvider MacAlgorithmProvider { get; } = new MacAlgorithmProvider();
    }

    public class AsymmetricKeyAlgorithmProvider
    {
        /// <summary>
        /// The algorithm argument is ignored and an RSA provider always comes back, unlike
        /// PCLCrypto, which opens the algorithm it is given.
        /// </summary>
        public RsaKeyProvider OpenAlgorithm(AsymmetricAlgorithm algorithm)
        {
            return new RsaKeyProvider();
        }
    }

    public class RsaKeyProvider
    {
        /// <summary>
        /// Reads a DER SubjectPublicKeyInfo: SEQUENCE { SEQUENCE { algorithm }, BIT STRING { SEQUENCE { modulus, exponent } } }.
        /// </summary>
        public ICryptographicKey ImportPublicKey(byte[] keyBlob, CryptographicPublicKeyBlobType blobType)
        {
            var reader = new DerReader(keyBlob);
            var spki = new DerReader(reader.Read(0x30));
            spki.Read(0x30);
            var bitString = spki.Read(0x03);
            var rsaPublicKey = new DerReader(new DerReader(bitString, 1).Read(0x30));

            return new RsaPublicKey(new RSAParameters
            {
                Modulus = trimSign(rsaPublicKey.Read(0x02)),
                Exponent = trimSign(rsaPublicKey.Read(0x02))
            });
        }

        private static byte[] trimSign(byte[] integer)
        {
            var start = 0;
            while (start < integer.Length - 1 && integer[start] == 0)
            {
                start++;
            }

            var result = new byte[integer.Length - start];
            Array.Copy(integer, start, result, 0, result.Length);
            return result;
        }
    }

    public class RsaPublicKey : ICryptographicKey
    {
        public RsaPublicKey(RSAParameters parameters)
        {
            Parameters = parameters;
        }

        public RSAParameters Parameters { get; }
    }

    public class CryptographicBuffer
    {
        public byte[] ConvertStringToBinary(string value, Encoding encoding)
        {
            return encoding.GetBytes(value);
        }
    }

    public class CryptographicEngine
    {
        public byte[] Encrypt(ICryptographicKey key, byte[] data)
        {
            using (var rsa = RSA.Create())
            {
                rsa.ImportParameters(((RsaPublicKey)key).Parameters);
                return rsa.Encrypt(data, RSAEncryptionPadding.Pkcs1);
            }
        }
    }

    public class MacAlgorithmProvider
    {
        /// <summary>
        /// Ignores the algorithm and returns itself, so every hash is HMAC-SHA256, unlike
        /// PCLCrypto, which opens a provider for the MAC algorithm named.
        /// </summary>
        public MacAlgorithmProvider OpenAlgorithm(MacAlgorithm algorithm)
        {
            return this;
        }

        public CryptographicHash CreateHash(byte[] key)
        {
            return new CryptographicHash(key);
        }
    }

    public class CryptographicHash
    {
        private readonly byte[] _key;
        private readonly MemoryStream _data = new MemoryStream();

        public CryptographicHash(byte[] key)
        {
            _key = key;
        }

        public void Append(byte[] data)
        {
            _data.Write(data, 0, data.Length);
        }

        public byte[] GetValueAndReset()
        {
            using (var hmac = new HMACSHA256(_key))
            {
                var value = hmac.ComputeHash(_data.ToArray());
                _data.SetLength(0);
                return value;
            }
        }
    }

    /// <summary>
    /// Reads the tag-length-value items of DER data in order.
    /// </summary>
    internal class DerReader
    {
        private readonly byte[] _data;
        private int _position;

        public DerReader(byte[] data, int position = 0)
        {
            _data = data;
            _position = position;
        }

        public byte[] Read(byte expectedTag)
        {
            if (_data[_position] != expectedTag)
            {
                throw new CryptographicException($"Expected DER tag 0x{expectedTag:X2} at {_position}, found 0x{_data[_position]:X2}.");
            }

            _position++;
            int length = _data[_position++];
            if (length > 0x7F)
            {
                var lengthBytes = length & 0x7F;
                length = 0;
                for (var i = 0; i < lengthBytes; i++)
                {
                    length = (length << 8) | _data[_position++];
                }
            }

            var value = new byte[length];
            Array.Copy(_data, _position, value, 0, length);
            _position += length;
            return value;
        }
    }
}
