// Stand-in for the missing SyvonixVistaCmn library.
// Node: save Encrypt("", key) (the getEncAl answer) as enc.js, then `node -e "require('./enc.js'); console.log(syvonixVistaEncryptPassword('pwd'))"` prints "key-cipher", the value to post as the password.
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using SyvonixVistaCmn.Survey.UserData;

namespace SyvonixVistaCmn.Security.Cryptography
{
    /// <summary>
    /// Text ciphers. Hybrid: AES-256-CBC + HMAC-SHA256 keyed by a string, URL-safe base64, ""
    /// for text that is not its cipher text. Rijndael: deterministic AES with a fixed key.
    /// Tripledes: 3DES-ECB keyed by the MD5 of a passphrase, base64. DesCipherFeedbackBlockAscii:
    /// DES in CFB mode on ASCII text, base64. MD5: hex digest of text + salt (one-way).
    /// DecryptedjsonWithMd5Hash: Encrypt("", key) gives the browser script that encrypts a
    /// password (XOR with an MD5 keystream, hex, with an MD5 tag); Decrypt reverses it.
    /// </summary>
    public class CryptographyEngine
    {
        private const string HybridSecret = "<CRYPTO_KEY_PLACEHOLDER>";
        private const string RijndaelSecret = "<RIJNDAEL_KEY_PLACEHOLDER>";
        private const string RijndaelIvSecret = "<RIJNDAEL_IV_PLACEHOLDER>";
        private const string DesSecret = "<DES_KEY_PLACEHOLDER>";
        private const string DesIvSecret = "<DES_IV_PLACEHOLDER>";
        private const string PasswordScriptSecret = "<PASSWORD_SCRIPT_KEY_PLACEHOLDER>";

        private const int HybridTagLength = 16;
        private const int ScriptIvLength = 8;
        private const int ScriptTagLength = 8;

        private static readonly RandomNumberGenerator Random = RandomNumberGenerator.Create();

        public enum AlgorithmType
        {
            MD5,
            Rijndael,
            Tripledes,
            DesCipherFeedbackBlockAscii,
            Hybrid,
            DecryptedjsonWithMd5Hash
        }

        private readonly AlgorithmType _algorithm;

        public CryptographyEngine(AlgorithmType algorithm)
        {
            _algorithm = algorithm;
        }

        public string Encrypt(string text, string key = null)
        {
            text = text ?? string.Empty;
            switch (_algorithm)
            {
                case AlgorithmType.MD5:
                    return ToHex(Md5(Encoding.UTF8.GetBytes(text + (key ?? string.Empty))));
                case AlgorithmType.Rijndael:
                    return EncryptRijndael(text, key);
                case AlgorithmType.Tripledes:
                    return EncryptTripleDes(text, key);
                case AlgorithmType.DesCipherFeedbackBlockAscii:
                    return Convert.ToBase64String(DesCfb(Encoding.ASCII.GetBytes(text), true));
                case AlgorithmType.Hybrid:
                    return EncryptHybrid(UnescapeBraces(text), key ?? string.Empty);
                case AlgorithmType.DecryptedjsonWithMd5Hash:
                    if (!IsValidScriptKey(key))
                    {
                        return string.Empty;
                    }
                    return text.Length == 0 ? BuildPasswordScript(key) : EncryptForScript(text, key);
                default:
                    return string.Empty;
            }
        }

        public string Decrypt(string text, string key = null)
        {
            if (string.IsNullOrEmpty(text))
            {
                return string.Empty;
            }
            try
            {
                switch (_algorithm)
                {
                    case AlgorithmType.Rijndael:
                        return DecryptRijndael(text, key);
                    case AlgorithmType.Tripledes:
                        return DecryptTripleDes(text, key);
                    case AlgorithmType.DesCipherFeedbackBlockAscii:
                        return Encoding.ASCII.GetString(DesCfb(Convert.FromBase64String(text), false));
                    case AlgorithmType.Hybrid:
                        return DecryptHybrid(text, key ?? string.Empty);
                    case AlgorithmType.DecryptedjsonWithMd5Hash:
                        return IsValidScriptKey(key) ? DecryptFromScript(text, key) : string.Empty;
                    default:
                        return string.Empty;
                }
            }
            catch (FormatException)
            {
                return string.Empty;
            }
            catch (CryptographicException)
            {
                return string.Empty;
            }
            catch (ArgumentException)
            {
                return string.Empty;
            }
        }

