/*
 * Builds the individual instrument commands that make up a run. Each constructor scales its
 * position inputs by 100 and rounds them, and most constructors split wide values into two words
 * with FunctionProcessor.ConvetIntTo2Words. Each GetCommand packs a function code and those values
 * into one ten-slot int array; slots it does not assign stay 0. The motion and tip classes read
 * and write BZoneFunctionProcessor.CurrentX, CurrentC and CurrentY while they are being
 * constructed, so commands must be created in the order they will run. PrintData gives a one-line
 * text summary of a command.
 */
using System;
using System.Collections.Generic;

namespace PCRPrepare
{
    /// <summary>
    /// 状态切换指令
    /// </summary>
    internal class FunctionChangeStatus:FunctionBase
    {
        /// <summary>
        /// MainStatus and SubStatus go out unchanged in slots 1 and 2.
        /// </summary>
        public int MainStatus;
        public int SubStatus;
        /// <summary>
        /// The constructor does not set NextSampleLine, so it stays 0 unless the caller assigns it
        /// before GetCommand.
        /// </summary>
        public int NextSampleLine;
       
        /// <summary>
        /// 状态切换指令
        /// </summary>
        /// <param name="nStatusID"></param>
        /// <param name="nSubStatus"></param>
        public FunctionChangeStatus(int nStatusID,int nSubStatus)
        {
            BZoneBaseFunctionName = BZoneBasicFunction.StatusMonitor;
            MainStatus = nStatusID;
            SubStatus = nSubStatus;
        }
        public override List<int[]> GetCommand()
        {
            List<int[]> ret = new List<int[]>();
            int[] temp = new int[10];
            temp[0] = (int)BZoneBasicFunction.StatusMonitor;
            temp[1] = MainStatus;
            temp[2] = SubStatus;
            temp[3] = NextSampleLine;
            temp[4] = 0;
            ret.Add(temp);
            return ret;
        }

        public override string PrintData()
        {
            // The text includes NextSampleLine only when MainStatus is 3, but the command array
            // carries it in slot 3 for every status.
            if (MainStatus == 3)
                return "ChangeStatus：" + MainStatus + " SubStatus：" + SubStatus + "NextSample=" + NextSampleLine;
            else
                return "ChangeStatus：" + MainStatus + " SubStatus：" + SubStatus;
        }
    }

    /// <summary> 
    /// 混匀指令
    /// </summary> 
    internal class FunctionMix : FunctionBase
    {
        public int MixVolume;
        public int MixTimes;
        public int MixSpeed;       
        public int MixYPosition;
        public int[] MixVMoveCode;
        public int[] MixVVelocityCode;
        public int[] MixYMoveCode;
        
        public int nSpitAll;

        /// <summary>
        /// The volume becomes piston travel through the multi-spit calculator. The Y mix position
        /// is scaled by 100 and rounded, so 25.4 gives 2540. The velocity rate is passed through
        /// without scaling, and isSpitAll is stored as 1 or 0 for slot 9.
        /// </summary>
        public FunctionMix(int nUL, int nTimes, int nVelocityRate, double mixPosition,bool isSpitAll)
        {
            MixVolume = nUL;
            MixTimes = nTimes;
            MixSpeed = nVelocityRate;
            MixYPosition = (int)Math.Round(mixPosition * 100);

            int pulse = (int)BZoneFunctionProcessor.CalculateMuitiSpitPistonTravelDistanceFromVolume(MixVolume);
            

            MixVMoveCode = FunctionProcessor.ConvetIntTo2Words(pulse);
            MixVVelocityCode = FunctionProcessor.ConvetIntTo2Words(nVelocityRate);
            MixYMoveCode = FunctionProcessor.ConvetIntTo2Words(MixYPosition);
            if (isSpitAll)
            {
                nSpitAll = 1;
            }
            else
            {
                nSpitAll = 0;
            }
        }
        /// <summary>
        /// Each two-word value fills consecutive slots: piston travel in 1–2, velocity in 3–4 and Y
        /// position in 5–6. MixTimes goes in slot 7, the fixed value 5 in slot 8 and the spit-all
        /// flag in slot 9.
        /// </summary>
        public override List<int[]> GetCommand()
        {
            List<int[]> ret = new List<int[]>();
            int[] temp = new int[10];
            temp[0] = (int)BZoneBasicFunction.Mix;
            temp[1] = MixVMoveCode[0];
            temp[2] = MixVMoveCode[1];
            temp[3] = MixVVelocityCode[0];
            temp[4] = MixVVelocityCode[1];
            temp[5] = MixYMoveCode[0];
            temp[6] = MixYMoveCode[1];
            temp[7] = MixTimes;
            temp[8] = 5;
            temp[9] = nSpitAll;
            ret.Add(temp);
            return ret;
        }

