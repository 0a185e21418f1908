using System;
using System.Security.Cryptography;
using System.Collections.Generic;

namespace ElvoZa.Security
{
    /// <summary>
    /// Compare to <see cref="CryptographyInternal"/> class, the `Iterations`, the `Salt`
    /// and the `Vector`is stored in the assembly in a fix location.
    /// This prevent the needs of storing those value into a encrypted database
    /// which can creates concurrency problem
    /// </summary>
    /// <remarks>
    /// Compare to AES, DES has a weak default security configuration 
    /// because its Key and IV properties are initialized using a weak random number 
    /// generator that is based on the system time.
    /// </remarks>
    public static class Cryptography
    {
        /// <summary>
        /// Every public member forwards to this one instance, so replacing it changes the behaviour
        /// of all of them at once.
        /// </summary>
        internal static ICryptographyInternal GetInternalInstance() { return _cryptoInstance; }
        /// <summary>
        /// Set the internal cryptography instance
        /// </summary>
        /// <param name="cryptoInstance">Instance of the internal cryptography</param>
        internal static void SetInternalInstance( ICryptographyInternal cryptoInstance ) { _cryptoInstance = cryptoInstance; }

        /// <summary>
        /// Hash a string using SHA512 algorithm
        /// </summary>
        /// <param name="value">The value to hash</param>
        /// <param name="salt">The salt to use</param>
        public static string Hash( string value, string salt ) 
        { 
            // The salt is placed before the value, so the same value with different salts gives
            // different hashes. The result is Base64 of a 64-byte digest, 88 characters long.
            return _cryptoInstance.Hash(value, salt); 
        }

        /// <summary>
        /// Encrypt a string using <see cref="AesManaged"/> as default encryption algorithm
        /// </summary>
        /// <param name="value">The string to encrypt</param>
        /// <param name="password">The password used to encrypt the string</param>
        /// <returns>Return the string encrypted</returns>
        public static string Encrypt( string value, string password ) 
        { 
           // The result is Base64. Only Decrypt with the same password and algorithm reads it
           // back.
           return _cryptoInstance.Encrypt( value, password ); 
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
        public static string Encrypt<T>( string value, string password ) where T : SymmetricAlgorithm, new()
        {
            // Key and IV lengths follow T's BlockSize, e.g. 16 bytes for AesManaged's 128-bit
            // block.
            return _cryptoInstance.Encrypt<T>(value, password); 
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
        public static string EncryptDictionary<T>( IDictionary<string, string> value, string password ) where T : SymmetricAlgorithm, new()
        {
            // Keys and values are URL-escaped and joined as key=value&key=value, then encrypted as
            // one string.
            return _cryptoInstance.EncryptDictionary<T>(value, password); 
        }
        /// <summary>
        /// Encrypt all the values of a dictionary using <see cref="AesManaged"/> as default encryption algorithm
        /// </summary>
        /// <param name="value"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public static string EncryptDictionary( IDictionary<string, string> value, string password ) 
        { 
            // Same as EncryptDictionary<AesManaged>.
            return _cryptoInstance.EncryptDictionary(value, password); 
        }

        /// <summary>
        /// Decrypt a string that was encrypted using <see cref="AesManaged"/> as default encryption algorithm
        /// </summary>
        /// <param name="value">The string to decrypt</param>
        /// <param name="password">The password used to decrypt the string</param>
        /// <returns>Return the string decrypted</returns>
        public static string Decrypt( string value, string password ) 
        { 
            // Returns an empty string instead of throwing when the input is not Base64 or does not
            // decrypt.
            return _cryptoInstance.Decrypt(value, password); 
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
        public static string Decrypt<T>( string value, string password ) where T : SymmetricAlgorithm, new()
        {
            // T must be the type used to encrypt, or the result is an empty string.
            return _cryptoInstance.Decrypt<T>( value, password ); 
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
        public static IDictionary<string, string> DecryptDictionary<T>( string value, string password ) where T : SymmetricAlgorithm, new()
        {
            // Returns null when the decrypted text is empty or whitespace, or when any pair does
            // not hold exactly one '='.
            return _cryptoInstance.DecryptDictionary<T>(value, password); 
        }
        /// <summary>
        /// De-encrypted a <see cref="T:IDictionary"/> using <see cref="AesManaged"/> as default encryption algorithm
        /// </summary>
        /// <param name="value">A <see cref="T:IDictionary"/> instance</param>
        /// <param name="password">The password used to encrypt the string</param>
        /// <returns>Return the dictionary decrypted</returns>
        public static IDictionary<string, string> DecryptDictionary( string value, string password ) 
        { 
            // Same as DecryptDictionary<AesManaged>.
            return _cryptoInstance.DecryptDictionary(value, password); 
        }

        #region declaration
        /// <summary>
        /// One shared instance serves the whole process.
        /// </summary>
        static private ICryptographyInternal _cryptoInstance = new CryptographyInternal();
        #endregion
    }
}