        private static string EncryptHybrid(string text, string key)
        {
            byte[] iv = RandomBytes(16);
            byte[] cipher;
            using (Aes aes = Aes.Create())
            {
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;
                using (ICryptoTransform transform = aes.CreateEncryptor(Sha256("hybrid-enc|" + HybridSecret + "|" + key), iv))
                {
                    byte[] plain = Encoding.UTF8.GetBytes(text);
                    cipher = transform.TransformFinalBlock(plain, 0, plain.Length);
                }
            }
            byte[] body = Concat(iv, cipher);
            return ToBase64Url(Concat(body, HybridTag(body, key)));
        }

        private static string DecryptHybrid(string text, string key)
        {
            byte[] data = FromBase64Url(text);
            if (data == null || data.Length < 16 + 16 + HybridTagLength || (data.Length - 16 - HybridTagLength) % 16 != 0)
            {
                return string.Empty;
            }
            byte[] body = new byte[data.Length - HybridTagLength];
            Buffer.BlockCopy(data, 0, body, 0, body.Length);
            byte[] tag = new byte[HybridTagLength];
            Buffer.BlockCopy(data, body.Length, tag, 0, HybridTagLength);
            if (!FixedTimeEquals(tag, HybridTag(body, key)))
            {
                return string.Empty;
            }
            byte[] iv = new byte[16];
            Buffer.BlockCopy(body, 0, iv, 0, 16);
            using (Aes aes = Aes.Create())
            {
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;
                using (ICryptoTransform transform = aes.CreateDecryptor(Sha256("hybrid-enc|" + HybridSecret + "|" + key), iv))
                {
                    byte[] plain = transform.TransformFinalBlock(body, 16, body.Length - 16);
                    return StrictUtf8(plain);
                }
            }
        }

        private static byte[] HybridTag(byte[] body, string key)
        {
            using (var hmac = new HMACSHA256(Sha256("hybrid-mac|" + HybridSecret + "|" + key)))
            {
                byte[] full = hmac.ComputeHash(body);
                byte[] tag = new byte[HybridTagLength];
                Buffer.BlockCopy(full, 0, tag, 0, HybridTagLength);
                return tag;
            }
        }

        private static string EncryptRijndael(string text, string key)
        {
            using (Rijndael rijndael = Rijndael.Create())
            {
                using (ICryptoTransform transform = rijndael.CreateEncryptor(RijndaelKey(key), RijndaelIv(key)))
                {
                    byte[] plain = Encoding.UTF8.GetBytes(text);
                    return Convert.ToBase64String(transform.TransformFinalBlock(plain, 0, plain.Length));
                }
            }
        }

        private static string DecryptRijndael(string text, string key)
        {
            byte[] cipher = Convert.FromBase64String(text);
            using (Rijndael rijndael = Rijndael.Create())
            {
                using (ICryptoTransform transform = rijndael.CreateDecryptor(RijndaelKey(key), RijndaelIv(key)))
                {
                    return StrictUtf8(transform.TransformFinalBlock(cipher, 0, cipher.Length));
                }
            }
        }

        private static byte[] RijndaelKey(string key)
        {
            return Sha256(RijndaelSecret + (key ?? string.Empty));
        }

        private static byte[] RijndaelIv(string key)
        {
            return Md5(Encoding.UTF8.GetBytes(RijndaelIvSecret + (key ?? string.Empty)));
        }

