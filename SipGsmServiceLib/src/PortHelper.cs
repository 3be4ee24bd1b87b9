/*
 * Returns the port numbers reported by SipGsmLib.dll, enumerating the ports, reading each by index
 * and then releasing the enumeration.
 */
using System.Runtime.InteropServices;

namespace SipGsmServiceLib
{
    public static class PortHelper
    {

        [DllImport("SipGsmLib.dll", CharSet = CharSet.Unicode)]
        static extern int SIPGSM_EEnumeratePorts();
        [DllImport("SipGsmLib.dll", CharSet = CharSet.Unicode)]
        static extern bool SIPGSM_EGetPortNumber(int index, ref int pNumber);
        [DllImport("SipGsmLib.dll", CharSet = CharSet.Unicode)]
        static extern void SIPGSM_EDestroyPorts();

        public static int[] GetPorts()
        {
            // The count returned here sets the array size and the valid indexes 0 to count - 1; a
            // count of 0 gives an empty array.
            int count = SIPGSM_EEnumeratePorts();
            int[] numbers = new int[count];
            for (int i = 0; i < count; i++)
            {
                int portnumber = 0;
                // A slot whose lookup returns false stays 0 in the result.
                if (SIPGSM_EGetPortNumber(i, ref portnumber))
                {
                    numbers[i] = portnumber;
                }
            }
            // Called after all lookups, since the indexes refer to this enumeration.
            SIPGSM_EDestroyPorts();
            return numbers;
        }
    }
}