        public override string PrintData()
        {
            return "Mix Volume=" + MixVolume + "Spit all=" + nSpitAll;
        }
    }

    /// <summary>
    /// 变化采样号指令
    /// </summary>
    internal class FunctionChangeSampleID : FunctionBase
    {
        public int SampleId;       
        public FunctionChangeSampleID(int nSampleID)
        {
            BZoneBaseFunctionName = BZoneBasicFunction.ChangeSampleID;
            SampleId = nSampleID;        
        }
        /// <summary>
        /// This command goes out under the StatusMonitor function code with ChangeSampleID as the
        /// sub-code in slot 1. That is the same layout FunctionChangeStatus uses, so the sample ID
        /// lands where SubStatus would be and NextSampleLine goes in slot 3.
        /// </summary>
        public override List<int[]> GetCommand()
        {
            List<int[]> ret = new List<int[]> ();
            int[] temp = new int[10];
            temp[0] = (int)BZoneBasicFunction.StatusMonitor;
            temp[1] = (int)BZoneBasicFunction.ChangeSampleID;
            temp[2] = SampleId;
            temp[3] = NextSampleLine;
            temp[4] = 0;
            ret.Add(temp);
            return ret;
        }
        /// <summary>
        /// Defaults to 0; assign it before GetCommand to put any other value in slot 3.
        /// </summary>
        public int NextSampleLine { get; set; }
        public override string PrintData()
        {
            return "SetSampleID：" + SampleId;
        }
    }

    /// <summary>
    /// 寻零指令
    /// </summary>
    internal class FunctionFindZero : FunctionBase
    {
        AxisID m_axisID;
        /// <summary>
        /// 寻零
        /// </summary>
        public FunctionFindZero(AxisID axisID)
        {
            m_axisID = axisID;
        }
        /// <summary>
        /// The axis enum value is sent as a plain int in slot 1; the command carries no position or
        /// speed.
        /// </summary>
        public override List<int[]> GetCommand()
        {
            List<int[]> ret = new List<int[]>();
            int[] tempC = new int[10];
            tempC[0] = (int)BZoneBasicFunction.FindZero;
            tempC[1] = (int)m_axisID;
            tempC[2] = 0;
            tempC[3] = 0;
            tempC[4] = 0;
            ret.Add(tempC);
            return ret;
        }

        public override string PrintData()
        {
            return "FindZero " + m_axisID.ToString();
        }
    }
    internal class FunctionUserCheck : FunctionBase
    {
        public FunctionUserCheck()
        {           
        }
        /// <summary>
        /// Takes its code from BasicFunction rather than BZoneBasicFunction, and every slot after
        /// the code is 0.
        /// </summary>
        public override List<int[]> GetCommand()
        {
            List<int[]> ret = new List<int[]>();
            int[] tempC = new int[10];
            tempC[0] = (int)BasicFunction.USER_CODE_PremixCheck;
            tempC[1] = 0;
            tempC[2] = 0;
            tempC[3] = 0;
            tempC[4] = 0;         
            ret.Add(tempC);
            return ret;
        }

        public override string PrintData()
        {
            return "CheckPremix";
        }
    }

    internal class FunctionSpitLiquid : FunctionBase
    {
        /// <summary>
        /// SpitPosition, ReturnPosition and SpitOffset hold hundredths of the input units, and
        /// SpitHeight holds piston travel. Each is also kept split into two words in the matching
        /// *Code array, which GetCommand reads.
        /// </summary>
        public int SpitPosition;
        public int ReturnPosition;
        public double SpitVolume;
        public int SpitHeight;
        public int SpitOffset;
        public int[] StartPostionCode;
        public int[] EndPostionCode;
        public int[] SpitPulseCode;
        public int[] SpitXOffsetCode;