        private static string EncryptTripleDes(string text, string passphrase)
        {
            if (string.IsNullOrEmpty(passphrase))
            {
                return string.Empty;
            }
            using (TripleDES des = TripleDES.Create())
            {
                des.Mode = CipherMode.ECB;
                des.Padding = PaddingMode.PKCS7;
                des.Key = Md5(Encoding.UTF8.GetBytes(passphrase));
                using (ICryptoTransform transform = des.CreateEncryptor())
                {
                    byte[] plain = Encoding.UTF8.GetBytes(text);
                    return Convert.ToBase64String(transform.TransformFinalBlock(plain, 0, plain.Length));
                }
            }
        }

        private static string DecryptTripleDes(string text, string passphrase)
        {
            if (string.IsNullOrEmpty(passphrase))
            {
                return string.Empty;
            }
            // URL decoding turns '+' into ' '; URL-safe base64 is accepted as well.
            string base64 = text.Trim().Replace(' ', '+').Replace('-', '+').Replace('_', '/');
            while (base64.Length % 4 != 0)
            {
                base64 += "=";
            }
            byte[] cipher = Convert.FromBase64String(base64);
            if (cipher.Length == 0 || cipher.Length % 8 != 0)
            {
                return string.Empty;
            }
            using (TripleDES des = TripleDES.Create())
            {
                des.Mode = CipherMode.ECB;
                des.Padding = PaddingMode.PKCS7;
                des.Key = Md5(Encoding.UTF8.GetBytes(passphrase));
                using (ICryptoTransform transform = des.CreateDecryptor())
                {
                    return StrictUtf8(transform.TransformFinalBlock(cipher, 0, cipher.Length));
                }
            }
        }

        /// <summary>
        /// DES in full-block (64-bit) cipher feedback mode; any length, no padding.
        /// </summary>
        private static byte[] DesCfb(byte[] input, bool encrypt)
        {
            byte[] output = new byte[input.Length];
            byte[] key = new byte[8];
            byte[] register = new byte[8];
            Buffer.BlockCopy(Md5(Encoding.UTF8.GetBytes(DesSecret)), 0, key, 0, 8);
            Buffer.BlockCopy(Md5(Encoding.UTF8.GetBytes(DesIvSecret)), 0, register, 0, 8);
            using (DES des = DES.Create())
            {
                des.Mode = CipherMode.ECB;
                des.Padding = PaddingMode.None;
                using (ICryptoTransform transform = des.CreateEncryptor(key, new byte[8]))
                {
                    byte[] stream = new byte[8];
                    for (int offset = 0; offset < input.Length; offset += 8)
                    {
                        transform.TransformBlock(register, 0, 8, stream, 0);
                        int count = Math.Min(8, input.Length - offset);
                        for (int i = 0; i < count; i++)
                        {
                            output[offset + i] = (byte)(input[offset + i] ^ stream[i]);
                        }
                        if (count == 8)
                        {
                            Buffer.BlockCopy(encrypt ? output : input, offset, register, 0, 8);
                        }
                    }
                }
            }
            return output;
        }

        private static bool IsValidScriptKey(string key)
        {
            return !string.IsNullOrEmpty(key) && key.IndexOf('-') < 0;
        }

        private static byte[] ScriptKey(string key)
        {
            return Md5(Encoding.UTF8.GetBytes(PasswordScriptSecret + "|" + key));
        }

        private static string EncryptForScript(string text, string key)
        {
            byte[] k = ScriptKey(key);
            byte[] iv = RandomBytes(ScriptIvLength);
            byte[] cipher = XorKeyStream(Encoding.UTF8.GetBytes(text), k, iv);
            return ToHex(iv) + ToHex(cipher) + ToHex(ScriptTag(k, iv, cipher));
        }

        private static string DecryptFromScript(string content, string key)
        {
            byte[] data = FromHex(content);
            if (data == null || data.Length < ScriptIvLength + ScriptTagLength)
            {
                return string.Empty;
            }
            byte[] k = ScriptKey(key);
            byte[] iv = new byte[ScriptIvLength];
            byte[] cipher = new byte[data.Length - ScriptIvLength - ScriptTagLength];
            byte[] tag = new byte[ScriptTagLength];
            Buffer.BlockCopy(data, 0, iv, 0, iv.Length);
            Buffer.BlockCopy(data, iv.Length, cipher, 0, cipher.Length);
            Buffer.BlockCopy(data, iv.Length + cipher.Length, tag, 0, tag.Length);
            if (!FixedTimeEquals(tag, ScriptTag(k, iv, cipher)))
            {
                return string.Empty;
            }
            return StrictUtf8(XorKeyStream(cipher, k, iv));
        }

