/*
 * Builds a hardware code by reading one serial or identifier and returning its hash from Crypt.
 * Values come from HddSerial for the disk or from WMI queries for CPU ProcessorId, baseboard,
 * BIOS, PCI network adapter MAC and OS serial, which are numbered 1 to 6. The indexed overload
 * reads one chosen source and can step through several CPUs or adapters. The ref methods walk a
 * fixed order of sources, stop at the first that passes its checks and write its number into
 * hwbase. Exceptions are swallowed: the ref methods then return the hash of empty input with
 * hwbase 0, and the indexed overload does the same at index 0.
 */
using System;

using System.Management;

namespace SipGsmServiceLib.Objects {
    /// <summary>
    /// Holds only static methods; the private constructor stops instances from being created.
    /// </summary>
    public class WMI {
        private WMI() {
        }

        /// <summary>
        /// Reads one source, chosen by hwbase 1 to 6. index picks the n-th qualifying CPU (source
        /// 2) or PCI adapter (source 5); every other source accepts only index 0. An unknown
        /// hwbase, or an exception, returns the hash of empty input at index 0 and "" after it. A source that yields nothing
        /// returns "".
        /// </summary>
        public static string GetHWCodeSimple(int hwbase, int index) {
            // Any exception from HddSerial, a WMI query or a Crypt call lands in the catch below
            // and takes the fallback after it, instead of returning "" for that source.
            try {
                string result= "";
                ManagementObjectSearcher searcher= null;
                ManagementObjectCollection col= null;

                // Each case returns from inside itself, so control leaves the switch only for a
                // hwbase outside 1 to 6.
                switch(hwbase) {
                    case 1: {
                            // The disk serial is a single value, so any index above 0 has nothing
                            // to find.
                            if(index > 0) {
                                return "";
                            }

                            // [1] HDD serial
                            string hwcode= HddSerial.GetHDDSerial().Trim();
                            // The hash is taken before the checks but is returned only when the
                            // serial passes them.
                            result= Crypt.GetMD5_ASCII(hwcode);
                            // Accepts only a trimmed serial of exactly 40 characters that does not
                            // begin with the fixed prefix; a 39- or 41-character serial, or one
                            // starting with that prefix, is rejected.
                            if(hwcode != "" && hwcode.Length == 40 && !hwcode.StartsWith("3030303030")) {
                                hwbase= 1;
                                return result;
                            }
                        }
                        // A rejected disk serial gives "", not the empty-input hash, so at index 0
                        // an empty source and a thrown exception give different results.
                        return "";
                    case 2: {
                            // [2] CPU-id
                            string idfind= "";

                            searcher= new ManagementObjectSearcher();
                            searcher.Query= new SelectQuery("Select ProcessorId From Win32_Processor");
                            col= searcher.Get();

                            // Counts qualifying ProcessorId values seen so far; only ids of at
                            // least 10 trimmed characters count toward the index.
                            int findindex= 0;
                            foreach(ManagementObject info in col) {
                                foreach(PropertyData data in info.Properties) {
                                    if(data.Value != null) {
                                        string hwcode= "";

                                        if(data.Name.Equals("ProcessorId")) {
                                            string uret= data.Value.ToString().Trim();
                                            // Blank or shorter ids leave hwcode empty and are
                                            // skipped without advancing findindex.
                                            if(uret != "" && uret.Length >= 10) {
                                                hwcode= uret;
                                            }

                                            if(hwcode != "") {
                                                // Example with index 1 and qualifying ids A then B:
                                                // A matches at findindex 0, which is not 1, so
                                                // findindex becomes 1; B then meets findindex 1 and
                                                // becomes idfind.
                                                if(findindex == index) {
                                                    idfind= hwcode;
                                                    // This break leaves only the property loop of the
                                                    // current processor; the loop over processors
                                                    // carries on.
                                                    break;
                                                }
                                                findindex++;
                                            }
                                        }
                                    }
                                }
                            }
                            // Empty when no qualifying id reached the requested index, e.g. index
                            // 2 with only two qualifying processors, and "" is returned.
                            if(idfind != "") {
                                hwbase= 2;
                                result= Crypt.GetMD5_ASCII(idfind);
                                return result;
                            }
                        }
                        return "";
                    case 3: {
                            if(index > 0) {
                                return "";
                            }

                            // [3] SerialNumber of MB
                            string hwcode= "";

                            searcher= new ManagementObjectSearcher();
                            searcher.Query= new SelectQuery("SELECT SerialNumber FROM Win32_BaseBoard");
                            col= searcher.Get();

                            // With several baseboard rows, a later qualifying serial overwrites an
                            // earlier one.
                            foreach(ManagementObject info in col) {
                                foreach(PropertyData data in info.Properties) {
                                    if(data.Value != null) {
                                        if(data.Name.Equals("SerialNumber")) {
                                            string uret= data.Value.ToString().Trim();
                                            // Besides the length rule, any serial containing "oem"
                                            // in any letter case is rejected; the ref overloads
                                            // lack this filter, so the same board serial may pass
                                            // there and fail here.
                                            if(uret != "" && uret.Length >= 10 && uret.ToLower().IndexOf("oem") < 0) {
                                                hwcode= uret;
                                            }
                                        }
                                    }
                                }
                            }

                            if(hwcode != "") {
                                hwbase= 3;
                                result= Crypt.GetMD5_ASCII(hwcode);
                                return result;
                            }
                        }
                        return "";
                    case 4: {
                            if(index > 0) {
                                return "";
                            }

                            // [4] SerialNumber of BIOS
                            string hwcode= "";

                            // Same pattern as the baseboard case but without the "oem" filter: the
                            // last serial of at least 10 trimmed characters wins.
                            searcher= new ManagementObjectSearcher();
                            searcher.Query= new SelectQuery("SELECT SerialNumber FROM Win32_BIOS");
                            col= searcher.Get();

                            foreach(ManagementObject info in col) {
                                foreach(PropertyData data in info.Properties) {
                                    if(data.Value != null) {
                                        if(data.Name.Equals("SerialNumber")) {
                                            string uret= data.Value.ToString().Trim();
                                            if(uret != "" && uret.Length >= 10) {
                                                hwcode= uret;
                                            }
                                        }
                                    }
                                }
                            }

                            if(hwcode != "") {
                                hwbase= 4;
                                result= Crypt.GetMD5_ASCII(hwcode);
                                return result;
                            }
                        }
                        return "";
                    case 5: {
                            // [5] MAC-address of adapter PCI
                            string adrfind= "";

                            searcher= new ManagementObjectSearcher();
                            // The query already filters on a PCI device id; the loop below checks
                            // again that the value starts with "PCI\" before the adapter counts.
                            searcher.Query= new SelectQuery("SELECT PNPDeviceId, MACAddress FROM Win32_NetworkAdapter Where PNPDeviceId like 'PCI%'");
                            col= searcher.Get();

                            int findindex= 0;
                            foreach(ManagementObject info in col) {
                                // Reset for each adapter so a MAC from one row is never paired
                                // with another row's device id.
                                string hwcode= "";
                                bool isPCI= false;

                                foreach(PropertyData data in info.Properties) {
                                    if(data.Value != null) {
                                        if(data.Name.Equals("PNPDeviceID") && data.Value.ToString().StartsWith("PCI\\")) {
                                            isPCI= true;
                                        }
                                        if(data.Name.Equals("MACAddress")) {
                                            string uret= data.Value.ToString().Trim();
                                            // The 10-character minimum applies to the raw value
                                            // before colons are removed; a 17-character
                                            // colon-separated MAC becomes 12 characters.
                                            if(uret != "" && uret.Length >= 10) {
                                                hwcode= uret.Replace(":", "");
                                            }
                                        }
                                    }
                                }
                                // Both properties must be present on the same row; an adapter
                                // lacking either is skipped without advancing findindex.
                                if(isPCI && hwcode != "") {
                                    if(findindex == index) {
                                        adrfind= hwcode;
                                        // Here break exits the adapter loop itself, so the adapter
                                        // found at the requested index is kept.
                                        break;
                                    }
                                    findindex++;
                                }
                            }
                            if(adrfind != "") {
                                hwbase= 5;
                                result= Crypt.GetMD5_ASCII(adrfind);
                                return result;
                            }
                        }
                        return "";
                    case 6: {
                            if(index > 0) {
                                return "";
                            }

                            // [6] SerialNumber of OS
                            string hwcode= "";

                            searcher= new ManagementObjectSearcher();
                            searcher.Query= new SelectQuery("SELECT SerialNumber FROM Win32_OperatingSystem");
                            col= searcher.Get();

                            // The last OS serial of at least 10 trimmed characters wins; if none
                            // qualifies, hwcode stays empty and "" is returned.
                            foreach(ManagementObject info in col) {
                                foreach(PropertyData data in info.Properties) {
                                    if(data.Value != null) {
                                        if(data.Name.Equals("SerialNumber")) {
                                            string uret= data.Value.ToString().Trim();
                                            if(uret != "" && uret.Length >= 10) {
                                                hwcode= uret;
                                            }
                                        }
                                    }
                                }
                            }

                            if(hwcode != "") {
                                hwbase= 6;
                                result= Crypt.GetMD5_ASCII(hwcode);
                                return result;
                            }
                        }
                        return "";
                }
            }
            catch { /* NO-NOP */ }

            // Reached when the switch matches no case or when any WMI call throws. The hash of
            // empty input stands for index 0 only, so a caller walking the indexes reaches "".
            hwbase= 0;
            return index > 0 ? "" : Crypt.GetMD5_ASCII("");
        }

