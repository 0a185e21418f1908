using System;
using System.Text;
using System.Security.Cryptography;
using System.IO;
using System.Collections.Generic;

namespace ElvoZa.Security
{
    /// <summary>
    /// The security will not lies into the complexity of the password, but the amount of iterations to do
    /// to create it.
    /// This class purpose is to generate a password based on:
    /// <list type="number">
    /// <item>A constant password (we might as well keep in the assembly as const)</item>
    /// <item>An iteration count (defining the key size to use)</item>
    /// </list>
    /// </summary>
    /// <remarks>
    /// <note>
    /// Compare to AES DES has a weak default security configuration 
    /// because its Key and IV properties are initialized using a weak random number 
    /// generator that is based on the system time.
    /// </note>
    /// Also, unlike DES, AES don't use "Weak keys" or "Semi weak keys"
    /// )(http://stackoverflow.com/questions/7622029/the-difference-between-aes-and-des-security_
    /// http://en.wikipedia.org/wiki/Rijndael_key_schedule
    /// </remarks>
    internal class CryptographyInternal : ICryptographyInternal
    {
        /// <summary>
        /// The default number of iterations that will be used 
        /// to create the password used for encrypting/decrypting
        /// </summary>
        private const int Iterations = 10;
        /// <summary>
        /// This purpose of this password is only to generate the
        /// <see cref="T:symmetricAlgorithm.Key"/> property of the encyptor
        /// </summary>
        /// <remarks>
        /// <note>
        /// It's recommended to use a strong password outside the source code!
        /// </note>
        /// </remarks>
        private const string Salt = "<SALT_PLACEHOLDER>";
        /// <summary>
        /// This purpose of this password is only to generate the
        /// <see cref="T:symmetricAlgorithm.IV"/> property of the encyptor
        /// </summary>
        /// <remarks>
        /// <note>
        /// It's recommended to use a strong password outside the source code!
        /// </note>
        /// </remarks>
        private const string Vector = "<VECTOR_PLACEHOLDER>";

        /// <summary>
        /// Hash a string using SHA512 algorithm
        /// </summary>
        /// <param name="value">The value to hash</param>
        /// <param name="salt">The salt to use</param>
        public string Hash( string value, string salt )
        {
            // The salt goes first, so Hash("b", "a") and Hash("", "ab") hash the same bytes "ab"
            // and return equal strings.
            byte[] textBytes = Encoding.UTF8.GetBytes(salt + value);
            byte[] hashBytes;
            using (var hash = new SHA512Managed())
            {
                hashBytes = hash.ComputeHash( textBytes );
            }
            // A 64-byte SHA512 digest gives 88 Base64 characters ending in "==".
            return Convert.ToBase64String(hashBytes);
        }

