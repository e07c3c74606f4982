/*
 * Converts a named position and a speed name into a single-axis move frame. The constructor first
 * matches the position string against five fixed V-axis names, then against the XPosition,
 * YPosition, VPosition and CPosition enums in that order. It looks up the raw position and speed
 * in the matching axis tables on FunctionProcessor and turns each into a two-word pair. GetCommand
 * then lays out the function code, axis, position pair and speed pair in one ten-int frame, so it
 * needs the constructor to have matched a position.
 */
using System;
using System.Collections.Generic;

namespace PCRPrepare
{
    class FunctionMove:FunctionBase
    {
        /// <summary>
        /// Pair of words from ConvetIntTo2Words; GetCommand reads indexes 0 and 1.
        /// </summary>
        public int[] PositionCode;

        public AxisID AxisIDCode;

        public int[] VelocityCode;
        XPosition m_xPosition = new XPosition();
        YPosition m_yPosition = new YPosition();
        VPosition m_vPosition = new VPosition();
        CPosition m_cPosition = new CPosition();
/// <summary>
/// //将其他各坐标已经存储场合的命令，传换成XYVC
/// </summary>
        public FunctionMove(string Position, string Velocity)
        {
            int SpeedCount = 0; // [3],这是个 枚举类型， 对应IT位置的字符串，需要转换速度数字
            VelocityV velocityV;
            // The velocity enum value is used as the index into whichever axis speed table is
            // chosen below. A name that fails to parse leaves index 0, the first speed entry.
            if (Enum.TryParse<VelocityV>(Velocity, out velocityV))
              SpeedCount =(int)velocityV;
            
               bool processflag;
           // These V-axis names contain spaces and cannot be enum member names. They are matched
           // here as literal strings and mapped to fixed AVposition indexes 5, 14, 15, 16 and 17.
           switch (Position)
               {
               case "V_Get TIP":
                       BaseFunctionName = BasicFunction.Move;
                       PositionCode = FunctionProcessor.ConvetIntTo2Words(FunctionProcessor.AVposition[5]);   ///需采用int to 2 word的方式进行存储，因为需要考虑正负值
                       VelocityCode = FunctionProcessor.ConvetIntTo2Words(FunctionProcessor.AVSpeed[SpeedCount]);
                       processflag = false;
                       break;
               case "V_200_10ul POS":
                       BaseFunctionName = BasicFunction.Move;
                       PositionCode = FunctionProcessor.ConvetIntTo2Words(FunctionProcessor.AVposition[14]);   ///需采用int to 2 word的方式进行存储，因为需要考虑正负值
                       VelocityCode = FunctionProcessor.ConvetIntTo2Words(FunctionProcessor.AVSpeed[SpeedCount]);
                       processflag = false;
                       break;
               case "V_200_100ul POS":
                       BaseFunctionName = BasicFunction.Move;
                       PositionCode = FunctionProcessor.ConvetIntTo2Words(FunctionProcessor.AVposition[15]);   ///需采用int to 2 word的方式进行存储，因为需要考虑正负值
                       VelocityCode = FunctionProcessor.ConvetIntTo2Words(FunctionProcessor.AVSpeed[SpeedCount]);
                       processflag = false;
                       break;
               case "V_200_55ul POS":
                       BaseFunctionName = BasicFunction.Move;
                       PositionCode = FunctionProcessor.ConvetIntTo2Words(FunctionProcessor.AVposition[16]);   ///需采用int to 2 word的方式进行存储，因为需要考虑正负值
                       VelocityCode = FunctionProcessor.ConvetIntTo2Words(FunctionProcessor.AVSpeed[SpeedCount]);
                       processflag = false;
                       break;
               case "V_200_spit_45ul POS":
                       BaseFunctionName = BasicFunction.Move;
                       PositionCode = FunctionProcessor.ConvetIntTo2Words(FunctionProcessor.AVposition[17]);   ///需采用int to 2 word的方式进行存储，因为需要考虑正负值
                       VelocityCode = FunctionProcessor.ConvetIntTo2Words(FunctionProcessor.AVSpeed[SpeedCount]);
                       processflag = false;
                       break;
               default:
                       // Any other string falls through to the enum lookups below.
                       processflag = true;
                   break;
               }
            
            // The axis is set once here for all five literal cases rather than in each case.
            if (processflag==false)
            { 
            AxisIDCode = AxisID.AV;
            //ok
            }
            else if ( Enum.TryParse<XPosition>(Position, out m_xPosition))//如果可以转换
            {
                // Enums are tried in X, Y, V, C order, so a name present in more than one enum
                // resolves to the first. Enum.TryParse also accepts numeric strings, and the X
                // check takes those first.
                BaseFunctionName = BasicFunction.Move;
                AxisIDCode = AxisID.AX;
                // The enum value doubles as the index into AXposition; for example, an XPosition
                // member with value 2 reads AXposition[2].
                PositionCode = FunctionProcessor.ConvetIntTo2Words(FunctionProcessor.AXposition[(int)m_xPosition]);   ///需采用int to 2 word的方式进行存储，因为需要考虑正负值
                VelocityCode = FunctionProcessor.ConvetIntTo2Words(FunctionProcessor.AXSpeed[SpeedCount]);

            }
            else if (Enum.TryParse<YPosition>(Position, out m_yPosition))//如果可以转换
            {
                BaseFunctionName = BasicFunction.Move;
                AxisIDCode = AxisID.AY;
                PositionCode = FunctionProcessor.ConvetIntTo2Words(FunctionProcessor.AYposition[(int)m_yPosition]);//需采用int to 2 word的方式进行存储，因为需要考虑正负值
                VelocityCode = FunctionProcessor.ConvetIntTo2Words(FunctionProcessor.AYSpeed[SpeedCount]);
            }
            else if (Enum.TryParse<VPosition>(Position, out m_vPosition))//如果可以转换
            {
                BaseFunctionName = BasicFunction.Move;
                AxisIDCode = AxisID.AV;
                PositionCode = FunctionProcessor.ConvetIntTo2Words(FunctionProcessor.AVposition[(int)m_vPosition]);//需采用int to 2 word的方式进行存储，因为需要考虑正负值
                VelocityCode = FunctionProcessor.ConvetIntTo2Words(FunctionProcessor.AVSpeed[SpeedCount]);
            }
            else if (Enum.TryParse<CPosition>(Position, out m_cPosition))//如果可以转换
            {
                BaseFunctionName = BasicFunction.Move;
                AxisIDCode = AxisID.AC;
                PositionCode = FunctionProcessor.ConvetIntTo2Words(FunctionProcessor.ACposition[(int)m_cPosition]);///需采用int to 2 word的方式进行存储，因为需要考虑正负值
                VelocityCode = FunctionProcessor.ConvetIntTo2Words(FunctionProcessor.ACSpeed[SpeedCount]);
            }
          
        }
        /// <summary>
        /// Reads PositionCode and VelocityCode directly, so the constructor must have matched a
        /// position and set both arrays.
        /// </summary>
        public override List<int[]> GetCommand()
        {
            List<int[]> FuntionCommand = new List<int[]>();

            int[] a1 = new int[10];
            // Frame layout is slot 0 function code, slot 1 axis, slots 2-3 position words, slots
            // 4-5 speed words and slots 6-9 zero.
            a1[0] = (int)BaseFunctionName;
            a1[1] = (int)AxisIDCode;
            a1[2] = PositionCode[0];
            a1[3] = PositionCode[1];
            a1[4] = VelocityCode[0];
            a1[5] = VelocityCode[1];
            a1[6] = 0;
            a1[7] = 0;
            a1[8] = 0;
            a1[9] = 0;
            FuntionCommand.Add(a1);
            return FuntionCommand;
        }
    }
}