        private static byte[] XorKeyStream(byte[] input, byte[] k, byte[] iv)
        {
            byte[] output = new byte[input.Length];
            byte[] block = null;
            for (int i = 0; i < input.Length; i++)
            {
                if (i % 16 == 0)
                {
                    int counter = i / 16;
                    byte[] seed = Concat(Concat(k, iv), new[] { (byte)(counter >> 24), (byte)(counter >> 16), (byte)(counter >> 8), (byte)counter });
                    block = Md5(seed);
                }
                output[i] = (byte)(input[i] ^ block[i % 16]);
            }
            return output;
        }

        private static byte[] ScriptTag(byte[] k, byte[] iv, byte[] cipher)
        {
            byte[] digest = Md5(Concat(Concat(k, new byte[] { 0x54 }), Concat(iv, cipher)));
            byte[] tag = new byte[ScriptTagLength];
            Buffer.BlockCopy(digest, 0, tag, 0, tag.Length);
            return tag;
        }

        private static string BuildPasswordScript(string key)
        {
            var script = new StringBuilder();
            script.AppendLine("(function (root) {");
            script.AppendLine("  'use strict';");
            script.AppendLine("  var key = " + JSON.JsonEncode(key) + ";");
            script.AppendLine("  var secret = fromHex('" + ToHex(ScriptKey(key)) + "');");
            script.AppendLine("  var S = [7, 12, 17, 22, 7, 12, 17, 22, 7, 12, 17, 22, 7, 12, 17, 22, 5, 9, 14, 20, 5, 9, 14, 20, 5, 9, 14, 20, 5, 9, 14, 20,");
            script.AppendLine("    4, 11, 16, 23, 4, 11, 16, 23, 4, 11, 16, 23, 4, 11, 16, 23, 6, 10, 15, 21, 6, 10, 15, 21, 6, 10, 15, 21, 6, 10, 15, 21];");
            script.AppendLine("  var K = [];");
            script.AppendLine("  for (var n = 0; n < 64; n++) { K[n] = Math.floor(Math.abs(Math.sin(n + 1)) * 4294967296) | 0; }");
            script.AppendLine("  function fromHex(text) { var out = []; for (var i = 0; i < text.length; i += 2) { out.push(parseInt(text.substr(i, 2), 16)); } return out; }");
            script.AppendLine("  function toHex(bytes) { var out = ''; for (var i = 0; i < bytes.length; i++) { out += (bytes[i] < 16 ? '0' : '') + bytes[i].toString(16); } return out; }");
            script.AppendLine("  function utf8(text) {");
            script.AppendLine("    var out = [];");
            script.AppendLine("    for (var i = 0; i < text.length; i++) {");
            script.AppendLine("      var c = text.charCodeAt(i);");
            script.AppendLine("      if (c >= 0xd800 && c < 0xdc00 && i + 1 < text.length) {");
            script.AppendLine("        var d = text.charCodeAt(i + 1);");
            script.AppendLine("        if (d >= 0xdc00 && d < 0xe000) { c = 0x10000 + ((c - 0xd800) << 10) + (d - 0xdc00); i++; }");
            script.AppendLine("      }");
            script.AppendLine("      if (c < 0x80) { out.push(c); }");
            script.AppendLine("      else if (c < 0x800) { out.push(0xc0 | (c >> 6), 0x80 | (c & 63)); }");
            script.AppendLine("      else if (c < 0x10000) { out.push(0xe0 | (c >> 12), 0x80 | ((c >> 6) & 63), 0x80 | (c & 63)); }");
            script.AppendLine("      else { out.push(0xf0 | (c >> 18), 0x80 | ((c >> 12) & 63), 0x80 | ((c >> 6) & 63), 0x80 | (c & 63)); }");
            script.AppendLine("    }");
            script.AppendLine("    return out;");
            script.AppendLine("  }");
            script.AppendLine("  function md5(bytes) {");
            script.AppendLine("    var msg = bytes.slice(), bits = bytes.length * 8, i;");
            script.AppendLine("    msg.push(0x80);");
            script.AppendLine("    while (msg.length % 64 !== 56) { msg.push(0); }");
            script.AppendLine("    for (i = 0; i < 8; i++) { msg.push(i < 4 ? (bits >>> (8 * i)) & 255 : 0); }");
            script.AppendLine("    var h = [0x67452301, 0xefcdab89 | 0, 0x98badcfe | 0, 0x10325476];");
            script.AppendLine("    for (var off = 0; off < msg.length; off += 64) {");
            script.AppendLine("      var M = [];");
            script.AppendLine("      for (i = 0; i < 16; i++) { M[i] = msg[off + 4 * i] | (msg[off + 4 * i + 1] << 8) | (msg[off + 4 * i + 2] << 16) | (msg[off + 4 * i + 3] << 24); }");
            script.AppendLine("      var A = h[0], B = h[1], C = h[2], D = h[3];");
            script.AppendLine("      for (i = 0; i < 64; i++) {");
            script.AppendLine("        var F, g;");
            script.AppendLine("        if (i < 16) { F = (B & C) | (~B & D); g = i; }");
            script.AppendLine("        else if (i < 32) { F = (D & B) | (~D & C); g = (5 * i + 1) % 16; }");
            script.AppendLine("        else if (i < 48) { F = B ^ C ^ D; g = (3 * i + 5) % 16; }");
            script.AppendLine("        else { F = C ^ (B | ~D); g = (7 * i) % 16; }");
            script.AppendLine("        F = (F + A + K[i] + M[g]) | 0;");
            script.AppendLine("        A = D; D = C; C = B;");
            script.AppendLine("        B = (B + ((F << S[i]) | (F >>> (32 - S[i])))) | 0;");
            script.AppendLine("      }");
            script.AppendLine("      h[0] = (h[0] + A) | 0; h[1] = (h[1] + B) | 0; h[2] = (h[2] + C) | 0; h[3] = (h[3] + D) | 0;");
            script.AppendLine("    }");
            script.AppendLine("    var out = [];");
            script.AppendLine("    for (i = 0; i < 16; i++) { out.push((h[i >> 2] >>> (8 * (i & 3))) & 255); }");
            script.AppendLine("    return out;");
            script.AppendLine("  }");
            script.AppendLine("  function randomBytes(count) {");
            script.AppendLine("    var out = [], i, c = root && root.crypto;");
            script.AppendLine("    if (c && typeof c.getRandomValues === 'function') {");
            script.AppendLine("      var buffer = new Uint8Array(count); c.getRandomValues(buffer);");
            script.AppendLine("      for (i = 0; i < count; i++) { out.push(buffer[i]); }");
            script.AppendLine("      return out;");
            script.AppendLine("    }");
            script.AppendLine("    for (i = 0; i < count; i++) { out.push(Math.floor(Math.random() * 256)); }");
            script.AppendLine("    return out;");
            script.AppendLine("  }");
            script.AppendLine("  function encryptPassword(password) {");
            script.AppendLine("    var plain = utf8(String(password == null ? '' : password));");
            script.AppendLine("    var iv = randomBytes(" + ScriptIvLength + "), cipher = [], block = [], i;");
            script.AppendLine("    for (i = 0; i < plain.length; i++) {");
            script.AppendLine("      if (i % 16 === 0) { var n = i / 16; block = md5(secret.concat(iv, [(n >>> 24) & 255, (n >>> 16) & 255, (n >>> 8) & 255, n & 255])); }");
            script.AppendLine("      cipher.push(plain[i] ^ block[i % 16]);");
            script.AppendLine("    }");
            script.AppendLine("    var tag = md5(secret.concat([0x54], iv, cipher)).slice(0, " + ScriptTagLength + ");");
            script.AppendLine("    return key + '-' + toHex(iv) + toHex(cipher) + toHex(tag);");
            script.AppendLine("  }");
            script.AppendLine("  root.syvonixVistaEncryptPassword = encryptPassword;");
            script.AppendLine("}(typeof globalThis !== 'undefined' ? globalThis : (typeof window !== 'undefined' ? window : this)));");
            return script.ToString();
        }

