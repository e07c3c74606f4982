// PLC stand-in: Modbus TCP server on 127.0.0.1 (port 502) over a PlcMemory.
// Function codes 1, 2, 3, 4, 5, 6, 15 and 16; any other gets exception 01, an address past the end exception 02.
// With Delta set, FC2 reads the coil table (the Delta channel writes M by FC5 and reads it by FC2).
using System;
using System.IO;
using System.Net.Sockets;

namespace PlcStub
{
    public class ModbusServer : PlcServer
    {
        public bool Delta;

        public ModbusServer(PlcMemory memory, int port = 502) : base(memory, port)
        {
        }

        protected override void Serve(NetworkStream stream)
        {
            while (true)
            {
                byte[] header = ReadExactly(stream, 7);
                int len = header == null ? 0 : header[4] << 8 | header[5];
                byte[] pdu = len < 2 ? null : ReadExactly(stream, len - 1);
                if (pdu == null)
                    break;
                byte[] reply;
                try
                {
                    reply = Handle(pdu);
                }
                catch (IndexOutOfRangeException)
                {
                    reply = new byte[] { (byte)(pdu[0] | 0x80), 2 };
                }
                byte[] frame = new byte[7 + reply.Length];
                Array.Copy(header, frame, 4);
                frame[4] = (byte)((reply.Length + 1) >> 8);
                frame[5] = (byte)(reply.Length + 1);
                frame[6] = header[6];
                reply.CopyTo(frame, 7);
                stream.Write(frame, 0, frame.Length);
            }
        }

        private byte[] Handle(byte[] p)
        {
            int fc = p[0];
            int address = p[1] << 8 | p[2];
            int count = p[3] << 8 | p[4];
            byte[] reply;
            switch (fc)
            {
                case 1:
                case 2:
                    bool[] bits = fc == 1 || Delta ? Memory.Coil : Memory.DI;
                    reply = new byte[2 + (count + 7) / 8];
                    reply[1] = (byte)((count + 7) / 8);
                    for (int i = 0; i < count; i++)
                        if (bits[address + i])
                            reply[2 + i / 8] |= (byte)(1 << (i % 8));
                    break;
                case 3:
                case 4:
                    // No quantity limit is checked here, while the Modbus standard caps a register
                    // read at 125 and answers exception 03 beyond that.
                    reply = new byte[2 + 2 * count];
                    reply[1] = (byte)(2 * count);
                    for (int i = 0; i < count; i++)
                    {
                        reply[2 + 2 * i] = (byte)(Memory.HR[address + i] >> 8);
                        reply[3 + 2 * i] = (byte)Memory.HR[address + i];
                    }
                    break;
                case 5:
                    // Any value whose high byte is not FF turns the coil off here, while the
                    // Modbus standard accepts only FF00 or 0000 and answers exception 03 to
                    // anything else.
                    Memory.Coil[address] = p[3] == 0xFF;
                    Memory.CoilsWritten(address, 1);
                    reply = new byte[5];
                    Array.Copy(p, reply, 5);
                    break;
                case 6:
                    Memory.HR[address] = (ushort)count;
                    reply = new byte[5];
                    Array.Copy(p, reply, 5);
                    break;
                case 15:
                    for (int i = 0; i < count; i++)
                        Memory.Coil[address + i] = (p[6 + i / 8] >> (i % 8) & 1) != 0;
                    Memory.CoilsWritten(address, count);
                    reply = new byte[5];
                    Array.Copy(p, reply, 5);
                    break;
                case 16:
                    for (int i = 0; i < count; i++)
                        Memory.HR[address + i] = (ushort)(p[6 + 2 * i] << 8 | p[7 + 2 * i]);
                    reply = new byte[5];
                    Array.Copy(p, reply, 5);
                    break;
                default:
                    return new byte[] { (byte)(fc | 0x80), 1 };
            }
            reply[0] = (byte)fc;
            return reply;
        }
    }
}
