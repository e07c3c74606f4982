// Serial heater stand-in, run as a process: Modbus RTU slave 2 on one end of a pseudo-terminal pair from socat,
// the program's serial end being the other. Register 0x1001 is the measured temperature (PV), 0x1002 the set
// temperature (SV), both in 0.1 °C; FC03 reads them, FC06 writes SV and is echoed; PV moves toward SV by up to
// 1.0 °C per read. Usage:
//   socat pty,rawer,link=/tmp/ttyHEATER pty,rawer,link=/tmp/ttyPROGRAM &
//   mono HeaterStub.exe /tmp/ttyHEATER        (the program connects to /tmp/ttyPROGRAM)
using System;
using System.IO;

namespace HeaterStub
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            // Unbuffered: a buffered FileStream on a tty under Mono writes the bytes it has read back out.
            using (FileStream port = new FileStream(args[0], FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 1))
                new HeaterSlave().Serve(port);
            return 0;
        }
    }

    public class HeaterSlave
    {
        public const byte SlaveId = 2;
        public int PV = 250, SV = 250;

        /// <summary>Answers 8-byte requests (FC03, FC06) until the stream ends; bytes that do not start a valid frame are dropped.</summary>
        public void Serve(Stream port)
        {
            byte[] frame = new byte[8];
            int n = 0;
            while (true)
            {
                int b = port.ReadByte();
                if (b < 0) return;
                frame[n++] = (byte)b;
                if (n < frame.Length) continue;
                byte[] crc = Crc(frame, 6);
                if (frame[0] != SlaveId || frame[6] != crc[0] || frame[7] != crc[1])
                {
                    Array.Copy(frame, 1, frame, 0, --n);
                    continue;
                }
                n = 0;
                byte[] reply = Answer(frame);
                port.Write(reply, 0, reply.Length);
                port.Flush();
            }
        }

        byte[] Answer(byte[] req)
        {
            int address = req[2] << 8 | req[3], value = req[4] << 8 | req[5];
            if (req[1] == 6 && address == 0x1002)
            {
                SV = value;
                return req;
            }
            if (req[1] == 3 && address >= 0x1001 && address + value <= 0x1003)
            {
                PV += Math.Max(-10, Math.Min(10, SV - PV));
                byte[] reply = new byte[3 + 2 * value + 2];
                reply[0] = SlaveId; reply[1] = 3; reply[2] = (byte)(2 * value);
                for (int i = 0; i < value; i++)
                {
                    int register = address + i == 0x1001 ? PV : SV;
                    reply[3 + 2 * i] = (byte)(register >> 8);
                    reply[4 + 2 * i] = (byte)register;
                }
                return WithCrc(reply);
            }
            return WithCrc(new byte[] { SlaveId, (byte)(req[1] | 0x80), 2, 0, 0 });
        }

        static byte[] WithCrc(byte[] reply)
        {
            byte[] crc = Crc(reply, reply.Length - 2);
            reply[reply.Length - 2] = crc[0];
            reply[reply.Length - 1] = crc[1];
            return reply;
        }

        /// <summary>Modbus CRC-16 (start 0xFFFF, polynomial 0xA001), low byte first.</summary>
        static byte[] Crc(byte[] data, int length)
        {
            int crc = 0xFFFF;
            for (int i = 0; i < length; i++)
            {
                crc ^= data[i];
                for (int j = 0; j < 8; j++)
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xA001 : crc >> 1;
            }
            return new[] { (byte)crc, (byte)(crc >> 8) };
        }
    }
}