        /// <summary>
        /// Encrypt a string using <see cref="AesManaged"/> as default encryption algorithm
        /// </summary>
        /// <param name="value">The string to encrypt</param>
        /// <param name="password">The password used to encrypt the string</param>
        /// <returns>Return the string encrypted</returns>
        public string Encrypt( string value, string password )
        {
            return Encrypt<AesManaged>( value, password );
        }
        /// <summary>
        /// Encrypt a string 
        /// </summary>
        /// <typeparam name="T">Type deriving from "System.Security.Cryptography.SymmetricAlgorithm", i.e. AesManaged
        /// <remarks>We have to use a specific type because the <see cref="T:ICryptographyInternal.Encrypt"/> is using the 
        /// CreateEncryptor() method which is not defined in the SymmetricAlgorithm class but in AesManaged, AesCryptoServiceProvider, 
        /// RijndaelManaged, RC2 and DES.
        /// </remarks>
        /// </typeparam>
        /// <param name="value">The string to encrypt</param>
        /// <param name="password">The password used to encrypt the string</param>
        /// <returns>Return the string encrypted</returns>
        public string Encrypt<T>( string value, string password ) where T : SymmetricAlgorithm, new()
        {
            // Salt is read as ASCII. Encrypt and Decrypt must encode it the same way, or the
            // derived key and IV differ.
            byte[] saltBytes = Encoding.ASCII.GetBytes(Salt);
            byte[] valueBytes = Encoding.UTF8.GetBytes(value);
            byte[] encryptedBytes;
            // Now use the hashed password, to generate the key used to encrypt
            using( T aes = new T() )
            {
                // PBKDF2 over the fixed salt and iteration count, so the same password always
                // yields the same key.
                var keyDerivation = new Rfc2898DeriveBytes(password, saltBytes, Iterations);
                // Key length follows BlockSize: AesManaged's 128-bit block gives 16 bytes, i.e.
                // AES-128. If T's valid key sizes exclude its block size, CreateEncryptor throws.
                byte[] key = keyDerivation.GetBytes(aes.BlockSize / 8);
                keyDerivation.Dispose();

                // The IV comes only from the constant Vector and salt. It is the same on every
                // call, so the same value and password always produce the same ciphertext.
                var ivDerivation = new Rfc2898DeriveBytes( Vector, saltBytes, Iterations );
                byte[] iv = ivDerivation.GetBytes( aes.BlockSize / 8 );
                ivDerivation.Dispose();
                
                // With AesManaged's default PKCS7 padding, output is the UTF-8 length rounded up
                // to the next 16 bytes: 5 bytes give 16, and 16 give 32.
                aes.Mode = CipherMode.CBC;

                using (ICryptoTransform encryptor = aes.CreateEncryptor(key, iv))
                {
                    using (var ms = new MemoryStream())
                    {
                        using (var cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write))
                        {
                            cs.Write(valueBytes, 0, valueBytes.Length);
                            // FlushFinalBlock writes the padded last block, which reading the
                            // stream earlier would miss.
                            cs.FlushFinalBlock();
                            encryptedBytes = ms.ToArray();
                        }
                    }
                }
                // Clear the symmetric algorithm class 
                // containing sensitive cryptographic information.
                aes.Clear();
            }
            return Convert.ToBase64String(encryptedBytes);
        }
        /// <summary>
        /// Decrypt a string that was encrypted using <see cref="AesManaged"/> as default encryption algorithm
        /// </summary>
        /// <param name="value">The string to decrypt</param>
        /// <param name="password">The password used to decrypt the string</param>
        /// <returns>Return the string decrypted</returns>
        public string Decrypt( string value, string password )
        {
            return Decrypt<AesManaged>( value, password );
        }
        /// <summary>
        /// Decrypt a string 
        /// </summary>
        /// <typeparam name="T">Type deriving from "System.Security.Cryptography.SymmetricAlgorithm", i.e. AesManaged
        /// <remarks>We have to use a specific type because the <see cref="T:ICryptographyInternal.Decrypt"/> is using the 
        /// CreateDecryptor() method which is not defined in the SymmetricAlgorithm class but in AesManaged, AesCryptoServiceProvider, 
        /// RijndaelManaged, RC2 and DES.
        /// </remarks>
        /// </typeparam>
        /// <param name="value">The string to encrypt</param>
        /// <param name="password">The password used to encrypt the string</param>
        /// <returns>Return the string encrypted</returns>
        public string Decrypt<T>( string value, string password ) where T : SymmetricAlgorithm, new()
        {
            byte[] saltBytes = Encoding.ASCII.GetBytes(Salt);
            byte[] encryptedBytes;
            byte[] decryptedBytes;
            int decryptedCount;
            // Now use the hashed password, to generate the key used to encrypt
            using( T aes = new T() )
            {
                // This derivation must match Encrypt exactly (salt encoding, iterations, lengths,
                // mode), or decryption fails.
                var keyDerivation = new Rfc2898DeriveBytes(password, saltBytes, Iterations);
                byte[] key = keyDerivation.GetBytes(aes.BlockSize / 8);
                keyDerivation.Dispose();

                var ivDerivation = new Rfc2898DeriveBytes( Vector, saltBytes, Iterations );
                byte[] iv = ivDerivation.GetBytes( aes.BlockSize / 8 );
                ivDerivation.Dispose();
                
                aes.Mode = CipherMode.CBC;

                try
                {
                    // Base64 parsing sits inside the try, so malformed input also yields an empty
                    // string.
                    encryptedBytes = Convert.FromBase64String(value);
                    using (ICryptoTransform decryptor = aes.CreateDecryptor(key, iv))
                    {
                        using (var ms = new MemoryStream(encryptedBytes))
                        {
                            using (var cs = new CryptoStream(ms, decryptor, CryptoStreamMode.Read))
                            {
                                // We can only get an array of bytes to decrypt.
                                // Lets the array be as big as the ancrypted array
                                decryptedBytes = new byte[encryptedBytes.Length];
                                // A read may give only part of the data: read until the end.
                                decryptedCount = 0;
                                int read;
                                // Read returns 0 only at the end of the data. Looping until then
                                // collects blocks that arrive across several reads.
                                while ((read = cs.Read(decryptedBytes, decryptedCount, decryptedBytes.Length - decryptedCount)) > 0)
                                {
                                    decryptedCount += read;
                                }
                            }
                        }
                    }
                }
                catch
                {
                    // Bad Base64, a wrong password and a padding error all return an empty string,
                    // the same result as decrypting an encrypted "".
                    return string.Empty;
                }
                // Clear the symmetric algorithm class 
                // containing sensitive cryptographic information.
                aes.Clear();
            }
            // Only the bytes actually read are decoded. The unused zero bytes at the end of the
            // buffer would otherwise become NUL characters.
            return Encoding.UTF8.GetString(decryptedBytes, 0, decryptedCount);
        }

