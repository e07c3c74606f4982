// PLC stand-in: the memory behind the Modbus TCP and MC protocol servers, the run rule and the scan count rule.
// Map (as the program's Modbus channel addresses it): D n = HR n, R n = HR 9000+n, M n = coil 8192+n,
// Y n = coil n, X n = DI n. D1510..D1519 (the machine ID) are never seeded.
// Run rule: writing M55 on while M142 is off sets M142 (busy), steps D9 from 0 up to D7 (one step per 50 ms),
// then sets M6 (finished) and clears M142.
// Scan count rule (primary tubes, as HandBarcode reads it): writing M418 on sets D158 to 1, the count of the first
// tube; each M417 written off while M418 is on adds one, so D158 holds the next tube's count before its code comes.
using System;
using System.IO;
using System.Threading;

namespace PlcStub
{
    public class PlcMemory
    {
        public const int RBase = 9000;
        public const int MBase = 8192;

        public readonly ushort[] HR = new ushort[65536];
        public readonly bool[] Coil = new bool[65536];
        public readonly bool[] DI = new bool[65536];

        /// <summary>Start values the main program's Home needs to start cleanly.</summary>
        public static readonly string[] HomeSeeds = { "D7908=100", "D7910=0", "D164=0", "D475=0", "M3=0" };

        /// <summary>Sets one device from a line such as "D7908=100", "R5=1", "M3=0", "X2=1" or "Y4=1".</summary>
        public void Seed(string line)
        {
            string[] kv = line.Split('=');
            string name = kv[0].Trim().ToUpperInvariant();
            int n = int.Parse(name.Substring(1));
            int v = int.Parse(kv[1].Trim());
            if (name[0] == 'D' && n >= 1510 && n <= 1519)
                throw new ArgumentException("D1510..D1519 hold the machine ID and are never seeded: " + line);
            switch (name[0])
            {
                case 'D': HR[n] = (ushort)v; break;
                case 'R': HR[RBase + n] = (ushort)v; break;
                case 'M': Coil[MBase + n] = v != 0; break;
                case 'Y': Coil[n] = v != 0; break;
                case 'X': DI[n] = v != 0; break;
                default: throw new ArgumentException("Unknown device: " + line);
            }
        }

        /// <summary>Reads "NAME=VALUE" lines; blank lines and lines starting with # are skipped.</summary>
        public void SeedFile(string path)
        {
            foreach (string line in File.ReadAllLines(path))
                if (line.Trim().Length > 0 && !line.TrimStart().StartsWith("#"))
                    Seed(line);
        }

        /// <summary>Called by the servers after coils start..start+count-1 were written.</summary>
        public void CoilsWritten(int start, int count)
        {
            int m55 = MBase + 55, m417 = MBase + 417, m418 = MBase + 418;
            lock (this)
            {
                if (m418 >= start && m418 < start + count && Coil[m418])
                    HR[158] = 1;
                else if (m417 >= start && m417 < start + count && !Coil[m417] && Coil[m418])
                    HR[158]++;
                if (m55 < start || m55 >= start + count || !Coil[m55] || Coil[MBase + 142])
                    return;
                Coil[MBase + 142] = true;
            }
            new Thread(Run) { IsBackground = true }.Start();
        }

        private void Run()
        {
            HR[9] = 0;
            while (HR[9] < HR[7])
            {
                Thread.Sleep(50);
                HR[9]++;
            }
            Coil[MBase + 6] = true;
            Coil[MBase + 142] = false;
        }
    }
}
