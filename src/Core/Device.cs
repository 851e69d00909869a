/*
 * Produces a numeric machine id that is saved in a file under the working directory's assets
 * folder. When no usable saved id exists, GetMachineId derives a new one from an MD5 hash of the
 * BIOS serial number mixed with random factors and writes it out. A freshly generated id therefore
 * differs between generations, and only the file keeps it stable.
 */
using System.Management;
using System.Security.Cryptography;
using System.Text;
using Openlabs.Mgcxm.Assets;
using SolneZo.Core.Utilities;

namespace SolneZo.Core;

public static class Device {
    private const string ASSET_NAME = "deviceMachineId.txt";
    private const string FILE_PATH = "/assets/deviceMachineId.txt";

    private static FileAsset _deviceIdFileAsset;
    
    public static long GetMachineId() {
        // Delete an unused leftover file
        if (File.Exists(Environment.CurrentDirectory + "/assets/machineId.txt"))
            File.Delete(Environment.CurrentDirectory + "/assets/machineId.txt");

        long machineId = 0;
        if (File.Exists(Environment.CurrentDirectory + FILE_PATH)) {
            // Blocks on the asynchronous load. Text that is not a valid long makes long.Parse
            // throw out of this method, while an empty file or a stored 0 falls through to
            // generating a new id.
            _deviceIdFileAsset = AssetManager.Load<FileAsset>(ASSET_NAME).Result;
            var idData = _deviceIdFileAsset.ReadString();
            var id = string.IsNullOrEmpty(idData) ? 0 : long.Parse(idData);
            if (id != 0) {
                return id;
            }
        }

        try {
            var systemId = GetSystemId();
            // Shift binds tighter than ^, so the middle term is the sum XOR (10 >> n) with n from
            // 2 to 5, which flips the sum by 2, 1 or 0. The prefix length runs from 0 to Length -
            // 1, and the final factor runs from 1 to 24.
            machineId = (StringUtils.GetSum(systemId) * (StringUtils.GetSum(systemId)^10 >> Random.Shared.Next(2,6)) + (StringUtils.GetSum(systemId.Substring(0, Random.Shared.Next(0, systemId.Length))) << 2)) * Random.Shared.Next(1, 25);
            File.WriteAllText(Environment.CurrentDirectory + FILE_PATH, Math.Abs(machineId).ToString());
        } catch {
            var id = Random.Shared.Next(9000000, 900000000); // Cheap and quick feasible machine unique ID
            machineId = id;
            File.WriteAllText(Environment.CurrentDirectory + FILE_PATH, id.ToString());
        }
        // The abs value is both saved and returned, so later calls read the same id.
        return Math.Abs(machineId);
    }

    public static string GetSystemId() {
        return ComputeHash(GetBiosSerialNumber());
    }

    /// <summary>
    /// Reads only the first WMI result. On a query error the empty string is kept, so every machine
    /// that fails here hashes the same input.
    /// </summary>
    private static string GetBiosSerialNumber() {
        string biosSerialNumber = "";
        try {
            using (var searcher = new ManagementObjectSearcher("SELECT SerialNumber FROM Win32_BIOS")) {
                foreach (var item in searcher.Get()) {
                    biosSerialNumber = item["SerialNumber"].ToString();
                    break;
                }
            }
        } catch (Exception ex) {
            Console.WriteLine("Error retrieving BIOS serial number: " + ex.Message);
        }
        return biosSerialNumber;
    }

    /// <summary>
    /// Produces 32 uppercase hex characters, two for each of MD5's 16 bytes.
    /// </summary>
    private static string ComputeHash(string input) {
        using (MD5 md5 = MD5.Create()) {
            byte[] inputBytes = Encoding.UTF8.GetBytes(input);
            byte[] hashBytes = md5.ComputeHash(inputBytes);

            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < hashBytes.Length; i++) {
                sb.Append(hashBytes[i].ToString("X2"));
            }
            return sb.ToString();
        }
    }
}
