// PLC stand-in, run as a process: Modbus TCP on 127.0.0.1:502 and MC 3E ASCII on 127.0.0.1:8000 over one memory.
// Usage: PlcStub.exe [--delta] [--no-home-seeds] [--seed D7908=100]... [--seed-file FILE]...
// Home's start values (PlcMemory.HomeSeeds) are seeded unless --no-home-seeds; D1510..D1519 never are.
using System;
using System.Threading;

namespace PlcStub
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            PlcMemory memory = new PlcMemory();
            ModbusServer modbus = new ModbusServer(memory);
            if (Array.IndexOf(args, "--no-home-seeds") < 0)
                foreach (string seed in PlcMemory.HomeSeeds)
                    memory.Seed(seed);
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--delta": modbus.Delta = true; break;
                    case "--no-home-seeds": break;
                    case "--seed": memory.Seed(args[++i]); break;
                    case "--seed-file": memory.SeedFile(args[++i]); break;
                    default:
                        Console.Error.WriteLine("Usage: PlcStub.exe [--delta] [--no-home-seeds] [--seed D7908=100]... [--seed-file FILE]...");
                        return 2;
                }
            }
            modbus.Start();
            new McServer(memory).Start();
            Console.WriteLine("PLC stand-in: Modbus TCP on 127.0.0.1:502" + (modbus.Delta ? " (delta)" : "") + ", MC 3E ASCII on 127.0.0.1:8000");
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