        /// <summary>
        /// 吐液(含体积或单移方式）
        /// 详见BZoneFunctionProcessor.SpitMethod
        /// </summary>
        /// <param name="YStart"></param>
        /// <param name="YEnd"></param>
        /// <param name="Volume"></param>
        /// <param name="Offset"></param>
        public FunctionSpitLiquid(double YStart, double YEnd, double Volume, double Offset, BZoneFunctionProcessor.SpitMethod MuiltiOrSingle)
        {
            // YEnd is treated as a machine coordinate: subtracting the Y origin offset turns it
            // back into the program-coordinate Y that later tip and move commands use for their
            // conversions.
            BZoneFunctionProcessor.CurrentY = YEnd - BZoneFunctionProcessor.OffsetOrigin[2];

            SpitPosition = (int)Math.Round(YStart * 100);
            ReturnPosition = (int)Math.Round(YEnd * 100);
            // A Volume of 0 gives SpitHeight 0 in either mode, marked as spit all. Any other
            // volume goes through the multi-spit or single-spit calculator, depending on
            // MuiltiOrSingle.
            if (MuiltiOrSingle == BZoneFunctionProcessor.SpitMethod.MultiSpit)
            {
                if (Volume == 0.0)
                {
                    SpitHeight = 0;//Spit All
                }
                else
                {
                    SpitHeight = (int)BZoneFunctionProcessor.CalculateMuitiSpitPistonTravelDistanceFromVolume(Volume);
                }
            }
            else
            {
                if (Volume == 0.0)
                {
                    SpitHeight = 0;//Spit All
                }
                else
                {
                    SpitHeight = (int)BZoneFunctionProcessor.CalculateSingleSpitPistonTravelDistanceFromVolume(Volume);
                }
            }
            SpitVolume = Volume;
            // The offset is scaled like the positions, so 1.5 gives 150.
            SpitOffset = (int)Math.Round(Offset * 100);
            StartPostionCode = FunctionProcessor.ConvetIntTo2Words(SpitPosition);
            EndPostionCode = FunctionProcessor.ConvetIntTo2Words(ReturnPosition);
            SpitPulseCode = FunctionProcessor.ConvetIntTo2Words(SpitHeight);
            SpitXOffsetCode = FunctionProcessor.ConvetIntTo2Words(SpitOffset);
        }

        /// <summary>
        /// 吐液(输入为脉冲数）
        /// </summary>
        /// <param name="YStart"></param>
        /// <param name="YEnd"></param>
        /// <param name="Pulse"></param>
        /// <param name="Offset"></param>
        /// <param name="isPulse">此参数仅用于区分构造函数</param>
        public FunctionSpitLiquid(double YStart, double YEnd, double Pulse, double Offset, bool isPulse)
        {
            BZoneFunctionProcessor.CurrentY = YEnd - BZoneFunctionProcessor.OffsetOrigin[2];

            SpitPosition = (int)Math.Round(YStart * 100);
            ReturnPosition = (int)Math.Round(YEnd * 100);

            // The isPulse argument only selects this overload. Pulse is truncated (300.8 gives
            // 300) and used directly as piston travel, with no volume calculation.
            SpitHeight = (int)(Pulse);
            SpitOffset = (int)Math.Round(Offset * 100);
            StartPostionCode = FunctionProcessor.ConvetIntTo2Words(SpitPosition);
            EndPostionCode = FunctionProcessor.ConvetIntTo2Words(ReturnPosition);
            SpitPulseCode = FunctionProcessor.ConvetIntTo2Words(SpitHeight);
            SpitXOffsetCode = FunctionProcessor.ConvetIntTo2Words(SpitOffset);
        }
        /// <summary>
        /// Slot 9 is never assigned here and stays 0.
        /// </summary>
        public override List<int[]> GetCommand()
        {
            List<int[]> ret = new List<int[]>();
            int[] temp = new int[10];
            temp[0] = (int)BZoneBasicFunction.Spit_Liquid;
            temp[1] = StartPostionCode[0];
            temp[2] = StartPostionCode[1];
            temp[3] = EndPostionCode[0];
            temp[4] = EndPostionCode[1];
            temp[5] = SpitPulseCode[0];
            temp[6] = SpitPulseCode[1];
            temp[7] = SpitXOffsetCode[0];
            temp[8] = SpitXOffsetCode[1];
            ret.Add(temp);
            return ret;
        }

        public override string PrintData()
        {
            if (SpitVolume != 0) return " Spit Volume：" + SpitVolume;
            else return "Spit All";
        }

    }

    
    internal class FunctionDrawLiquid : FunctionBase
    {

        public int StartPosition;
        public int EndPosition;

        public double DrawVolume = 0;  // DrawVolume = 0 表示 "Max"，输入时更改
        public int DrawPulse = 0;

        public int[] StartPostionCode;
        public int[] EndPostionCode;
        public int[] DrawPulseCode;
        public BZoneFunctionProcessor.DrawMethod DrawMethod;

        /// <summary>
        /// Stays 999 unless the first constructor supplies an output ID; GetCommand sends it in
        /// slot 8.
        /// </summary>
        public int OutputID = 999;

