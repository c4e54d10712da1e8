/*
 * Derives a six-byte hardware code from the processor id and motherboard serial read through WMI,
 * and converts it to and from hex for license keys. GetComputerCode XORs the two ids' bytes over
 * their common length before folding the result into six bytes. GetComputerCode2 folds the
 * concatenation of both ids. GetComputerCodeStr chooses between them by its flag. An exception
 * while reading WMI leaves that id as it was before the read, and an exception while building the
 * code returns the bytes as they were at that point.
 */
using System;
using System.Linq;
using System.Management;
using System.Net.NetworkInformation;
using System.Text;

namespace MibeFen.License
{
    public static class LicenseKey
    {
        /// <summary>
        /// Ustawia dane sprzętowe o konfiguracji komputera w postaci kodu, maksymalnie 6 bajtów
        /// </summary>
        /// <returns></returns>
        public static byte[] GetComputerCode()
        {
            byte[] code = new byte[6];
            try
            {
                // procesor
                string processorId = GetProcessorId();
            
                // płyta główna
                string motherBoardId = GetMotherBoardId();

                byte[] b1 = Encoding.UTF8.GetBytes(processorId);                
                byte[] b2 = Encoding.UTF8.GetBytes(motherBoardId);

                // Mixing stops at the shorter length. For example, with a 16-byte processor id and
                // a 10-byte serial, bytes 0–9 combine both ids, bytes 10–15 are processor only,
                // and no serial byte beyond 10 is used.
                for (int i = 0; i < Math.Min(b1.Length, b2.Length); i++)
                    b1[i] = (byte)(b1[i] ^ b2[i]);

                for (int i = 0; i < code.Length; i++)
                    code[i] = 0;

                // Byte i is XORed into code[i % 6], so bytes 0, 6 and 12 all combine into code[0].
                for (int i = 0; i < b1.Length; i++)
                    code[i % code.Length] = (byte)(code[i % code.Length] ^ b1[i]);
            }
            catch (Exception)
            {
            }

            return code;
        }
        
        public static byte[] GetComputerCode2()
        {
            byte[] code = new byte[6];
            try
            {
                // procesor
                string processorId = GetProcessorId();

                // płyta główna
                string motherBoardId = GetMotherBoardId();

                // Every byte of both ids counts here. The serial starts at the offset where the
                // processor id ends; for example, after a 16-byte processor id, the serial's first
                // byte lands in code[4].
                byte[] b = Encoding.UTF8.GetBytes(processorId + motherBoardId);
                        

                for (int i = 0; i < code.Length; i++)
                    code[i] = 0;

                for (int i = 0; i < b.Length; i++)
                    code[i % code.Length] = (byte)(code[i % code.Length] ^ b[i]);
            }
            catch (Exception)
            {
            }
            return code;
        }
        

        /// <summary>
        /// Zwraca adres MAC komputera
        /// </summary>
        /// <returns></returns>
        public static string GetMAcAddress()
        {
            string macAddresses = "";
            try
            {
                // Takes the first interface that is up and is not loopback. When there is none,
                // FirstOrDefault gives null. An exception keeps the initial value.
                macAddresses = NetworkInterface.GetAllNetworkInterfaces().Where(nic => nic.OperationalStatus == OperationalStatus.Up && nic.NetworkInterfaceType != NetworkInterfaceType.Loopback).Select(nic => nic.GetPhysicalAddress().ToString()).FirstOrDefault();
            }
            catch (Exception)
            {
            }
            return macAddresses;
        }

        /// <summary>
        /// extended selects GetComputerCode2, and either way the six bytes become hex text.
        /// </summary>
        public static string GetComputerCodeStr(bool extended)
        {
            if (extended)
                return IxriTo.Utils.ByteUtils.ByteArrayToHexString(GetComputerCode2());
            else
                return IxriTo.Utils.ByteUtils.ByteArrayToHexString(GetComputerCode());
        }

        /// <summary>
        /// Turns the hex text from GetComputerCodeStr back into bytes. LicenseKeyDataGenerator
        /// copies the first six of them into a key.
        /// </summary>
        public static byte[] GetComputerCodeByte(string computerCode)
        {
            return IxriTo.Utils.ByteUtils.HexStringToByteArray(computerCode);
        }

        /// <summary>
        /// Zwraca numer procesora
        /// </summary>
        /// <returns></returns>
        private static string GetProcessorId()
        {
            string processorId = "";
            try
            {
                // When WMI returns several processors, the last one's ProcessorID wins.
                ManagementObjectSearcher mos = new ManagementObjectSearcher("Select * From Win32_processor");

                foreach (ManagementObject mo in mos.Get())
                {
                    processorId = mo["ProcessorID"].ToString();
                }
            }
            catch (Exception)
            {
            }
            return processorId;

        }

        /// <summary>
        /// Zwraca numer płyty głównej
        /// </summary>
        /// <returns></returns>
        private static string GetMotherBoardId()
        {
            string serialNumber = "";
            try
            {
                ManagementObjectSearcher mos = new ManagementObjectSearcher("SELECT * FROM Win32_BaseBoard");
                // When WMI returns several boards, the last one's serial wins.
                foreach (ManagementObject mo in mos.Get())
                {
                    serialNumber = (string)mo["SerialNumber"];
                }
            }
            catch (Exception)
            {
            }
            return serialNumber;
        }
    }


}
