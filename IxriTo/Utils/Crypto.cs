/*
 * Encrypts and decrypts with AES, either as UTF-16 strings carried in Base64 or as raw bytes in
 * MemoryStreams. Every method derives the key and IV the same way, from one passphrase and a fixed
 * salt through Rfc2898DeriveBytes. Decrypt therefore reverses either Encrypt as long as the form
 * matches. ToStream and FromStream convert text to and from the UTF-16 bytes used by the stream
 * pair.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace IxriTo.Utils
{
    public class Crypto
	{
		/// <summary>
		/// The stream is left positioned at its end. FromStream and Encrypt read it through
		/// ToArray, which ignores position, but a caller using Read must rewind first.
		/// </summary>
		public static MemoryStream ToStream(string value)
		{
			byte[] arr = Encoding.Unicode.GetBytes(value);
			MemoryStream stream = new MemoryStream();
			stream.Write(arr, 0, arr.Length);

			return stream;
		}

		public static string FromStream(MemoryStream value)
		{
			return Encoding.Unicode.GetString(value.ToArray());
		}

		public static MemoryStream Encrypt(MemoryStream plainStream)
        {
            MemoryStream cipherStream = new MemoryStream();

            if (plainStream == null || plainStream.Length == 0)
            {
                return cipherStream;
            }

            string passPhrase = "---";
            byte[] clearBytes = plainStream.ToArray();

            using (Aes aes = Aes.Create())
            {
                Rfc2898DeriveBytes pdb = new Rfc2898DeriveBytes(passPhrase, new byte[] { 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08, 0x09, 0x0a, 0x0b, 0x0c, 0x0d });
                // Key and IV are two consecutive draws from one derivation, so the 32 key bytes
                // must be taken before the 16 IV bytes. Every Decrypt repeats this order to get
                // matching values.
                aes.Key = pdb.GetBytes(32);
                aes.IV = pdb.GetBytes(16);
                // The CryptoStream is not disposed, because disposing it would also close
                // cipherStream. FlushFinalBlock writes the padded last block and leaves the
                // returned stream open, positioned at its end.
                var cs = new CryptoStream(cipherStream, aes.CreateEncryptor(), CryptoStreamMode.Write);
                cs.Write(clearBytes, 0, clearBytes.Length);
                cs.FlushFinalBlock();
            }

            return cipherStream;
        }

        public static MemoryStream Decrypt(MemoryStream cipherStream)
        {
            if (cipherStream == null)
            {
                return new MemoryStream();
            }

            return Decrypt(cipherStream.ToArray());
        }

        public static MemoryStream Decrypt(byte[] cipherBytes)
        {
            MemoryStream plainStream = new MemoryStream();

            // A null array throws here; the stream overload returns early on null before calling
            // in. Corrupt data or a different key surfaces as a CryptographicException from
            // FlushFinalBlock when the padding is checked.
            if (cipherBytes.Length == 0)
            {
                return plainStream;
            }

            string passPhrase = "---";

            using (Aes aes = Aes.Create())
            {
                Rfc2898DeriveBytes pdb = new Rfc2898DeriveBytes(passPhrase, new byte[] { 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08, 0x09, 0x0a, 0x0b, 0x0c, 0x0d });
                aes.Key = pdb.GetBytes(32);
                aes.IV = pdb.GetBytes(16);
                var cs = new CryptoStream(plainStream, aes.CreateDecryptor(), CryptoStreamMode.Write);
                cs.Write(cipherBytes, 0, cipherBytes.Length);
                cs.FlushFinalBlock();
            }

            return plainStream;
        }

	    public static String Encrypt(string encryptString)
		{
			if (string.IsNullOrEmpty(encryptString))
			{
				return encryptString;
			}

			string passPhrase = "---";
			byte[] clearBytes = Encoding.Unicode.GetBytes(encryptString);

			using (Aes aes = Aes.Create())
			{
				Rfc2898DeriveBytes pdb = new Rfc2898DeriveBytes(passPhrase, new byte[] { 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08, 0x09, 0x0a, 0x0b, 0x0c, 0x0d });
				aes.Key = pdb.GetBytes(32);
				aes.IV = pdb.GetBytes(16);
				using (MemoryStream ms = new MemoryStream())
				{
					using (CryptoStream cs = new CryptoStream(ms, aes.CreateEncryptor(), CryptoStreamMode.Write))
					{
						cs.Write(clearBytes, 0, clearBytes.Length);
						// Close flushes the final padded block into ms before ToArray reads it.
						// For example, "A" is 2 UTF-16 bytes, padded to one 16-byte block, which
						// gives 24 Base64 characters.
						cs.Close();
					}
					encryptString = Convert.ToBase64String(ms.ToArray());
				}
			}

			return encryptString;
		}

		public static String Decrypt(string cipherText)
		{
			if (string.IsNullOrEmpty(cipherText))
			{
				return cipherText;
			}

            string passPhrase = "---";
            // Turns spaces back into '+', as URL form decoding turns '+' in Base64 text into
            // spaces. Invalid Base64 then throws FormatException.
            cipherText = cipherText.Replace(" ", "+");
            byte[] cipherBytes = Convert.FromBase64String(cipherText);

			using (Aes aes = Aes.Create())
			{
				Rfc2898DeriveBytes pdb = new Rfc2898DeriveBytes(passPhrase, new byte[] { 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08, 0x09, 0x0a, 0x0b, 0x0c, 0x0d });
				aes.Key = pdb.GetBytes(32);
				aes.IV = pdb.GetBytes(16);
				using (MemoryStream ms = new MemoryStream())
				{
					using (CryptoStream cs = new CryptoStream(ms, aes.CreateDecryptor(), CryptoStreamMode.Write))
					{
						cs.Write(cipherBytes, 0, cipherBytes.Length);
						cs.Close();
					}
					cipherText = Encoding.Unicode.GetString(ms.ToArray());
				}
			}

			return cipherText;
		}
	}
}
