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
        /// ArgumentOutOfRangeException. The IP is passed as four octets.
        /// </summary>
        public static void Connect(int nChannel, int nIP1, int nIP2, int nIP3, int nIP4)
        {
            modbusChannels[nChannel].Connect(nIP1, nIP2, nIP3, nIP4);
        }

    }
}
