/*
 * Converts a draw step's volume and speed text into one Draw command row. Speed is either a
 * VelocityV name mapped through FunctionProcessor.AVSpeed or a raw number. Volume is a number
 * converted by CalculateVollume, a PreDefineVolume name looked up in CurrentSelectParamArray, or a
 * "volume+N"/"volume-N" offset kept in DeltaVolume.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using PLCCommunicateTool;
namespace PCRPrepare
{
    class FunctionDraw:FunctionBase
    {
        public int DrawVolume;
        public int DrawPulse;
        public int DeltaVolume;
        public int Velocity = 0;
        VelocityV m_velocity;
        PreDefineVolume m_DRAWSPLIT;
        public FunctionDraw(string szVollume, string szSpeed)
        {
            BaseFunctionName = BasicFunction.Draw;
            // Numeric text such as "500" also parses as an enum value but is not a defined member,
            // so it is read as a raw velocity of 500; an unknown name fails TryParse and leaves
            // Velocity 0.
            if (Enum.TryParse(szSpeed, out m_velocity))
            {
                if (Enum.IsDefined(typeof(VelocityV), m_velocity))
                {
                    Velocity = FunctionProcessor.AVSpeed[(int)m_velocity];
                }
                else
                {
                    Velocity = int.Parse(szSpeed);
                }
            }
            
            // Plain numbers are tried first, so the enum and offset branches only see non-numeric
            // text.
            if(int.TryParse(szVollume,out DrawVolume))
            {
                DrawPulse = FunctionProcessor.CalculateVollume(DrawVolume);
            }
			else if (Enum.TryParse(szVollume, out m_DRAWSPLIT))
			{
				if (Enum.IsDefined(typeof(PreDefineVolume), m_DRAWSPLIT))
				{
					DrawPulse = FunctionProcessor.CurrentSelectParamArray[(int)m_DRAWSPLIT];
				}

			}
			else
			{
				// For "volume+20" the text after the plus gives DeltaVolume 20; for "volume-15"
				// the text after the first minus gives -15. DrawPulse stays 0 on this path.
				if (szVollume.IndexOf("volume+") != -1)
				{
					int position = szVollume.IndexOf("+");
					int szLng = szVollume.Length;
					string deltastr = szVollume.Substring(position + 1, szLng - position - 1);
					this.DeltaVolume = int.Parse(deltastr);
				}
				else if (szVollume.IndexOf("volume-") != -1)
				{
					int position = szVollume.IndexOf("-");
					int szLng = szVollume.Length;
					string deltastr = szVollume.Substring(position + 1, szLng - position - 1);
					this.DeltaVolume = 0 - int.Parse(deltastr);
				}
			}
        }
        public PreDefineVolume DrawType
        {
            get { return m_DRAWSPLIT; }
        }
        public override List<int[]> GetCommand()
        {
            // Pulse count and velocity each become a word pair, placed in slots 2-3 and 4-5; slot
            // 1 is always 0.
            int[] args = FunctionProcessor.ConvetIntTo2Words(DrawPulse);
            int[] velocity = FunctionProcessor.ConvetIntTo2Words(Velocity);
            List<int[]> getBack = new List<int[]>();
            int[] arg = new int[10];
			arg[0] = (int)BaseFunctionName;
			arg[1] = 0;
			arg[2] = args[0];
			arg[3] = args[1];
			arg[4] = velocity[0];
			arg[5] = velocity[1];
			getBack.Add(arg);
            return getBack;
        }
    }
}