        /// <summary>
        /// 按高度取样
        /// </summary>
        /// <param name="StartHeight"></param>
        /// <param name="EndHeight"></param>
        /// <param name="nOutputID"></param>
        /// <param name="Volume"></param>
        /// <param name="drawMethod"></param>
        public FunctionDrawLiquid(double StartHeight, double EndHeight, int nOutputID, double Volume,
            BZoneFunctionProcessor.DrawMethod drawMethod) 
        {
            // Heights are scaled by 100 and rounded, so 3.25 gives 325. The volume becomes piston
            // travel through the single-spit calculator, the same calculator the volume-only
            // overload uses for every draw method.
            StartPosition = (int)Math.Round(StartHeight * 100);
            EndPosition = (int)Math.Round(EndHeight * 100);
            DrawVolume = Volume;
            DrawPulse = (int)BZoneFunctionProcessor.CalculateSingleSpitPistonTravelDistanceFromVolume(Volume);
            DrawMethod = drawMethod;

            OutputID = nOutputID;
        }

        /// <summary>
        /// 按体积Draw（单移、双移体积相同）
        /// </summary>
        /// <param name="StartHeight">Y起始</param>
        /// <param name="EndHeight">Y终点</param>
        /// <param name="Volume">体积</param>
        /// <param name="drawMethod">取样方式,单移双移</param>
        public FunctionDrawLiquid(double StartHeight, double EndHeight, double Volume,BZoneFunctionProcessor.DrawMethod drawMethod)
        {
            StartPosition = (int)Math.Round(StartHeight * 100);
            EndPosition = (int)Math.Round(EndHeight * 100);
            DrawVolume = Volume;
            DrawPulse = (int)BZoneFunctionProcessor.CalculateSingleSpitPistonTravelDistanceFromVolume(Volume);
            DrawMethod = drawMethod;
        }

        /// <summary>
        /// 按脉冲Draw
        /// </summary>
        /// <param name="StartHeight">Y起始</param>
        /// <param name="EndHeight">Y终点</param>
        /// <param name="Pulse">脉冲数</param>
        /// <param name="drawMethod">取样方式,单移双移</param>
        public FunctionDrawLiquid(double StartHeight, double EndHeight, int Pulse, BZoneFunctionProcessor.DrawMethod drawMethod)
        {
            // The pulse count is stored as given, and DrawVolume keeps its 0 default.
            StartPosition = (int)Math.Round(StartHeight * 100);
            EndPosition = (int)Math.Round(EndHeight * 100);
            DrawPulse = Pulse;
            DrawMethod = drawMethod;    
        }


        /// <summary>
        /// Unlike the other commands, this one computes its two-word codes here from the current
        /// fields. Changes made to StartPosition, EndPosition or DrawPulse after construction
        /// therefore still reach the command.
        /// </summary>
        public override List<int[]> GetCommand()
        {
            List<int[]> ret = new List<int[]>();
            int[] temp = new int[10];
            temp[0] = (int)BZoneBasicFunction.Draw_Liquid;
            StartPostionCode = FunctionProcessor.ConvetIntTo2Words(StartPosition);
            EndPostionCode = FunctionProcessor.ConvetIntTo2Words(EndPosition);
            DrawPulseCode = FunctionProcessor.ConvetIntTo2Words(DrawPulse);

            temp[1] = StartPostionCode[0];
            temp[2] = StartPostionCode[1];
            temp[3] = EndPostionCode[0];
            temp[4] = EndPostionCode[1];
            temp[5] = DrawPulseCode[0];
            temp[6] = DrawPulseCode[1];
            temp[7] = (int)DrawMethod;
            temp[8] = OutputID;

            ret.Add(temp);
            return ret;
        }

        public override string PrintData()
        {
            // DetectHeight is tested first, so a height-detecting draw always prints its output
            // point whatever its volume. For other methods a volume of 0 prints as Max.
            if (DrawMethod == BZoneFunctionProcessor.DrawMethod.DetectHeight)
            {
                return "DrawSample:OutputPointID=" + OutputID + " DrawVolume :" + DrawVolume;

            }
            else if (DrawVolume != 0.0)
            {
                return "FunctionDrawLiquid：Start" + StartPosition + " End :" + EndPosition + " DrawVolume :" + DrawVolume;
            }
            else
            {
                return "FunctionDrawLiquid：Start" + StartPosition + " End :" + EndPosition + " DrawVolume :Max";
            }
        }
    }



    internal class FunctionDropTip : FunctionBase
    {
        public int X_Position;
        public int X_Velocity;
        public int C_Position;
        public int C_Velocity;

