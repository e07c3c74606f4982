/*
 * Defines four liquid-handling steps, MG_WASH, ELUTION, RINSE and MIX_API, that follow one
 * pattern. Each constructor reads a volume that is either a number, converted to a pulse count by
 * FunctionProcessor.CalculateVollume, or a PreDefineVolume name, plus a repeat count and VelocityV
 * speed names. GetCommand packs one ten-int row: the pulse count in slot 1, the repeat count in
 * slot 2 and the wait time in slot 3 (0 for MG_WASH). Slot 4 holds a value that
 * ConvertIntArrayToAInt builds from a three-byte array of the two speed codes and the
 * predefined-volume code.
 */
using System;
using System.Collections.Generic;

namespace PCRPrepare
{
    class FunctionMGWashAPI:FunctionBase
    {
        /// <summary>
        /// Pulse count for a numeric volume. It stays 0 when a volume name is given, and GetCommand
        /// relies on that 0 to choose the predefined-volume encoding.
        /// </summary>
        public int nCalculatedVollume;
        public int nTime;
        public int nDelayTime;
        public VelocityV velocity1;
        public VelocityV velocity2;
        public PreDefineVolume preDefineVollume;
        public int nWait = 0;
        public FunctionMGWashAPI(string volume, string times, string Wait, string Mspeed_1, string Mspeed_2)
        {
            this.BaseFunctionName = BasicFunction.MG_WASH;
            // int.TryParse writes 0 on failure, so non-numeric text leaves the pulse count at 0
            // and is read as a PreDefineVolume name instead; an unknown name leaves
            // preDefineVollume at its default.
            if (int.TryParse(volume,out nCalculatedVollume))
            {
                nCalculatedVollume = FunctionProcessor.CalculateVollume(nCalculatedVollume);
            }
            else
            {
                Enum.TryParse(volume, out preDefineVollume);
            }
            // times and Wait must be whole numbers or int.Parse throws, while an unknown speed
            // name just yields the VelocityV default.
            nTime = int.Parse(times);
            nDelayTime = int.Parse(Wait);
            Enum.TryParse(Mspeed_1, out velocity1);
            Enum.TryParse(Mspeed_2, out velocity2);
        }
        public override List<int[]> GetCommand()
        {
            List<int[]> getBack = new List<int[]>();
            int[] arg = new int[10];
            arg[0] = (int)BaseFunctionName;
            // A row carries exactly one volume form: either the pulse count in slot 1 with a 0
            // third byte, or 0 in slot 1 with the predefined-volume code as the third byte.
            if (nCalculatedVollume != 0)
			{
				arg[1] = nCalculatedVollume;
				arg[2] = nTime;
				arg[3] = 0;
				arg[4] = FunctionProcessor.ConvertIntArrayToAInt(new byte[] { (byte)velocity1, (byte)velocity2, 0 });
			}
            else
            {
                arg[1] = 0;
                arg[2] = nTime;
                arg[3] = 0;
                arg[4] = FunctionProcessor.ConvertIntArrayToAInt(new byte[] { (byte)velocity1, (byte)velocity2, (byte)preDefineVollume }); 
            }
            getBack.Add(arg);
            return getBack;
        }
    }



