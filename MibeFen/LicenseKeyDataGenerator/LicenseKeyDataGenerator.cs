/*
 * Packs license terms into a 15-byte key shown as dash-grouped hex, and unpacks such a key back
 * into the same fields. The terms are an expiry time, a project byte, two restriction flags and a
 * six-byte machine code. Bytes 0–3 hold the upper half of the expiry ticks, byte 4 the project,
 * bytes 5 and 6 the flags, and bytes 7–12 the machine code. A mask byte is XORed over bytes 0–12
 * and stored at byte 13, and byte 14 holds the XOR of all the other bytes. Only the upper four
 * tick bytes are kept, so the time read back is truncated to a multiple of 2^32 ticks, about 7
 * minutes 9.5 seconds.
 */
using MibeFen.License;
using System;
using IxriTo.Utils;
using IxriTo.License;

namespace MibeFen.LicenseKeyDataGenerator
{
    public class LicenseKeyDataGenerator
    {
        public DateTime ValidDateTime;
        public bool RestrictedUpdate;
        public bool RestrictedUsing;
        public byte Project;
        /// <summary>
        /// Hex text of the six-byte machine code. ToLicenseKey throws when it is null or empty.
        /// </summary>
        public string MachineCode;

        /// <summary>
        /// Konwertuje wszystkie aktualne dane do postaci klucza licencyjnego
        /// </summary>
        /// <returns></returns>
        public string ToLicenseKey()
        {
            // The byte order is BitConverter's; FromLicenseKey rebuilds the value with the same
            // order.
            byte[] ticks = BitConverter.GetBytes(ValidDateTime.Ticks);
            byte[] keydata = new byte[15];// 120 bity - 15 bajtów
            for (int i = 0; i < keydata.Length; i++)
                keydata[i] = 0;
            keydata[0] = ticks[4];
            keydata[1] = ticks[5];
            keydata[2] = ticks[6];
            keydata[3] = ticks[7];
            keydata[4] = Project;
            if (RestrictedUsing)
                keydata[5] = 1;
            else
                keydata[5] = 0;
            keydata[6] = 0;
            if (RestrictedUpdate)
                keydata[6] = 1;
            if (string.IsNullOrEmpty(MachineCode))
                throw new Exception("Brak kodu komputera");
            // The text must decode to at least six bytes, or the copy below throws; extra bytes
            // are ignored.
            byte[] machineCode = LicenseKey.GetComputerCodeByte(MachineCode);
            for (int j = 7; j <= 12; j++)
                keydata[j] = machineCode[j - 7];
            // The mask byte is stored in the key itself, so FromLicenseKey can undo the XOR
            // without knowing it in advance.
            keydata[keydata.Length - 2] = ByteUtils.RandomByte();
            // For example, with a mask of 0x5A, project 3 is stored as 0x59.
            for (int i = 0; i < keydata.Length - 2; i++)
                keydata[i] = (byte)(keydata[i] ^ keydata[keydata.Length - 2]);

            // sumy kontrolne
            for (int i = 0; i < keydata.Length - 1; i++)
                keydata[keydata.Length - 1] = (byte)(keydata[keydata.Length - 1] ^ keydata[i]);
            
            // Dashes are inserted from the highest index down, so the earlier positions do not
            // shift. The 30 hex characters become five groups of six.
            return ByteUtils.ByteArrayToHexString(keydata).Insert(24, "-").Insert(18, "-").Insert(12, "-").Insert(6, "-");
        }

        public void FromLicenseKeyData(LicenseKeyData key)
        {
            ValidDateTime = key.ValidDateTime;
            RestrictedUpdate = key.RestrictedUpdate;
            RestrictedUsing = key.RestrictedUsing;
            Project = key.Project;
            MachineCode = key.MachineCode;
        }


        /// <summary>
        /// Ładuje informacje o kluczu z podanego klucza licencyjnego
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public bool FromLicenseKey(string key)
        {
            try
            {
                key = key.Replace("-", ""); // '-' na razie nie są używane, można zmienić w przyszłości
                // After the dashes are removed, exactly 30 hex characters are required, which is
                // 15 bytes.
                if (key.Length != 30)
                    throw new Exception("Niewłaściwa długość klucza licencyjnego");
                byte[] keydata = IxriTo.Utils.ByteUtils.HexStringToByteArray(key);


                // sprawdzanie integralności
                byte xor = 0;
                // The check runs before unmasking, matching the order ToLicenseKey used to compute
                // it.
                for (int i = 0; i < keydata.Length - 1; i++)
                    xor ^= keydata[i];
                if (xor != keydata[keydata.Length - 1])
                    throw new Exception("Błędny klucz licencyjny (101)");
                for (int i = 0; i < keydata.Length - 2; i++)
                    keydata[i] = (byte)(keydata[i] ^ keydata[keydata.Length - 2]);

                // kod komputera
                byte[] machineCode = new byte[6];
                for (int i = 7; i <= 12; i++)
                    machineCode[i - 7] = keydata[i];
                MachineCode = ByteUtils.ByteArrayToHexString(machineCode);

                // flagi
                RestrictedUsing = keydata[5] > 0;
                RestrictedUpdate = keydata[6] > 0;

                // projekt
                Project = keydata[4];

                // data ważności
                byte[] data = new byte[8];
                // The four stored bytes return to the upper half of an eight-byte buffer whose
                // lower half is zero, which gives the truncated tick count.
                data[4] = keydata[0];
                data[5] = keydata[1];
                data[6] = keydata[2];
                data[7] = keydata[3];
                ValidDateTime = DateTime.FromBinary(BitConverter.ToInt64(data, 0));
            }
            catch (Exception)
            {
                // Any parse or check failure returns false. Fields assigned before the failure
                // keep their new values.
                return false;
            }
            return true;
        }
    }
}