        /// <summary>
        /// Tries the sources in the order 1 to 6 and returns the hash of the first that passes its
        /// checks, writing that number into hwbase. A later source is read only when every earlier
        /// one yields nothing. An exception at any step ends the chain at the hwbase 0 fallback, so
        /// later sources are not tried. Hashing goes through Crypt.GetMD5 rather than the
        /// Crypt.GetMD5_ASCII used by the indexed overload.
        /// </summary>
        public static string GetHWCodeSimple(ref int hwbase) {
            try {
                string result= "";
                ManagementObjectSearcher searcher= null;
                ManagementObjectCollection col= null;

                // [1] HDD serial
                string hwcode= HddSerial.GetHDDSerial().Trim();
                // Hashed before validation; the value is dropped when the checks below fail.
                result= Crypt.GetMD5(hwcode);
                if(hwcode != "" && hwcode.Length == 40 && !hwcode.StartsWith("3030303030")) {
                    hwbase= 1;
                    return result;
                }

                // [2] CPU-id
                hwcode= "";
                searcher= new ManagementObjectSearcher();
                searcher.Query= new SelectQuery("Select ProcessorId From Win32_Processor");
                col= searcher.Get();

                // With no index, each qualifying ProcessorId overwrites the previous one, so the
                // last processor listed wins.
                foreach(ManagementObject info in col) {
                    foreach(PropertyData data in info.Properties) {
                        if(data.Value != null) {
                            if(data.Name.Equals("ProcessorId")) {
                                string uret= data.Value.ToString().Trim();
                                if(uret != "" && uret.Length >= 10) {
                                    hwcode= uret;
                                }
                            }
                        }
                    }
                }
                if(hwcode != "") {
                    hwbase= 2;
                    result= Crypt.GetMD5(hwcode);
                    return result;
                }

                // [3] SerialNumber of MB
                hwcode= "";
                searcher= new ManagementObjectSearcher();
                searcher.Query= new SelectQuery("SELECT SerialNumber FROM Win32_BaseBoard");
                col= searcher.Get();

                // The last qualifying baseboard serial wins, and no "oem" filter is applied in
                // this chain.
                foreach(ManagementObject info in col) {
                    foreach(PropertyData data in info.Properties) {
                        if(data.Value != null) {
                            if(data.Name.Equals("SerialNumber")) {
                                string uret= data.Value.ToString().Trim();
                                if(uret != "" && uret.Length >= 10) {
                                    hwcode= uret;
                                }
                            }
                        }
                    }
                }
                if(hwcode != "") {
                    hwbase= 3;
                    result= Crypt.GetMD5(hwcode);
                    return result;
                }

                // [4] SerialNumber of BIOS
                hwcode= "";
                searcher= new ManagementObjectSearcher();
                searcher.Query= new SelectQuery("SELECT SerialNumber FROM Win32_BIOS");
                col= searcher.Get();

                foreach(ManagementObject info in col) {
                    foreach(PropertyData data in info.Properties) {
                        if(data.Value != null) {
                            if(data.Name.Equals("SerialNumber")) {
                                string uret= data.Value.ToString().Trim();
                                if(uret != "" && uret.Length >= 10) {
                                    hwcode= uret;
                                }
                            }
                        }
                    }
                }
                if(hwcode != "") {
                    hwbase= 4;
                    result= Crypt.GetMD5(hwcode);
                    return result;
                }

                // [5] MAC-address of adapter PCI
                hwcode= "";
                searcher= new ManagementObjectSearcher();
                searcher.Query= new SelectQuery("SELECT PNPDeviceId, MACAddress FROM Win32_NetworkAdapter Where PNPDeviceId like 'PCI%'");
                col= searcher.Get();

                foreach(ManagementObject info in col) {
                    string adapter= "";
                    bool isPCI= false;

                    foreach(PropertyData data in info.Properties) {
                        if(data.Value != null) {
                            if(data.Name.Equals("PNPDeviceID") && data.Value.ToString().StartsWith("PCI\\")) {
                                isPCI= true;
                            }
                            if(data.Name.Equals("MACAddress")) {
                                string uret= data.Value.ToString().Trim();
                                if(uret != "" && uret.Length >= 10) {
                                    adapter= uret.Replace(":", "");
                                }
                            }
                        }
                    }
                    if(isPCI && adapter != "") {
                        // Only the first qualifying PCI adapter is kept; later ones are still read
                        // but ignored because hwcode is already set.
                        if(hwcode == "") {
                            hwcode= adapter;
                        }
                    }
                }
                if(hwcode != "") {
                    hwbase= 5;
                    result= Crypt.GetMD5(hwcode);
                    return result;
                }

                // [6] SerialNumber of OS
                hwcode= "";
                searcher= new ManagementObjectSearcher();
                searcher.Query= new SelectQuery("SELECT SerialNumber FROM Win32_OperatingSystem");
                col= searcher.Get();

                foreach(ManagementObject info in col) {
                    foreach(PropertyData data in info.Properties) {
                        if(data.Value != null) {
                            if(data.Name.Equals("SerialNumber")) {
                                string uret= data.Value.ToString().Trim();
                                if(uret != "" && uret.Length >= 10) {
                                    hwcode= uret;
                                }
                            }
                        }
                    }
                }
                if(hwcode != "") {
                    hwbase= 6;
                    result= Crypt.GetMD5(hwcode);
                    return result;
                }
            }
            catch { /* NO-NOP */ }

            // Reached when all six sources yield nothing or any step throws; hwbase 0 marks this
            // case for the caller.
            hwbase= 0;
            return Crypt.GetMD5("");
        }