    /// <summary>
    /// ELUTION step, parsed like MG_WASH, but its row also carries the parsed wait time in slot 3.
    /// </summary>
    class FunctionElutionAPI : FunctionBase
    {
        public int nCalculatedVollume;
        public int nTime;
        public int nDelayTime;
        public VelocityV velocity1;
        public VelocityV velocity2;
        public PreDefineVolume preDefineVollume;
        public int nWait = 0;
        public FunctionElutionAPI(string volume, string times, string Wait, string Mspeed_1, string Mspeed_2)
        {
            this.BaseFunctionName = BasicFunction.ELUTION;
            if (int.TryParse(volume, out nCalculatedVollume))
            {
                nCalculatedVollume = FunctionProcessor.CalculateVollume(nCalculatedVollume);
            }
            else
            {
                Enum.TryParse(volume, out preDefineVollume);
            }
            nTime = int.Parse(times);
            nDelayTime = int.Parse(Wait);
            Enum.TryParse(Mspeed_1, out velocity1);
            Enum.TryParse(Mspeed_2, out velocity2);
        }
        public override List<int[]> GetCommand()
        {
            List<int[]> getBack = new List<int[]>();
            int[] arg = new int[10];
            arg[0] = (int)BaseFunctionName;

            // Same branch rule as the other steps: a nonzero pulse count excludes the
            // predefined-volume byte.
            if (nCalculatedVollume != 0)
            {
                arg[1] = nCalculatedVollume;
                arg[2] = nTime;
                arg[3] = nDelayTime;
                arg[4] = FunctionProcessor.ConvertIntArrayToAInt(new byte[] { (byte)velocity1, (byte)velocity2, 0 });
            }
            else
            {
                arg[1] = 0;
                arg[2] = nTime;
                arg[3] = nDelayTime;
                arg[4] = FunctionProcessor.ConvertIntArrayToAInt(new byte[] { (byte)velocity1, (byte)velocity2, (byte)preDefineVollume });
            }
            getBack.Add(arg);
            return getBack;
        }
    }
    /// <summary>
    /// RINSE step. It takes one speed and no wait, so velocity2 and nDelayTime keep their zero
    /// defaults and are sent as 0.
    /// </summary>
    class FunctionRinseAPI : FunctionBase
    {
        public int nCalculatedVollume;
        public int nTime;
        public int nDelayTime;
        public VelocityV velocity1;
        public VelocityV velocity2;
        public PreDefineVolume preDefineVollume;
        public int nWait = 0;
        public FunctionRinseAPI(string volume, string times, string Mspeed_1)
        {
            this.BaseFunctionName = BasicFunction.RINSE;
            if (int.TryParse(volume, out nCalculatedVollume))
            {
                nCalculatedVollume = FunctionProcessor.CalculateVollume(nCalculatedVollume);
            }
            else
            {
                Enum.TryParse(volume, out preDefineVollume);
            }
            nTime = int.Parse(times);
            Enum.TryParse(Mspeed_1, out velocity1);
        }
        public override List<int[]> GetCommand()
        {
            List<int[]> getBack = new List<int[]>();
            int[] arg = new int[10];
            arg[0] = (int)BaseFunctionName;
            // With a numeric volume the row is function code, pulse count, repeat count, 0 and the
            // packed speed value.
            if (nCalculatedVollume != 0)
            {
                arg[1] = nCalculatedVollume;
                arg[2] = nTime;
                arg[3] = nDelayTime;
                arg[4] = FunctionProcessor.ConvertIntArrayToAInt(new byte[] { (byte)velocity1, (byte)velocity2, 0 });
            }
            else
            {
                arg[1] = 0;
                arg[2] = nTime;
                arg[3] = nDelayTime;
                arg[4] = FunctionProcessor.ConvertIntArrayToAInt(new byte[] { (byte)velocity1, (byte)velocity2, (byte)preDefineVollume });
            }
            getBack.Add(arg);
            return getBack;
        }
    }
    /// <summary>
    /// MIX_API step, parsed and encoded like ELUTION but under its own function code.
    /// </summary>
    class FunctionMixAPI : FunctionBase
    {
        public int nCalculatedVollume;
        public int nTime;
        public int nDelayTime;
        public VelocityV velocity1;
        public VelocityV velocity2;
        public PreDefineVolume preDefineVollume;
        public int nWait = 0;
        public FunctionMixAPI(string volume, string times, string Wait, string Mspeed_1, string Mspeed_2)
        {
            this.BaseFunctionName = BasicFunction.MIX_API;
            if (int.TryParse(volume, out nCalculatedVollume))
            {
                nCalculatedVollume = FunctionProcessor.CalculateVollume(nCalculatedVollume);
            }
            else
            {
                Enum.TryParse(volume, out preDefineVollume);
            }
            nTime = int.Parse(times);
            nDelayTime = int.Parse(Wait);
            Enum.TryParse(Mspeed_1, out velocity1);
            Enum.TryParse(Mspeed_2, out velocity2);
        }
        public override List<int[]> GetCommand()
        {
            List<int[]> getBack = new List<int[]>();
            int[] arg = new int[10];
            arg[0] = (int)BaseFunctionName;
            // A numeric volume whose CalculateVollume result is 0 also lands in the predefined
            // branch, with the default volume code as the third byte.
            if (nCalculatedVollume != 0)
            {
                arg[1] = nCalculatedVollume;
                arg[2] = nTime;
                arg[3] = nDelayTime;
                arg[4] = FunctionProcessor.ConvertIntArrayToAInt(new byte[] { (byte)velocity1, (byte)velocity2, 0 });
            }
            else
            {
                arg[1] = 0;
                arg[2] = nTime;
                arg[3] = nDelayTime;
                arg[4] = FunctionProcessor.ConvertIntArrayToAInt(new byte[] { (byte)velocity1, (byte)velocity2, (byte)preDefineVollume });
            }
            getBack.Add(arg);
            return getBack;
        }
    }
}
