/*
 * Connects to a heater controller on the first serial port found, sends it a temperature of 360,
 * then starts a background thread that reads the heater's temperature about once a second and
 * writes it to D register 46 of the first Modbus channel. PLC poll replies for D9 and D10 can send
 * new temperatures to the heater. Close aborts the polling thread.
 */
using System;
using System.Text;
using System.Threading;
using System.Windows;

namespace PCRPrepare
{
    public static class HeaterControl
    {
        /// <summary>
        /// Null until a connection succeeds, so Close does nothing if ConnectToHeater never
        /// connected.
        /// </summary>
        static Thread m_KeepCommunicate;
        public static bool ConnectToHeater()
        {
            String[] strPort = SerialPortTest.SerialPortFunction.GetSerialPorts();
            if(strPort.Length == 0)
            {
                return false;
            }

            // Only the first listed port is tried, and no other port is tried if it fails.
            bool bConnect = SerialPortTest.SerialPortFunction.ConnectToComPort(strPort[0]);
            if(bConnect)
            {
                SetTemp(360);
                m_KeepCommunicate = new Thread(KeepCommunicate); ;
                m_KeepCommunicate.Start();
                return true;
            }
            else
                return false;
        }

        public static void Close()
        {
            if (m_KeepCommunicate != null)
            {
                m_KeepCommunicate.Abort();
            }
        }

        /// <summary>
        /// Home subscribes this to the PLC channel's poll replies once the heater is connected: the run's line
        /// (D9, "MonitorCurrentLine") and basic function (D10, "MonitorCurrentBasicFunction") go on to the
        /// handler below.
        /// </summary>
        public static void ModbusChannel_ThreadingCMDResponseCallback(PLCCommunicateTool.ReadCMD ThreadingCMD)
        {
            if (ThreadingCMD.Message == "MonitorCurrentLine" || ThreadingCMD.Message == "MonitorCurrentBasicFunction")
            {
                ModbusChannel_MonitorValueCallback(new int[] { ThreadingCMD.nStartAddress }, (int[])ThreadingCMD.result);
            }
        }

        private delegate void DeviceChangeInvoker(int[] nDevice, int[] nValue);
        private static void ModbusChannel_MonitorValueCallback(int[] nMonitorDevice, int[] nValue)
        {
            // Device and value arrays are read in step by index; the callback above passes one
            // element in each.
            for (int i = 0; i != nMonitorDevice.Length; ++i)
            {                
                switch (nMonitorDevice[i])
                {
                    case 9:
                        // The run's line is compared with D7. A match sends 360 again.
                        if(nValue[i] == MODBUSTest.ModbusManager.modbusChannels[0].ReadDValue(7, 1)[0])
                        {
                            //heater control
                            SetTemp(360);
                        }
                        break;
                    case 10:
                        // A value that is not Heater, including one outside the enum, sends
                        // nothing.
                        BasicFunction Function = (BasicFunction)nValue[i];

                        if (Function == BasicFunction.Heater)
                        {
                            int nSetTemp = MODBUSTest.ModbusManager.modbusChannels[0].ReadDValue(11, 1)[0];
                            SetTemp(nSetTemp);
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        public static void SetTemp(int nTemp)
        {
            // On a little-endian machine byteTemp[0] is the low byte, so the frame ends high byte
            // first. For example, 360 = 0x0168 gives 0x01, 0x68. Bytes above the low 16 bits are
            // dropped.
            byte[] byteTemp = BitConverter.GetBytes(nTemp);

            SerialPortTest.SerialPortFunction.SendData( new byte[] { 2, 6, 16, 2, byteTemp[1], byteTemp[0] });
        }

        public static void ReadTemp()
        {
            byte[] byteTemp = SerialPortTest.SerialPortFunction.GetData( new byte[] { 2, 3, 16, 1, 0, 1 });
            if(byteTemp != null && byteTemp.Length == 7)
            {
                // Only a 7-byte reply is used. Bytes 3 and 4 form the value high byte first, so
                // 0x01, 0x68 gives 360. Null or any other length writes nothing.
                int nTempPV = byteTemp[3] * 256 + byteTemp[4];

                MODBUSTest.ModbusManager.modbusChannels[0].WriteDValue(46, nTempPV);
            }
        }

        static void KeepCommunicate()
        {

            // Runs until aborted. An exception is swallowed and skips the Sleep, so the next read
            // starts at once.
            while(true)
            {
                try
                {
                    ReadTemp();
                    Thread.Sleep(1000);
                }
                catch
                {

                }
            }

        }
    }
}
