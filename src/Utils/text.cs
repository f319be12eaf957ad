/*
 * Collects small helpers: a block-cipher wrapper, int and bool-array bit conversion, string
 * padding, English wording of numbers and money amounts, decimal parsing, digit checks, SHA-256
 * password hashing, and an XML element reader. The classes share no state beyond the static word
 * tables and the NumberFormatInfo in text. Crypto3DES turns text into bytes with its Encoding and
 * ciphers them in ECB mode with zero padding. It carries the ciphertext as Base64.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.Globalization;
using System.Xml;

namespace Utils
{
    public class Crypto3DES
    {
        #region "public properties"
        /// <summary>
        /// Its bytes under Encoding become the cipher key, so the provider rejects a key string
        /// whose byte length it does not accept.
        /// </summary>
        private string key_;
        private Encoding encoding;

        public Crypto3DES(String key)
        {
            key_ = key;
        }

        public String Key
        {
            get { return key_; }
        }

        public Encoding Encoding
        {
            // Defaults to UTF-8 on first use. Both the key bytes and the text bytes depend on it,
            // so encryption and decryption must use the same encoding.
            get
            {
                if (encoding == null)
                {
                    //load encoding
                    encoding = Encoding.UTF8;
                }

                return encoding;
            }
            set
            {
                encoding = value;
            }
        }
        #endregion

        #region "public methods"
        /// <summary>
        /// Zero padding rounds the input up to whole 8-byte blocks, so a 5-byte input gives 8 bytes
        /// of output.
        /// </summary>
        public byte[] Encrypt3DESBytes(byte[] Buffer)
        {
            DESCryptoServiceProvider DES = new DESCryptoServiceProvider();

            DES.Mode = CipherMode.ECB;

            DES.Key = Encoding.GetBytes(this.Key);

            DES.Padding = PaddingMode.Zeros;

            ICryptoTransform DESEncrypt = DES.CreateEncryptor();

            return DESEncrypt.TransformFinalBlock(Buffer, 0, Buffer.Length);
        }

        public String Encrypt3DES(String strString)
        {
            Byte[] ByteArrayInput = Encoding.GetBytes(strString);

            Byte[] ByteArrayOutput = Encrypt3DESBytes(ByteArrayInput);

            return Convert.ToBase64String(ByteArrayOutput);
        }

        /// <summary>
        /// Padding zeros are left in the output here; only Decrypt3DES trims them.
        /// </summary>
        public byte[] Decrypt3DESBytes(byte[] Buffer)
        {
            DESCryptoServiceProvider DES = new DESCryptoServiceProvider();

            DES.Key = Encoding.GetBytes(this.Key);

            DES.Mode = CipherMode.ECB;

            DES.Padding = PaddingMode.Zeros;

            ICryptoTransform DESEncrypt = DES.CreateDecryptor();

            return DESEncrypt.TransformFinalBlock(Buffer, 0, Buffer.Length);
        }

        public String Decrypt3DES(String strString)
        {
            // The input must be Base64, as produced by Encrypt3DES; other text throws
            // FormatException.
            byte[] ByteArrayInput = Convert.FromBase64String(strString);

            byte[] ByteArrayOutput = Decrypt3DESBytes(ByteArrayInput);

            // The zeros that pad the last block are not part of the text.
            return Encoding.GetString(ByteArrayOutput).TrimEnd('\0');
        }
        #endregion
    }

    public static class Bool
    {
        public static Boolean[] IntToBoolArray(int value)
        {
            // The most significant bit comes first, with no leading zeros. For example, 6 becomes
            // "110", which gives {true, true, false}, and 0 gives {false}.
            return Convert.ToString(value, 2).Select(x => x.Equals('1')).ToArray();
        }

        public static Int32 BoolArrayToInt(Boolean[] array)
        {
            // The first element is the highest bit, so {true, true, false} gives 4 | 2 = 6.
            int value = 0;
            for (int i = 0; i < array.Length; i++)
                value = value | (array[i] == true ? 1 << (array.Length - 1 - i) : 0);
            return value;
        }
}

    public class text
    {
        /// <summary>
        /// Left-pads with c up to needLength. Longer text is returned unchanged, and null is
        /// treated as "".
        /// </summary>
        public static String CharSpaceLeft(String text, int needLength, char c)
        {
            if (text == null)
                text = "";
            if (text.Length < needLength)
                text = new String(c, needLength - text.Length) + text;
            return text;
        }
        
        public static String CharSpaceRight(String text, int needLength, char c)
        {
            if (text == null)
                text = "";
            if (text.Length < needLength)
                text += new String(c, needLength - text.Length);
            return text;
        }
        
        public static String NumberZeroLeft(int num, int needLength)
        {
            // NumberZeroLeft(7, 3) gives "007".
            return CharSpaceLeft(num.ToString(), needLength, '0');
        }
        
        /// <summary>
        /// Index 0 is empty so a zero units digit adds no word.
        /// </summary>
        static string[] ones = new String[] {"", "One", "Two", "Three", "Four", "Five", "Six", "Seven",
			"Eight", "Nine" };
        
        static string[] teens = new String[] {
			"Ten", "Eleven", "Twelve", "Thirteen", "Fourteen", "Fifteen", "Sixteen",
			"Seventeen", "Eighteen", "Nineteen" };
        
        /// <summary>
        /// The table starts at Twenty, which is why NumberToText subtracts 2 from the tens digit.
        /// </summary>
        static string[] tens = new String[] {
			"Twenty", "Thirty", "Forty", "Fifty", "Sixty", "Seventy" , "Eighty", "Ninety" };
        
        public static String MoneyToText(float money)
        {
            // For 12.5: cents is 1250, which gives "Twelve Dollars" and "Fifty cents", joined as
            // "Twelve Dollars Fifty cents". A zero amount gives "".
            int cents = (int)Math.Round(money * 100);
            int doll = cents / 100;
            int cent = cents % 100;
            String sdoll = doll <= 0 ? "" : NumberToText(doll) + " Dollar" + (doll > 1 ? "s" : "");
            String scent = cent <= 0 ? "" : NumberToText(cent) + " cent" + (cent > 1 ? "s" : "");
            return (sdoll + " " + scent).Trim();
        }
        
        /// <summary>
        /// Builds the wording recursively by magnitude. For 1234: thousands 1 gives "One Thousand",
        /// and 234 gives "Two Hundred Thirty Four". Zero returns "".
        /// </summary>
        public static String NumberToText(int value)
        {
            if (value == 0)
                return "";
            else if (value < 10)
            {
                return ones[value];
            }
            else if (value < 20)
            {
                return teens[value - 10];
            }
            else if (value < 100)
            {
                int v = value % 10;
                return (tens[value / 10 - 2] + " " + (v > 0 ? NumberToText(v) : "")).Trim();
            }
            else if (value < 1000)
            {
                int hundreds = value / 100;
                // Trim drops the trailing space when the remainder is zero, so 300 gives "Three
                // Hundred".
                return (NumberToText(hundreds) + " Hundred " + NumberToText(value % 100)).Trim();
            }
            else
            {
                int thousands = value / 1000;
                return (NumberToText(thousands) + " Thousand " + NumberToText(value % 1000)).Trim();
            }
        }
        /// <summary>
        /// A new NumberFormatInfo is culture-invariant, with "." as its decimal separator.
        /// </summary>
        public static NumberFormatInfo nfi = new NumberFormatInfo();
        
        public static float ToSingle(String s)
        {
            // Both "." and "," are mapped to the separator, so "1,5" and "1.5" both give 1.5.
            s = s.Replace(".", nfi.NumberDecimalSeparator);
            s = s.Replace(",", nfi.NumberDecimalSeparator);
            return Convert.ToSingle(s, nfi);
        }
        
        private const string digits = "0123456789";
        
        /// <summary>
        /// Accepts only the ASCII digits 0-9. Null, empty, signs and decimal points all give false.
        /// </summary>
        public static bool IsNumeric(string s)
        {
            if (String.IsNullOrEmpty(s))
                return false;
            foreach (char c in s)
                if (!digits.Contains(c))
                    return false;
            return true;
        }
        
        public static bool IsSSNFormat(string s)
        {
            // Expects the pattern ddd-dd-dddd: length 11, dashes at positions 3 and 6, and digits
            // elsewhere.
            if (String.IsNullOrEmpty(s) || s.Length != 11)
                return false;
            if (s[3] != '-' || s[6] != '-')
                return false;
            return IsNumeric(s.Replace("-", ""));
        }

        public static String EncodeUserPasswordUnicode(String password)
        {
            // Hashes the UTF-16 bytes and reads the 32-byte digest back as 16 UTF-16 characters,
            // not as printable text.
            SHA256Managed sh = new SHA256Managed();
            byte[] bytesEnc = sh.ComputeHash(Encoding.Unicode.GetBytes(password));
            return Encoding.Unicode.GetString(bytesEnc);
        }

        public static String EncodeUserPasswordBase64(String password)
        {
            // Hashes the UTF-8 bytes and returns the 32-byte digest as 44 Base64 characters.
            SHA256Managed sh = new SHA256Managed();
            byte[] bytesEnc = sh.ComputeHash(Encoding.UTF8.GetBytes(password));
            return Convert.ToBase64String(bytesEnc);
        }
    }
    
    /// <summary>
    /// Fills the dictionary with one element's attributes and Body with its text content.
    /// </summary>
    public class XMLNodeReader : Dictionary<String, String>
    {
        public String Body = "";
        /// <summary>
        /// Reads only when the reader sits on an element named tag; repeated attribute names
        /// overwrite earlier entries. The reader is closed on success, so the caller cannot
        /// continue with it. It returns true even when the name does not match. It returns false
        /// only when an exception is thrown.
        /// </summary>
        public bool Parse(XmlTextReader reader, string tag)
        {
            bool result;
            try
            {
                if (reader.Name == tag)
                {
                    if (reader.HasAttributes)
                    {
                        String attName, attValue;
                        while (reader.MoveToNextAttribute())
                        {
                            attName = reader.Name;
                            attValue = reader.Value;
                            this[attName] = attValue;
                        }
                        //move to element
                        reader.MoveToElement();
                    }
                    // ReadString reads the current element's text, so the reader must first be
                    // moved back from its last attribute.
                    Body = reader.ReadString();
                }
                reader.Close();
                result = true;
            }
            catch (Exception)
            {
                result = false;
            }
            return result;
        }
    }
    
    public class XMLParser
    {
        public XMLParser() { }
    }
}