        /// <summary>
        /// Shorter chain of three sources: disk serial, then PCI adapter MAC, then OS serial; CPU,
        /// baseboard and BIOS are never read. hwbase takes the same numbers as in the full chain
        /// (1, 5, 6), so it names the kind of source rather than its position in this order.
        /// </summary>
        public static string GetHWCodeSimple_A(ref int hwbase) {
            try {
                string result= "";
                ManagementObjectSearcher searcher= null;
                ManagementObjectCollection col= null;

                // [1] HDD serial
                string hwcode= HddSerial.GetHDDSerial().Trim();
                result= Crypt.GetMD5(hwcode);
                if(hwcode != "" && hwcode.Length == 40 && !hwcode.StartsWith("3030303030")) {
                    hwbase= 1;
                    return result;
                }

                // [2] MAC-address of adapter PCI
                hwcode= "";
                searcher= new ManagementObjectSearcher();
                searcher.Query= new SelectQuery("SELECT PNPDeviceId, MACAddress FROM Win32_NetworkAdapter Where PNPDeviceId like 'PCI%'");
                col= searcher.Get();

                foreach(ManagementObject info in col) {
                    string adapter= "";
                    bool isPCI= false;

                    foreach(PropertyData data in info.Properties) {
                        if(data.Value != null) {
                            if(data.Name.Equals("PNPDeviceID") && data.Value.ToString().StartsWith("PCI\\")) {
                                isPCI= true;
                            }
                            if(data.Name.Equals("MACAddress")) {
                                string uret= data.Value.ToString().Trim();
                                if(uret != "" && uret.Length >= 10) {
                                    adapter= uret.Replace(":", "");
                                }
                            }
                        }
                    }
                    // The first qualifying adapter wins, as in the full chain.
                    if(isPCI && adapter != "") {
                        if(hwcode == "") {
                            hwcode= adapter;
                        }
                    }
                }
                if(hwcode != "") {
                    hwbase= 5;
                    result= Crypt.GetMD5(hwcode);
                    return result;
                }

                // [3] SerialNumber of OS
                hwcode= "";
                searcher= new ManagementObjectSearcher();
                searcher.Query= new SelectQuery("SELECT SerialNumber FROM Win32_OperatingSystem");
                col= searcher.Get();

                foreach(ManagementObject info in col) {
                    foreach(PropertyData data in info.Properties) {
                        if(data.Value != null) {
                            if(data.Name.Equals("SerialNumber")) {
                                string uret= data.Value.ToString().Trim();
                                if(uret != "" && uret.Length >= 10) {
                                    hwcode= uret;
                                }
                            }
                        }
                    }
                }
                if(hwcode != "") {
                    hwbase= 6;
                    result= Crypt.GetMD5(hwcode);
                    return result;
                }
            }
            catch { /* NO-NOP */ }

            // Same fallback as the full chain: hwbase 0 and the hash of empty input.
            hwbase= 0;
            return Crypt.GetMD5("");
        }

    }
}
