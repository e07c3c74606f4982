// PLC stand-in: MC protocol 3E frame, ASCII, server on 127.0.0.1 (port 8000) over the same PlcMemory.
// Batch read (0401) and batch write (1401) in word units on D, R, M, X and Y; M, X and Y words pack 16 bits, lowest first.
// A request it cannot serve gets a non-zero end code (C059 unknown command/device, C061 data length wrong).
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace PlcStub
{
    public class McServer : PlcServer
    {
        public McServer(PlcMemory memory, int port = 8000) : base(memory, port)
        {
        }

        protected override void Serve(NetworkStream stream)
        {
            try
            {
                while (true)
                {
                    string header = ReadText(stream, 18);
                    string body = header == null ? null : ReadText(stream, Convert.ToInt32(header.Substring(14, 4), 16));
                    if (body == null)
                        break;
                    string end = "0000", data = "";
                    try
                    {
                        data = Handle(body.ToUpperInvariant());
                    }
                    catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException)
                    {
                        end = e is ArgumentException && e.Message == "length" ? "C061" : "C059";
                    }
                    // The route fields after D000 are fixed here, whereas a PLC repeats the
                    // network, PC, module I/O and station numbers of the request.
                    string reply = "D00000FF03FF00" + (4 + data.Length).ToString("X4") + end + data;
                    byte[] frame = Encoding.ASCII.GetBytes(reply);
                    stream.Write(frame, 0, frame.Length);
                }
            }
            catch (FormatException) { }
        }

        private static string ReadText(Stream stream, int count)
        {
            byte[] buffer = ReadExactly(stream, count);
            return buffer == null ? null : Encoding.ASCII.GetString(buffer);
        }

        /// <summary>body = timer(4) cmd(4) sub(4) device(1) '*' number(6, decimal) count(4, hex) [data, 4 hex per word]</summary>
        private string Handle(string body)
        {
            // The subcommand is never checked, so a bit-unit request (subcommand 0001) is served
            // in word units here, where a PLC answers it bit by bit.
            string cmd = body.Substring(4, 4);
            char device = body[12];
            // Every device number is parsed as decimal here, while MC protocol writes X and Y
            // numbers in hexadecimal.
            int number = int.Parse(body.Substring(14, 6));
            int count = Convert.ToInt32(body.Substring(20, 4), 16);
            StringBuilder data = new StringBuilder();
            if (cmd == "0401")
            {
                for (int i = 0; i < count; i++)
                    data.Append(GetWord(device, number, i).ToString("X4"));
            }
            else if (cmd == "1401")
            {
                if (body.Length - 24 != 4 * count)
                    throw new ArgumentException("length");
                for (int i = 0; i < count; i++)
                    SetWord(device, number, i, Convert.ToInt32(body.Substring(24 + 4 * i, 4), 16));
                if (device == 'M')
                    Memory.CoilsWritten(PlcMemory.MBase + number, 16 * count);
            }
            else
            {
                throw new FormatException(cmd);
            }
            return data.ToString();
        }

        private bool[] Bits(char device, ref int number)
        {
            switch (device)
            {
                case 'M': number += PlcMemory.MBase; return Memory.Coil;
                case 'Y': return Memory.Coil;
                case 'X': return Memory.DI;
                default: return null;
            }
        }

        private int GetWord(char device, int number, int i)
        {
            if (device == 'D' || device == 'R')
                return Memory.HR[(device == 'R' ? PlcMemory.RBase : 0) + number + i];
            bool[] bits = Bits(device, ref number) ?? throw new FormatException(device.ToString());
            int word = 0;
            for (int j = 0; j < 16; j++)
                if (bits[number + 16 * i + j])
                    word |= 1 << j;
            return word;
        }

        private void SetWord(char device, int number, int i, int word)
        {
            if (device == 'D' || device == 'R')
            {
                Memory.HR[(device == 'R' ? PlcMemory.RBase : 0) + number + i] = (ushort)word;
                return;
            }
            bool[] bits = Bits(device, ref number) ?? throw new FormatException(device.ToString());
            for (int j = 0; j < 16; j++)
                bits[number + 16 * i + j] = (word >> j & 1) != 0;
        }
    }
}
