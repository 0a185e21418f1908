/*
 * Declares the internal contract for hashing a string with a salt, and for password-based
 * encryption and decryption of single strings or string dictionaries. Each operation also has an
 * overload whose type argument chooses the symmetric algorithm.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;

namespace ElvoZa.Security
{
    internal interface ICryptographyInternal
    {
        String Hash(String value, String salt);
        String Encrypt(String value, String password);
        /// <summary>
        /// Because of the new() constraint, T must be a non-abstract SymmetricAlgorithm with a
        /// public parameterless constructor.
        /// </summary>
        String Encrypt<T>(String value, String password) where T : SymmetricAlgorithm, new();
        String EncryptDictionary(IDictionary<String, String> value, String password);
        String EncryptDictionary<T>(IDictionary<String, String> value, String password) where T : SymmetricAlgorithm, new();
        String Decrypt(String value, String password);
        String Decrypt<T>(String value, String password) where T : SymmetricAlgorithm, new();
        IDictionary<String, String> DecryptDictionary(String value, String password);
        IDictionary<String, String> DecryptDictionary<T>(String value, String password) where T : SymmetricAlgorithm, new();
    }
}