        public int[] XPositionCode;
        public int[] XVelocityCode;
        public int[] CPositionCode;
        public int[] CVelocityCode;

    
        /// <summary>
        ///扔枪头函数
        /// </summary>
        /// <param name="Xposition"></param>
        /// <param name="Cposition"></param>
        /// <param name="Speed"></param>
        public FunctionDropTip(double Xposition, double Cposition, double Speed)

        {
            // DeltaX and DeltaC are measured from the position stored by the previously
            // constructed command. Building commands out of run order therefore skews both the
            // speeds and the stored position.
            double DeltaX = Math.Abs(BZoneFunctionProcessor.CurrentX - Xposition);
            double DeltaC = Math.Abs(BZoneFunctionProcessor.CurrentC - Cposition);
            // Speed is shared between the axes in proportion to their travel. With DeltaX 3 and
            // DeltaC 4 the path length is 5, so a Speed of 10 gives X 600 and C 800, and both axes
            // take the same time to arrive.
            double Deta = Math.Pow((DeltaX * DeltaX + DeltaC * DeltaC), 0.5);
            BZoneFunctionProcessor.CurrentX = Xposition;
            BZoneFunctionProcessor.CurrentC = Cposition;

            double CurrentYTemp = BZoneFunctionProcessor.CurrentY;
            // The conversion uses the stored Y, which this command leaves unchanged.
            double[] position = BZoneFunctionProcessor.ConvertFormOriginPointToRealMachine(new double[] { Xposition, Cposition, CurrentYTemp });
            // When there is no travel, both axes get the full Speed, which also avoids dividing by
            // a Deta of 0.
            if (Deta == 0.0)
            {
                X_Position = (int)Math.Round(position[0] * 100);
                // Velocities are truncated, not rounded: a Speed of 1.239 gives 123.
                X_Velocity = (int)(Speed * 100);
                C_Position = (int)Math.Round(position[1] * 100);
                C_Velocity = (int)(Speed * 100);
            }
            else
            {
                X_Position = (int)Math.Round(position[0] * 100);
                X_Velocity = (int)(Speed * DeltaX * 100 / Deta);
                C_Position = (int)Math.Round(position[1] * 100);
                C_Velocity = (int)(Speed * DeltaC * 100 / Deta);
            }
            XPositionCode = FunctionProcessor.ConvetIntTo2Words(X_Position);
            CPositionCode = FunctionProcessor.ConvetIntTo2Words(C_Position);

            XVelocityCode = FunctionProcessor.ConvetIntTo2Words(X_Velocity);
            CVelocityCode = FunctionProcessor.ConvetIntTo2Words(C_Velocity);
        }


        /// <summary>
        /// Slot 1 is fixed at 0. The four two-word values fill slots 2 to 9 in the order X
        /// position, X velocity, C position, C velocity.
        /// </summary>
        public override List<int[]> GetCommand()
        {
            List<int[]> ret = new List<int[]>();
            int[] temp = new int[10];
            temp[0] = (int)BZoneBasicFunction.Drop_Tip;
            temp[1] = 0;
            temp[2] = XPositionCode[0];
            temp[3] = XPositionCode[1];
            temp[4] = XVelocityCode[0];
            temp[5] = XVelocityCode[1];
            temp[6] = CPositionCode[0];
            temp[7] = CPositionCode[1];
            temp[8] = CVelocityCode[0];
            temp[9] = CVelocityCode[1];
            ret.Add(temp);
            return ret;
        }

        public override string PrintData()
        {
            return "FunctionDropTip";
        }
    }
    internal class FunctionGetTip : FunctionBase
    {
        public int X_Position;
        public int X_Velocity;
        public int C_Position;
        public int C_Velocity;

        public int[] XPositionCode;
        public int[] XVelocityCode;
        public int[] CPositionCode;
        public int[] CVelocityCode;

        /// <summary>
        /// 取枪头函数
        /// </summary>
        /// <param name="Xposition"></param>
        /// <param name="Cposition"></param>
        /// <param name="Speed"></param>
        public FunctionGetTip(double Xposition, double Cposition, double Speed)