        /// <summary>
        /// Encrypt all the values of a dictionary using <see cref="AesManaged"/> as default encryption algorithm
        /// </summary>
        /// <param name="value"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public string EncryptDictionary( IDictionary<string, string> value, string password )
        {
            // Same as EncryptDictionary<AesManaged>.
            return EncryptDictionary<AesManaged>( value, password );
        }
        /// <summary>
        /// Encrypt all the values of a dictionary using the specified encryption algorithm
        /// </summary>
        /// <typeparam name="T">Type deriving from "System.Security.Cryptography.SymmetricAlgorithm", i.e. AesManaged
        /// <remarks>We have to use a specific type because the <see cref="T:ICryptographyInternal.EncryptDictionary"/> is using the 
        /// CreateEncryptor() method which is not defined in the SymmetricAlgorithm class but in AesManaged, AesCryptoServiceProvider, 
        /// RijndaelManaged, RC2 and DES.
        /// </remarks>
        /// </typeparam>
        /// <param name="value">A <see cref="T:IDictionary"/> instance</param>
        /// <param name="password">The password used to encrypt the string</param>
        /// <returns>Return the dictionary encrypted</returns>
        public string EncryptDictionary<T>( IDictionary<string, string> value, string password ) where T : SymmetricAlgorithm, new()
        {
            // Pairs are joined in the dictionary's enumeration order. An empty dictionary encrypts
            // "". A null key or value makes EscapeDataString throw ArgumentNullException.
            string data = "";
            foreach (var pair in value)
            {
                if (data != "")
                    data += "&";
                // Escaping turns '&' and '=' into %26 and %3D, so {"a b": "x=1"} becomes
                // "a%20b=x%3D1" and the splits in DecryptDictionary stay correct.
                data += string.Format("{0}={1}", Uri.EscapeDataString(pair.Key), Uri.EscapeDataString(pair.Value));
            }
            return Encrypt<T>(data, password);
        }

        /// <summary>
        /// De-encrypted a <see cref="T:IDictionary"/> using <see cref="AesManaged"/> as default encryption algorithm
        /// </summary>
        /// <param name="value">A <see cref="T:IDictionary"/> instance</param>
        /// <param name="password">The password used to encrypt the string</param>
        /// <returns>Return the dictionary decrypted</returns>
        public IDictionary<string, string> DecryptDictionary( string value, string password )
        {
            // Same as DecryptDictionary<AesManaged>.
            return DecryptDictionary<AesManaged>( value, password );
        }
        /// <summary>
        /// Decrypt all the values of a dictionary using the specified encryption algorithm
        /// </summary>
        /// <typeparam name="T">Type deriving from "System.Security.Cryptography.SymmetricAlgorithm", i.e. AesManaged
        /// <remarks>We have to use a specific type because the <see cref="T:ICryptographyInternal.DecryptDictionary"/> is using the 
        /// CreateDecryptor() method which is not defined in the SymmetricAlgorithm class but in AesManaged, AesCryptoServiceProvider, 
        /// RijndaelManaged, RC2 and DES.
        /// </remarks>
        /// </typeparam>
        /// <param name="value">A <see cref="T:IDictionary"/> instance</param>
        /// <param name="password">The password used to encrypt the string</param>
        /// <returns>Return the dictionary decrypted</returns>
        public IDictionary<string, string> DecryptDictionary<T>( string value, string password ) where T: SymmetricAlgorithm, new()
        {
            string data = Decrypt<T>( value, password );
            // A decryption failure arrives here as an empty string. An encrypted empty dictionary
            // also comes back as null, not as an empty one.
            if (string.IsNullOrWhiteSpace(data))
                return null;
            var pairs = data.Split(new[] { '&' });

            var result = new Dictionary<string, string>();
            foreach (var pair in pairs)
            {
                // Each pair must hold exactly one '='. Text produced by EncryptDictionary always
                // does, because '=' inside keys and values is escaped.
                var kv = pair.Split(new[] { '=' });
                if (kv.Length != 2) // Can't decrypt
                {
                    return null;
                }

                // Add throws ArgumentException if a key appears twice.
                result.Add(Uri.UnescapeDataString(kv[0]), Uri.UnescapeDataString(kv[1]));
            }
            return result;
        }
    }
}