        private static string UnescapeBraces(string text)
        {
            if (text.IndexOf("{{", StringComparison.Ordinal) < 0 && text.IndexOf("}}", StringComparison.Ordinal) < 0)
            {
                return text;
            }
            var builder = new StringBuilder(text.Length);
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                builder.Append(c);
                if ((c == '{' || c == '}') && i + 1 < text.Length && text[i + 1] == c)
                {
                    i++;
                }
            }
            return builder.ToString();
        }

        private static string StrictUtf8(byte[] bytes)
        {
            try
            {
                return new UTF8Encoding(false, true).GetString(bytes);
            }
            catch (DecoderFallbackException)
            {
                return string.Empty;
            }
        }

        private static byte[] Md5(byte[] data)
        {
            using (MD5 md5 = MD5.Create())
            {
                return md5.ComputeHash(data);
            }
        }

        private static byte[] Sha256(string text)
        {
            using (SHA256 sha = SHA256.Create())
            {
                return sha.ComputeHash(Encoding.UTF8.GetBytes(text));
            }
        }

        private static byte[] RandomBytes(int count)
        {
            byte[] bytes = new byte[count];
            lock (Random)
            {
                Random.GetBytes(bytes);
            }
            return bytes;
        }

        private static byte[] Concat(byte[] first, byte[] second)
        {
            byte[] result = new byte[first.Length + second.Length];
            Buffer.BlockCopy(first, 0, result, 0, first.Length);
            Buffer.BlockCopy(second, 0, result, first.Length, second.Length);
            return result;
        }

