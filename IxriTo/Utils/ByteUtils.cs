/*
 * Converts between byte arrays and uppercase hex text and produces one pseudo-random byte. The two
 * hex methods reverse each other for even-length input.
 */
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

namespace IxriTo.Utils
{
    public static class ByteUtils
	{
		/// <summary>
		/// Each byte becomes two uppercase digits, so {0x0A, 0xFF} gives "0AFF".
		/// </summary>
		public static string ByteArrayToHexString(byte[] bytes)
        {
            StringBuilder hexString = new StringBuilder();

            foreach (byte t in bytes)
            {
                hexString.Append(t.ToString("X2"));
            }

            return hexString.ToString();
        }

		public static byte RandomByte()
		{
			Random rnd = new Random();

			// Random.Next excludes its upper bound, so the result ranges from 0 to 254.
			return (byte) rnd.Next(0, 255);
		}

	    public static byte[] HexStringToByteArray(string hexString)
	    {
	        if (hexString.Length % 2 != 0)
	        {
	            throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "The binary key cannot have an odd number of digits: {0}", hexString));
	        }

	        // There are two digits per byte, so "0AFF" (length 4) fills data[0]=0x0A and
	        // data[1]=0xFF. An empty string yields an empty array.
	        byte[] data = new byte[hexString.Length / 2];
	        for (int index = 0; index < data.Length; index++)
	        {
	            string byteValue = hexString.Substring(index * 2, 2);
	            data[index] = byte.Parse(byteValue, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
	        }

	        return data;
	    }
	}
}