        {
            // Computes the X and C targets and speeds exactly as FunctionDropTip does and updates
            // the same stored position. Only the function code in slot 0 and the PrintData text
            // differ.
            double DeltaX = Math.Abs(BZoneFunctionProcessor.CurrentX - Xposition);
            double DeltaC = Math.Abs(BZoneFunctionProcessor.CurrentC - Cposition);
            double Deta = Math.Pow((DeltaX * DeltaX + DeltaC * DeltaC), 0.5);
            BZoneFunctionProcessor.CurrentX = Xposition;
            BZoneFunctionProcessor.CurrentC = Cposition;

            double CurrentYTemp = BZoneFunctionProcessor.CurrentY;
            double[] position = BZoneFunctionProcessor.ConvertFormOriginPointToRealMachine(new double[] { Xposition, Cposition, CurrentYTemp });
            if (Deta == 0.0)
            {
                X_Position = (int)Math.Round(position[0] * 100);
                X_Velocity = (int)(Speed * 100);
                C_Position = (int)Math.Round(position[1] * 100);
                C_Velocity = (int)(Speed * 100);
            }
            else
            {
                X_Position = (int)Math.Round(position[0] * 100);
                X_Velocity = (int)(Speed * DeltaX * 100 / Deta);
                C_Position = (int)Math.Round(position[1] * 100);
                C_Velocity = (int)(Speed * DeltaC * 100 / Deta);
            }
            XPositionCode = FunctionProcessor.ConvetIntTo2Words(X_Position);
            CPositionCode = FunctionProcessor.ConvetIntTo2Words(C_Position);

            XVelocityCode = FunctionProcessor.ConvetIntTo2Words(X_Velocity);
            CVelocityCode = FunctionProcessor.ConvetIntTo2Words(C_Velocity);
        }


        public override List<int[]> GetCommand()
        {
            List<int[]> ret = new List<int[]>();
            int[] temp = new int[10];
            temp[0] = (int)BZoneBasicFunction.Get_Tip;
            temp[1] = 0;
            temp[2] = XPositionCode[0];
            temp[3] = XPositionCode[1];
            temp[4] = XVelocityCode[0];
            temp[5] = XVelocityCode[1];
            temp[6] = CPositionCode[0];
            temp[7] = CPositionCode[1];
            temp[8] = CVelocityCode[0];
            temp[9] = CVelocityCode[1];
            ret.Add(temp);
            return ret;
        }

        public override string PrintData()
        {
            // Prints the scaled machine positions, not the program coordinates that were passed
            // in.
            return "GetTip X=" + X_Position + " C=" + C_Position;

        }
    }



    internal class FunctionMoveYV : FunctionBase
    {
        public int Y_Position;
        public int Y_Velocity;
        public int V_Position;
        public int V_Velocity;

        public FunctionMoveYV(double Yposition, double Yvelocity, double Vposition, double Vvelocity, FunctionBase.MoveMode moveMode)
        {
            // In Program mode, Y is converted to machine coordinates together with the stored X
            // and C, and the stored Y becomes the program value. V is never converted, only
            // scaled.
            if (moveMode == FunctionBase.MoveMode.Program)
            {
                double XTemp = BZoneFunctionProcessor.CurrentX;
                double CTemp = BZoneFunctionProcessor.CurrentC;
                BZoneFunctionProcessor.CurrentY = Yposition;
                double[] position = BZoneFunctionProcessor.ConvertFormOriginPointToRealMachine(new double[] { XTemp, CTemp, Yposition });
                Y_Position = (int)Math.Round(position[2] * 100);
                Y_Velocity = (int)(Yvelocity * 100);
                V_Position = (int)Math.Round(Vposition * 100);
                V_Velocity = (int)(Vvelocity * 100);

            }
            else//Yposition and Vposition are real machine point
            {
                // In the other mode the inputs are already machine values, so they are only
                // scaled. The stored Y is brought back to program coordinates by subtracting the Y
                // origin offset.
                Y_Position = (int)Math.Round(Yposition * 100);
                Y_Velocity = (int)(Yvelocity * 100);
                V_Position = (int)Math.Round(Vposition * 100);
                V_Velocity = (int)(Vvelocity * 100);
                BZoneFunctionProcessor.CurrentY = Yposition - BZoneFunctionProcessor.OffsetOrigin[2];
            }
        }



        /// <summary>
        /// The position and velocity values go out whole in slots 1 to 4, without being split into
        /// two words as in FunctionMoveXC.
        /// </summary>
        public override List<int[]> GetCommand()
        {
            List<int[]> ret = new List<int[]>();
            int[] temp = new int[10];
            temp[0] = (int)BasicFunction.USER_CODE_MOVE_YV;
            temp[1] = Y_Position;
            temp[2] = Y_Velocity;
            temp[3] = V_Position;
            temp[4] = V_Velocity;
            ret.Add(temp);
            return ret;
        }