        private static bool FixedTimeEquals(byte[] left, byte[] right)
        {
            if (left.Length != right.Length)
            {
                return false;
            }
            int difference = 0;
            for (int i = 0; i < left.Length; i++)
            {
                difference |= left[i] ^ right[i];
            }
            return difference == 0;
        }

        private static string ToHex(byte[] bytes)
        {
            var builder = new StringBuilder(bytes.Length * 2);
            foreach (byte b in bytes)
            {
                builder.Append(b.ToString("x2", CultureInfo.InvariantCulture));
            }
            return builder.ToString();
        }

        private static byte[] FromHex(string text)
        {
            if (text.Length % 2 != 0)
            {
                return null;
            }
            byte[] bytes = new byte[text.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                int high = HexValue(text[2 * i]);
                int low = HexValue(text[2 * i + 1]);
                if (high < 0 || low < 0)
                {
                    return null;
                }
                bytes[i] = (byte)((high << 4) | low);
            }
            return bytes;
        }

        private static int HexValue(char c)
        {
            if (c >= '0' && c <= '9')
            {
                return c - '0';
            }
            if (c >= 'a' && c <= 'f')
            {
                return c - 'a' + 10;
            }
            if (c >= 'A' && c <= 'F')
            {
                return c - 'A' + 10;
            }
            return -1;
        }

        private static string ToBase64Url(byte[] bytes)
        {
            return Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }

        private static byte[] FromBase64Url(string text)
        {
            foreach (char c in text)
            {
                bool valid = (c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || (c >= '0' && c <= '9') || c == '-' || c == '_';
                if (!valid)
                {
                    return null;
                }
            }
            if (text.Length % 4 == 1)
            {
                return null;
            }
            string base64 = text.Replace('-', '+').Replace('_', '/');
            while (base64.Length % 4 != 0)
            {
                base64 += "=";
            }
            return Convert.FromBase64String(base64);
        }
    }
}
