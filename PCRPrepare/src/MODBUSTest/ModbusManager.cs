using System.Collections.Generic;
using PLCCommunicateTool;

namespace MODBUSTest
{
    /// <summary>
    /// Init must run before Connect.
    /// </summary>
    static class ModbusManager
    {
        public static List<FX35ModbusCommunicateChannel> modbusChannels;

        public static void Init()
        {
            modbusChannels = new List<FX35ModbusCommunicateChannel>();
            modbusChannels.Add(new FX35ModbusCommunicateChannel());
        }

        /// <summary>
        /// Init adds a single channel, so 0 is the only valid nChannel and any other throws
        /// ArgumentOutOfRangeException. The IP is passed as four octets; the appSettings key PlcIp,
        /// when set, takes their place.
        /// </summary>
        public static void Connect(int nChannel, int nIP1, int nIP2, int nIP3, int nIP4)
        {
            string szPlcIp = System.Configuration.ConfigurationManager.AppSettings["PlcIp"];
            if (!string.IsNullOrEmpty(szPlcIp))
            {
                byte[] b = System.Net.IPAddress.Parse(szPlcIp).GetAddressBytes();
                nIP1 = b[0]; nIP2 = b[1]; nIP3 = b[2]; nIP4 = b[3];
            }
            modbusChannels[nChannel].Connect(nIP1, nIP2, nIP3, nIP4);
        }

    }
}