        public override string PrintData()
        {
            return "MoveY：" + Y_Position + " MoveC：" + V_Position;
        }

    }
    internal class FunctionMoveXC : FunctionBase
    {
        public int X_Position;
        public int X_Velocity;
        public int C_Position;
        public int C_Velocity;

        public int[] XPositionCode;
        public int[] XVelocityCode;
        public int[] CPositionCode;
        public int[] CVelocityCode;

        public FunctionMoveXC(double Xposition, double Cposition, double Speed, FunctionBase.MoveMode moveMode)
        {
            if (moveMode == FunctionBase.MoveMode.Program)
            {
                // In Program mode the inputs are program coordinates, so the deltas come straight
                // from the stored position. Speed is then split between the axes as in
                // FunctionDropTip.
                double DeltaX = Math.Abs(BZoneFunctionProcessor.CurrentX - Xposition);
                double DeltaC = Math.Abs(BZoneFunctionProcessor.CurrentC - Cposition);
                double Deta = Math.Pow((DeltaX * DeltaX + DeltaC * DeltaC), 0.5);
                BZoneFunctionProcessor.CurrentX = Xposition;
                BZoneFunctionProcessor.CurrentC = Cposition;

                double CurrentYTemp = BZoneFunctionProcessor.CurrentY;
                double[] position = BZoneFunctionProcessor.ConvertFormOriginPointToRealMachine(new double[] { Xposition, Cposition, CurrentYTemp });
                if (Deta == 0.0)
                {
                    X_Position = (int)Math.Round(position[0] * 100);
                    X_Velocity = (int)(Speed * 100);
                    C_Position = (int)Math.Round(position[1] * 100);
                    C_Velocity = (int)(Speed * 100);
                }
                else
                {
                    X_Position = (int)Math.Round(position[0] * 100);
                    X_Velocity = (int)(Speed * DeltaX * 100 / Deta);
                    C_Position = (int)Math.Round(position[1] * 100);
                    C_Velocity = (int)(Speed * DeltaC * 100 / Deta);
                }
            }
            else//Xposition and Cposition are real machine point
            {
                // Adding the origin offsets moves the stored program position into machine
                // coordinates, so it can be compared with the machine-coordinate target. For
                // example, stored X 10, offset 5 and target 20 give a DeltaX of 5.
                double DeltaX = Math.Abs(BZoneFunctionProcessor.CurrentX + BZoneFunctionProcessor.OffsetOrigin[0] - Xposition);
                double DeltaC = Math.Abs(BZoneFunctionProcessor.CurrentC + BZoneFunctionProcessor.OffsetOrigin[1] - Cposition);
                double Deta = Math.Pow((DeltaX * DeltaX + DeltaC * DeltaC), 0.5);
                if (Deta == 0.0)
                {
                    X_Position = (int)Math.Round(Xposition * 100);
                    X_Velocity = (int)(Speed * 100);
                    C_Position = (int)Math.Round(Cposition * 100);
                    C_Velocity = (int)(Speed * 100);
                }
                else
                {
                    X_Position = (int)Math.Round(Xposition * 100);
                    X_Velocity = (int)(Speed * DeltaX * 100 / Deta);
                    C_Position = (int)Math.Round(Cposition * 100);
                    C_Velocity = (int)(Speed * DeltaC * 100 / Deta);
                }
                // The stored position is updated only after the deltas are taken, and it is kept
                // in program coordinates.
                BZoneFunctionProcessor.CurrentX = Xposition - BZoneFunctionProcessor.OffsetOrigin[0];
                BZoneFunctionProcessor.CurrentC = Cposition - BZoneFunctionProcessor.OffsetOrigin[1];
            }

            XPositionCode = FunctionProcessor.ConvetIntTo2Words(X_Position);
            XVelocityCode = FunctionProcessor.ConvetIntTo2Words(X_Velocity);
            CPositionCode = FunctionProcessor.ConvetIntTo2Words(C_Position);
            CVelocityCode = FunctionProcessor.ConvetIntTo2Words(C_Velocity);
        }


