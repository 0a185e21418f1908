/*
 * Checks the ElvoZa Cryptography helpers directly, without the web site. A dictionary or string
 * encrypted with one password comes back equal under that same password. A wrong password, or text
 * that is not ciphertext, gives an empty string from Decrypt and null from DecryptDictionary.
 * Decrypted text that is not a well-formed list of key=value pairs also gives null from
 * DecryptDictionary.
 */
using System.Collections.Generic;
using ElvoZa.Security;
using Xunit;

namespace BrivaRix.Tests
{
    /// <summary>The ElvoZa library, called directly.</summary>
    public class ElvoZaTests
    {
        const string Password = "shared secret";

        [Fact]
        public void DictionaryRoundTripsWithReservedAndLongValues()
        {
            // The keys and values include '&', '=', '%', non-ASCII letters, an empty value and a
            // 5000-character value. The round trip must therefore escape the pair separators and
            // keep both length and encoding.
            var data = new Dictionary<string, string>
            {
                { "identity", "anne@example.org" },
                { "a&b=c", "x=1&y=2 %20 é ✓" },
                { "empty", "" },
                { "long", new string('z', 5000) }
            };
            var cipher = Cryptography.EncryptDictionary(data, Password);
            Assert.DoesNotContain("anne", cipher);
            Assert.Equal(data, Cryptography.DecryptDictionary(cipher, Password));
            Assert.Equal("plain text ✓", Cryptography.Decrypt(Cryptography.Encrypt("plain text ✓", Password), Password));
        }

        [Fact]
        public void WrongPasswordOrForeignTextGivesEmptyOrNull()
        {
            var cipher = Cryptography.EncryptDictionary(new Dictionary<string, string> { { "identity", "anne" } }, Password);
            Assert.Equal("", Cryptography.Decrypt(cipher, "other secret"));
            Assert.Null(Cryptography.DecryptDictionary(cipher, "other secret"));
            Assert.Equal("", Cryptography.Decrypt("not base64!", Password));
            Assert.Null(Cryptography.DecryptDictionary("not base64!", Password));
        }

        [Fact]
        public void MalformedPairsGiveNull()
        {
            // Encrypt is used on a raw string, so DecryptDictionary receives plaintext whose
            // second pair has no '=', or plaintext that is only a blank.
            Assert.Null(Cryptography.DecryptDictionary(Cryptography.Encrypt("identity=anne&expiredAt", Password), Password));
            Assert.Null(Cryptography.DecryptDictionary(Cryptography.Encrypt(" ", Password), Password));
        }
    }
}