        /// <summary>
        /// An axis that does not move gets velocity 0 from the proportional split, for example X in
        /// a move that changes only C. GetCommand replaces that 0 with the XCSpeed default before
        /// packing. The replacement is written back to the fields and codes, so later calls find it
        /// already set.
        /// </summary>
        public override List<int[]> GetCommand()
        {
            List<int[]> ret = new List<int[]>();
            int[] temp = new int[10];
            if (X_Velocity == 0)
            {
                X_Velocity = (int)BZoneFunctionProcessor.XCSpeed * 100;  // 若X或C的速度为0，会导致指令无法执行且无反馈 2015.05.13
                XVelocityCode = FunctionProcessor.ConvetIntTo2Words(X_Velocity);
            }
            if (C_Velocity == 0)
            {
                C_Velocity = (int)BZoneFunctionProcessor.XCSpeed * 100;
                CVelocityCode = FunctionProcessor.ConvetIntTo2Words(C_Velocity);
            }

            temp[0] = (int)BasicFunction.USER_CODE_MOVE_XC;
            temp[1] = 144;
            temp[2] = XPositionCode[0];
            temp[3] = XPositionCode[1];
            temp[4] = XVelocityCode[0];
            temp[5] = XVelocityCode[1];
            temp[6] = CPositionCode[0];
            temp[7] = CPositionCode[1];
            temp[8] = CVelocityCode[0];
            temp[9] = CVelocityCode[1];
            ret.Add(temp);
            return ret;
        }

        public override string PrintData()
        {
            return "MoveX：" + X_Position + " MoveC：" + C_Position;
        }

    }

    /// <summary>
    /// 移动C
    /// </summary>
    internal class FunctionMoveC : FunctionBase
    {
        public int Position;
        public int Velocity;
        public int[] PositionCode;
        public int[] VelocityCode;
        /// <summary>
        /// In Program mode the target C is converted together with the stored X and Y, and only the
        /// C component is kept. The stored C is updated, while X and Y stay as they were.
        /// </summary>
        public FunctionMoveC(double Cposition, double CVelocity, MoveMode moveMode)
        {
            if (moveMode == FunctionBase.MoveMode.Program)
            {
                double XTemp = BZoneFunctionProcessor.CurrentX;
                double YTemp = BZoneFunctionProcessor.CurrentY;
                double[] position = BZoneFunctionProcessor.ConvertFormOriginPointToRealMachine(new double[] { XTemp, Cposition, YTemp });
                Position = (int)Math.Round(position[1] * 100);
                BZoneFunctionProcessor.CurrentC = Cposition;
            }
            else
            {
                Position = (int)Math.Round(Cposition * 100);
                BZoneFunctionProcessor.CurrentC = Cposition - BZoneFunctionProcessor.OffsetOrigin[1];
            }
            // The velocity is scaled by 100 and truncated, so 0.756 gives 75.
            Velocity = (int)(CVelocity * 100);
            PositionCode = FunctionProcessor.ConvetIntTo2Words(Position);
            VelocityCode = FunctionProcessor.ConvetIntTo2Words(Velocity);
        }

        public override List<int[]> GetCommand()
        {
            List<int[]> ret = new List<int[]>();
            int[] temp = new int[10];
            // Slot 1 holds 8 here and 7 in FunctionMoveV; both commands share the
            // USER_CODE_MOVE_SINGLE code.
            temp[0] = (int)BasicFunction.USER_CODE_MOVE_SINGLE;
            temp[1] = 8;
            temp[2] = PositionCode[0];
            temp[3] = PositionCode[1];
            temp[4] = VelocityCode[0];
            temp[5] = VelocityCode[1];
            ret.Add(temp);
            return ret;
        }

        public override string PrintData()
        {
            return "MoveC：" + Position;
        }
    }

    /// <summary>
    /// 移动V
    /// </summary>
    internal class FunctionMoveV : FunctionBase
    {
        public int Position;
        public int Velocity;
        public int[] PositionCode;
        public int[] VelocityCode;

        /// <summary>
        /// Unlike the other moves, these values are neither scaled by 100 nor rounded, only
        /// truncated (12.7 gives 12). No stored position is read or updated, so V moves have no
        /// effect on later delta calculations.
        /// </summary>
        public FunctionMoveV(double Vposition, double VVelocity)
        {
            Position = (int)Vposition;
            Velocity = (int)VVelocity;

            PositionCode = FunctionProcessor.ConvetIntTo2Words(Position);
            VelocityCode = FunctionProcessor.ConvetIntTo2Words(Velocity);
        }


        public override List<int[]> GetCommand()
        {
            List<int[]> ret = new List<int[]>();
            int[] temp = new int[10];
            temp[0] = (int)BasicFunction.USER_CODE_MOVE_SINGLE;
            temp[1] = 7;
            temp[2] = PositionCode[0];
            temp[3] = PositionCode[1];
            temp[4] = VelocityCode[0];
            temp[5] = VelocityCode[1];
            ret.Add(temp);
            return ret;
        }

        public override string PrintData()
        {
            return "MoveV：" + Position;
        }
    }




}
