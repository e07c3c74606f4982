/*
 * Turns encrypted recipe and script files into objects and then into integer command rows for a
 * controller reached through ModbusManager, and keeps the lookup tables those commands need.
 * InitVolumeCalculator loads the piecewise-linear table that CalculateVollume reads.
 * InitAZoneRecipeDefinition caches position and speed arrays read from channel 0. Both must run
 * before their readers, because the fields start null. GetBaseFunctionFromFile classifies each
 * script line with isBasicFunction, builds it with GetBaseFunctionFromLine, or recurses into a
 * sub-API file with its placeholders substituted. ConvertListFunciotnBaseToIntArray flattens the
 * objects into rows and links IF and FOR rows to their end rows, and DevideCommandToBiggerArray
 * packs those rows into fixed-size blocks.
 */
using MODBUSTest;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace PCRPrepare
{
    /// <summary>
    /// Every member is static, so the cached tables and CurrentSelectParamArray are shared by all
    /// callers in the process, and each Init or Update call replaces them for everyone.
    /// </summary>
    class FunctionProcessor
    {
        /// <summary>
        /// Each row holds four numbers as CalculateVollume uses them: inclusive lower bound,
        /// exclusive upper bound, slope and offset. The field stays null until InitVolumeCalculator
        /// has run.
        /// </summary>
        private static List<double[]> m_volumeTable = null;
        /// <summary>
        /// Each position array is filled by its Update method and sized to the number of names in
        /// the matching FunctionBase position enum. Each stays null until InitAZoneRecipeDefinition
        /// or that Update method runs.
        /// </summary>
        private static int[] m_AzoneXPosition = null;
        private static int[] m_AzoneYPosition = null;
        private static int[] m_AzoneVPosition = null;
        private static int[] m_AzoneCPosition = null;

        /// <summary>
        /// Each speed array is sized by the name count of the matching DeviceChannel speed enum and
        /// is filled together with its position array.
        /// </summary>
        private static int[] m_AzoneXSpeed = null;
        private static int[] m_AzoneYSpeed = null;
        private static int[] m_AzoneVSpeed = null;
        private static int[] m_AzoneCSpeed = null;

        /// <summary>
        /// Number of ints in one command row. DevideCommandToBiggerArray reads this many values
        /// from every row, and ReCollectCommandFromIntArray rebuilds rows of exactly this length.
        /// </summary>
        public const int EACH_CMD_LENGTH = 10;
        #region VolumeCal;

        /// <summary>
        /// The path is relative, so the parameter folder is looked up under the process's current
        /// directory. The file text is read as big5 and passed through
        /// StringEncrypt.aesDecryptBase64 before it is parsed.
        /// </summary>
        public static void InitVolumeCalculator()
        {
            System.IO.StreamReader sr = new System.IO.StreamReader("Product_Recipe\\Parameter File" + "\\VolumeCal.prm", System.Text.Encoding.GetEncoding("big5"));
            List<double[]> doubleArray = new List<double[]>();
            // Lines are split on CRLF and empty lines are dropped, so blank lines in the decoded
            // text add no rows.
            string[] szInputArray = StringEncrypt.aesDecryptBase64(sr.ReadToEnd()).Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            sr.Close();
            foreach (var item in szInputArray)
            {
                // Splitting on single spaces turns runs of spaces into empty tokens, and the check
                // below skips those empty tokens.
                string[] item2 = item.Split(' ');
                // A line with fewer than four numbers keeps zeros in the remaining slots. A fifth
                // number overruns this array and throws. double.Parse follows the current
                // culture's decimal separator.
                double[] doublesTemp = new double[4];
                int j = 0;
                for (int i = 0; i < item2.Length; i++)
                {
                    if (item2[i] != "")
                    {
                        doublesTemp[j] = double.Parse(item2[i]);
                        j++;
                    }
                }
                doubleArray.Add(doublesTemp);
            }
            // The field is replaced only after every line has parsed, so a parse exception leaves
            // the previously loaded table in place.
            m_volumeTable = doubleArray;
        }

        #endregion;

        #region AZONE_Recipe_Define
        /// <summary>
        /// Runs the four axis refreshes in turn; each one performs two reads on channel 0,
        /// positions first and then speeds.
        /// </summary>
        public static void InitAZoneRecipeDefinition()
        {
            UpdateAZoneXPositionAndSpeed();
            UpdateAZoneYPositionAndSpeed();
            UpdateAZoneVPositionAndSpeed();
            UpdateAZoneCPositionAndSpeed();
        }
        #region 給宣告做
        /// <summary>
        /// These getters hand out the cached array itself, not a copy, so a caller that writes into
        /// it changes the shared cache until the next Update call.
        /// </summary>
        public static int[] AXposition
        {
            get
            {
                return m_AzoneXPosition;
            }
        }
        public static int[] AYposition
        {
            get
            {
                return m_AzoneYPosition;
            }
        }
        public static int[] AVposition
        {
            get
            {
                return m_AzoneVPosition;
            }
        }
        public static int[] ACposition
        {
            get
            {
                return m_AzoneCPosition;
            }
        }
        /// <summary>
        /// Returns the same X speed array that AXSpeed returns.
        /// </summary>
        public static int[] AXVelocity
        {
            get
            {
                return m_AzoneXSpeed;
            }
        }
        #endregion
        #region 取速度陣列
        public static int[] AXSpeed
        {
            get
            {
                return m_AzoneXSpeed;
            }
        }
        public static int[] AYSpeed
        {
            get
            {
                return m_AzoneYSpeed;
            }
        }
        public static int[] AVSpeed
        {
            get
            {
                return m_AzoneVSpeed;
            }
        }
        public static int[] ACSpeed
        {
            get
            {
                return m_AzoneCSpeed;
            }
        }
        #endregion

        #region Update All
        /// <summary>
        /// The read length is the number of names in FunctionBase.XPosition, so adding a name to
        /// that enum lengthens the read. The position blocks start 200 apart (3200, 3400, 3600,
        /// 3800) and the speed blocks 100 apart (2012, 2112, 2212, 2312). An enum longer than that
        /// spacing would read addresses that the next axis also reads.
        /// </summary>
        public static void UpdateAZoneXPositionAndSpeed()
        {
            int readlength = Enum.GetNames(typeof(FunctionBase.XPosition)).Length;
            m_AzoneXPosition = MODBUSTest.ModbusManager.modbusChannels[0].ReadParamList(3200, readlength);
            readlength = Enum.GetNames(typeof(MODBUSTest.DeviceChannel.AzoneRecipeParamXSpeed_D_Address)).Length;
            m_AzoneXSpeed = MODBUSTest.ModbusManager.modbusChannels[0].ReadParamList(2012, readlength);
        }
        public static void UpdateAZoneYPositionAndSpeed()
        {
            int readlength = Enum.GetNames(typeof(FunctionBase.YPosition)).Length;
            m_AzoneYPosition = MODBUSTest.ModbusManager.modbusChannels[0].ReadParamList(3400, readlength);
            readlength = Enum.GetNames(typeof(MODBUSTest.DeviceChannel.AzoneRecipeParamYSpeed_D_Address)).Length;
            m_AzoneYSpeed = MODBUSTest.ModbusManager.modbusChannels[0].ReadParamList(2112, readlength);
        }
        public static void UpdateAZoneVPositionAndSpeed()
        {
            int readlength = Enum.GetNames(typeof(FunctionBase.VPosition)).Length;
            m_AzoneVPosition = MODBUSTest.ModbusManager.modbusChannels[0].ReadParamList(3600, readlength);
            readlength = Enum.GetNames(typeof(MODBUSTest.DeviceChannel.AzoneRecipeParamVSpeed_D_Address)).Length;
            m_AzoneVSpeed = MODBUSTest.ModbusManager.modbusChannels[0].ReadParamList(2212, readlength);
        }
        public static void UpdateAZoneCPositionAndSpeed()
        {
            int readlength =Enum.GetNames(typeof(FunctionBase.CPosition)).Length;
            m_AzoneCPosition = MODBUSTest.ModbusManager.modbusChannels[0].ReadParamList(3800, readlength);
            readlength = Enum.GetNames(typeof(MODBUSTest.DeviceChannel.AzoneRecipeParamCSpeed_D_Address)).Length;
            m_AzoneCSpeed = MODBUSTest.ModbusManager.modbusChannels[0].ReadParamList(2312, readlength);
        }
        #endregion

        #endregion
        #region AZone Recipe Select Param
        /// <summary>
        /// A plain static auto-property with no logic; it holds whatever array was last assigned
        /// and is null before the first assignment.
        /// </summary>
        public static int[] CurrentSelectParamArray { get; set; }
        #endregion
        #region 將Recipe 轉成RecipeParam
        /// <summary>
        /// The file is read as UTF-8 and decoded in one pass. Each Read* helper then cuts its value
        /// out of the same text by searching between fixed heading strings. The headings must
        /// therefore all be present and in order: Code No, Sample Volume, DNase Treatmen, Internal
        /// Control, Elution Buffer, Elution Volume, Tact time, Recipe Name, TEST or PRODUCT Mode,
        /// OPTICS time, Buffer Time Mode. A missing heading makes a Substring or Parse call throw.
        /// </summary>
        public static RecipeParam GetRecipeParamFromFile(string szFileName)
        {
            RecipeParam recipeParam = new RecipeParam();

            System.IO.StreamReader sr = new System.IO.StreamReader(szFileName, System.Text.Encoding.UTF8);
            string szInput = StringEncrypt.aesDecryptBase64(sr.ReadToEnd());
            sr.Close();
            recipeParam.CodeNumber = ReadParamNameFromTxt(szInput);
            recipeParam.SampleVolume = ReadSampleVolumeFromTxt(szInput);
            recipeParam.isDNase = ReadDNaseFromTxt(szInput);
            recipeParam.isInternalControl = ReadInternalControlFromTxt(szInput);
            recipeParam.ElutionBuffer = ReadElutionBufferFromTxt(szInput);
            recipeParam.LysisTime = ReadLysisTimeFromTxt(szInput);
            recipeParam.ElutionArray = ReadElutionArrayFromTxt(szInput);
            recipeParam.TactTime = ReadTactTimeFromTxt(szInput);
            recipeParam.RecipeName = ReadRecipeNameFromTxt(szInput);
            recipeParam.ProductMode = ReadProductModeFromTxt(szInput);
            recipeParam.OPTICStime = ReadOPTICStimeFromTxt(szInput);
            recipeParam.isBufferTimeMode = ReadBufferTimeModeFromTxt(szInput);
            // The control mode is chosen by first match in this order. For example, with isDNase
            // false, isInternalControl true and ElutionBuffer non-null, the mode is
            // InternalControl. A recipe that yields both ElutionBuffer and LysisTime arrays gets
            // ElutionBuffer.
            if (recipeParam.isDNase)
            {
                recipeParam.ParamControlMode = ControlMode.DNase;
            }
            else if (recipeParam.isInternalControl)
            {
                recipeParam.ParamControlMode = ControlMode.InternalControl;
            }
            else if (recipeParam.ElutionBuffer != null)
            {
                recipeParam.ParamControlMode = ControlMode.ElutionBuffer;
            }
            else if (recipeParam.LysisTime != null)
            {
                recipeParam.ParamControlMode = ControlMode.LysisTime;
            }
            else
            {
                recipeParam.ParamControlMode = ControlMode.Normal;
            }
            return recipeParam;
        }
        #endregion
        #region 將指令檔轉換成List<FunctionBase>並Return
        /// <summary>
        /// param and arg are null for a top-level script. On recursion they carry the sub-API's
        /// placeholder names and the caller's values. Each line is substituted, then classified:
        /// basic commands become FunctionBase objects, and recognised sub-API calls become
        /// FunctionSubFunctions whose children are parsed from another file. Lines matching neither
        /// are dropped.
        /// </summary>
        public static List<FunctionBase> GetBaseFunctionFromFile(string szFileName, string[] param = null, string[] arg = null)
        {
            System.IO.StreamReader sr = new System.IO.StreamReader(szFileName, System.Text.Encoding.GetEncoding("big5"));
            string szInputLine;
            List<FunctionBase> functionBases = new List<FunctionBase>();
            Stack<int> forStack = new Stack<int>();
            // The text is split on LF only, so a file written with CRLF leaves a carriage return
            // at the end of every line. That character is carried into any text the line produces,
            // such as comment text.
            string[] szInputArray = StringEncrypt.aesDecryptBase64(sr.ReadToEnd()).Split(new string[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
            sr.Close();
            foreach (var item in szInputArray)
            {
                szInputLine = item;
                // Any line containing a brace is skipped whole, so braces serve only as block
                // markers and cannot share a line with a command.
                if (szInputLine == "" || szInputLine.IndexOf("{") != -1 || szInputLine.IndexOf("}") != -1)
                {
                    continue;
                }
                // Substitution runs before classification, so a placeholder can expand into text
                // that changes which command the line is recognised as.
                szInputLine = SubstsubstituteStringWithArg(szInputLine, param, arg);
                //1.用排拒法判斷是什麼指令
                BasicFunction basicFunction;
                if (isBasicFunction(szInputLine, out basicFunction))//基本Function
                {
                    FunctionBase funcBase = GetBaseFunctionFromLine(szInputLine, param, arg);

                    if (funcBase.BaseFunctionName == BasicFunction.FOR)
                    {
                        // Each FOR pushes its loop count so that the matching For End can receive
                        // it.
                        forStack.Push(((FunctionFOR)funcBase).TargetValue);
                    }

                    // The stack pairs each For End with the innermost open FOR. In For(i=0;i<3),
                    // For(i=0;i<5), For End, For End, the first end gets 5 and the second gets 3.
                    // A For End with no open FOR makes Stack.Pop throw InvalidOperationException.
                    if (funcBase.BaseFunctionName == BasicFunction.FOREND)
                    {
                        ((FunctionFOR)funcBase).TargetValue = forStack.Pop();
                    }

                    functionBases.Add(funcBase);
                }
                else//包成FunctionSubFunctions
                {
                    // Lines that are neither basic commands nor known sub-API calls are ignored
                    // here without any error.
                    Sub_API sub_API = GetSubAPIType(szInputLine);
                    if (sub_API == Sub_API.NONE)
                    {
                        continue;
                    }
                    string szFileFolder = "";
                    // Chooses which command folder holds the sub-API's file. A value not listed in
                    // any case keeps the empty path, so every sub-API a script can call must
                    // appear here.
                    switch (sub_API)
                    {
                        case Sub_API.ELUTE_HEAT_API:
                        case Sub_API.ELUTE_VELSLOW_40_API:
                        case Sub_API.ELUTE_VELSLOW_API:
                        case Sub_API.ELUTE_W4TIP_TRIS_API:
                        case Sub_API.ELUTE_W4TIP_WATER_API:
                        case Sub_API.ELUTE_WATER_API:
                        case Sub_API.OPTICS_C_Move_S1:
                        case Sub_API.OPTICS_D2LAMP:
                        case Sub_API.OPTICS_GET_REFERENCE:
                        case Sub_API.OPTICS_MEASURE:
                        case Sub_API.OPTICS_MEASURE_W4T_ELU:
                        case Sub_API.PERFORATE_API:
                        case Sub_API.TIP_DANCE_API:
                        case Sub_API.TIP_REJECT_API:
                        case Sub_API.TIP2_REJECT_API:
                        case Sub_API.TIP2_TAKE_API:
                        case Sub_API.TIP3_REJECT_API:
                        case Sub_API.TIP3_TAKE_API:
                        case Sub_API.TIP4_REJECT_API:
                        case Sub_API.TIP4_TAKE_API:
                        case Sub_API.WASH_MG_WELL_1000_API:
                        case Sub_API.WASH_MG_WELL_EB_API:
                            // The file name is the enum member's name plus .rsp under a relative
                            // folder, so renaming an enum member also requires renaming its file.
                            szFileFolder = @"C-code Command\Group API\" + sub_API.ToString() + ".rsp";
                            break;
                        case Sub_API.TAKE_BEADS_API:
                            szFileFolder = @"C-code Command\volume API\" + sub_API.ToString() + ".rsp";
                            break;
                        case Sub_API.WASH_1_API:
                        case Sub_API.WASH_1_W5_API:
                        case Sub_API.WASH_1_W9_API:
                        case Sub_API.WASH_2_API:
                        case Sub_API.WASH_2_W6_API:
                        case Sub_API.WASH_3_API:
                        case Sub_API.WASH_4_API:
                        case Sub_API.WASH_5_API:
                        case Sub_API.WASH_6_API:
                        case Sub_API.WASH_7_API:
                        case Sub_API.WASH_8_API:
                        case Sub_API.WASH_9_API:
                            szFileFolder = @"C-code Command\Wash API\" + sub_API.ToString() + ".rsp";
                            break;
                        case Sub_API.ELUTION_API:
                        case Sub_API.MG_EL_MIX_API:
                        case Sub_API.MG_MIX_API:
                        case Sub_API.MG_WASH_API:
                        case Sub_API.MIX_API:
                        case Sub_API.MIX_HIGH_API:
                        case Sub_API.RINSE_API:
                            szFileFolder = @"C-code Command\Sub API\" + sub_API.ToString() + ".rsp";
                            break;

                    }
                    //Sub_API的引數來源
                    string[] args = GetArgumentFromLine(szInputLine);
                    //Sub_API自己的引數

                    FunctionSubFunctions functionSubFunctions = new FunctionSubFunctions();
                    functionSubFunctions.Sub_API = sub_API;
                    functionSubFunctions.FuntionArguments = args;
                    // The names from argDefine become the placeholders in the called file, and
                    // args supplies their values by position. If args has fewer entries than
                    // argDefine, substitution throws.
                    string[] szSubArg = functionSubFunctions.argDefine;
                    //Sub_API遞迴調用檔案所生成的BaseFunctionList
                    functionSubFunctions.functionBases = GetBaseFunctionFromFile(szFileFolder, szSubArg, args);
                    functionBases.Add(functionSubFunctions);
                }

            }
            sr.Close();
            return functionBases;
        }
        #endregion
        #region  雜湊函式們

        /// <summary>
        /// Builds an int from the low four bits of each byte, with the first byte least
        /// significant. For {0x12, 0x34}, the kept nibbles are 2 and 4, giving 2 + 4*16 = 66
        /// (0x42). An empty array returns 0.
        /// </summary>
        public static int ConvertIntArrayToAInt(byte[] number)
        {
            List<int[]> listIntArray = new List<int[]> { };
            foreach (byte b1 in number)
            {
                byte[] b2 = new byte[1];
                b2[0] = b1;
                BitArray ba = new BitArray(b2);
                // BitArray lists a byte's bits starting at the least significant one, so
                // inttemp[0] is bit 0.
                int[] inttemp = ba.Cast<bool>().Select(bit => bit ? 1 : 0).ToArray();//放進暫存陣列中
                // Only the first four bits are kept, which is the low nibble; the high nibble of
                // every byte is discarded.
                int[] ints ={ inttemp[0],inttemp[1],inttemp[2],inttemp[3] };
                listIntArray.Add(ints);
            }
            byte[] finalBytes = new byte[listIntArray.Count * 4];
            int t = 0;

            for (int i = 0; i < listIntArray.Count; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    finalBytes[t] = (byte)listIntArray[i][j];
                    t++;
                }

            }
            int decValue = 0;
            // Bit i of the concatenated nibbles adds 2^i. Byte k therefore contributes its low
            // nibble shifted left by 4*k bits.
            for (int i = 0; i < finalBytes.Length; i++)
            {
                if (finalBytes[i] == 1)
                {
                    decValue += (int)Math.Pow(2, i);
                }
            }

            return decValue;
        }
        #endregion
        #region 計算水量的函式庫
        /// <summary>
        /// Returns round(volume * slope + offset) using the first table row whose range contains
        /// the volume. When ranges overlap, the earlier row wins. A table that was never loaded
        /// throws NullReferenceException.
        /// </summary>
        public static int CalculateVollume(int nDrawVollum)
        {
            for (int i = 0; i < m_volumeTable.Count; i++)
            {
                // The lower bound is inclusive and the upper bound exclusive, so a value equal to
                // one row's upper bound falls into the next row.
                if ((nDrawVollum >= m_volumeTable[i][0]) && (nDrawVollum < m_volumeTable[i][1]))
                {
                    // For a row {0, 100, 1.5, 2} and input 50, the result is 50*1.5+2 = 77.
                    // Math.Round's default rounds halves to the even neighbour, so 76.5 becomes
                    // 76.
                    return (int)Math.Round((double)nDrawVollum * m_volumeTable[i][2] + m_volumeTable[i][3]);
                }
            }
            // A volume outside every row yields 0, not an error.
            return 0;
        }
        #endregion
        #region GetBaseFunctionFromFile 函式庫
        /// <summary>
        /// Replaces each placeholder with the value at the same index, working in the order of
        /// szparam. For example, params {"X1"} and args {"300"} turn Mov(X1,10) into Mov(300,10).
        /// </summary>
        private static string SubstsubstituteStringWithArg(string szInputLine, string[] szparam, string[] arg)
        {
            if (szparam == null || arg == null)
            {
                return szInputLine;
            }
            string output = szInputLine;
            for (int i = 0; i < szparam.Length; i++)
            {
                // Matching is by plain substring, so a placeholder is also replaced inside longer
                // words. A value inserted by an earlier replacement can itself be matched by a
                // later placeholder.
                if (output.IndexOf(szparam[i]) != -1)
                {
                    output = output.Replace(szparam[i], arg[i]);
                }
            }
            return output;
        }

        /// <summary>
        /// Takes the text between the first '(' and the first ')', splits it on commas and folds
        /// simple integer sums and differences. For example, (100+20,300-50,7) becomes
        /// {"120","250","7"}. A line without both parentheses returns null.
        /// </summary>
        private static string[] GetArgumentFromLine(string szInput)
        {
            if (szInput.IndexOf("(") == -1)
            {
                return null;
            }
            if (szInput.IndexOf(")") == -1)
            {
                return null;
            }
            // Because the first ')' ends the list, parentheses inside an argument cut the list
            // short.
            int headChar = szInput.IndexOf("(");
            int tailChar = szInput.IndexOf(")");

            string szContent = szInput.Substring(headChar + 1, tailChar - headChar - 1);

            string[] szContentSplit = szContent.Split(',');
            for (int i = 0; i < szContentSplit.Length; i++)
            {
                int value = 0;
                // Pieces that int.TryParse rejects count as zero in a sum. int.TryParse accepts
                // surrounding spaces, so " 20" adds 20.
                if (szContentSplit[i].IndexOf("+") != -1)
                {
                    string[] szPlus = szContentSplit[i].Split('+');
                    int plusValue = 0;
                    for (int j = 0; j < szPlus.Length; j++)
                    {
                        if (int.TryParse(szPlus[j], out plusValue))
                        {
                            value += plusValue;
                        }
                    }
                }
                else if (szContentSplit[i].IndexOf("-") != -1)
                {
                    // The first piece is the base and every later piece is subtracted. A leading
                    // minus sign gives an empty base of 0, so "-5" folds to -5.
                    string[] szMinus = szContentSplit[i].Split('-');
                    int.TryParse(szMinus[0], out value);
                    int minusValue = 0;
                    for (int j = 1; j < szMinus.Length; j++)
                    {
                        if (int.TryParse(szMinus[j], out minusValue))
                        {
                            value -= minusValue;
                        }
                    }
                }
                // A piece whose folded value is 0 keeps its original text. Plain numbers and names
                // without an operator therefore pass through unchanged, spaces included, and "5-5"
                // stays "5-5".
                if (value != 0)
                {
                    szContentSplit[i] = value.ToString();
                }
            }
            return szContentSplit;
        }
        /// <summary>
        /// Maps a line to a sub-API by first match. Three names containing spaces or parentheses
        /// are tested literally first, because the Call parsing below could not produce them. A
        /// line with none of these patterns returns NONE.
        /// </summary>
        private static Sub_API GetSubAPIType(string szInputLine)
        {
            if (szInputLine.IndexOf("OPTICS_C Move S1") != -1)
            {
                return Sub_API.OPTICS_C_Move_S1;
            }
            if (szInputLine.IndexOf("OPTICS_GET REFERENCE") != -1)
            {
                return Sub_API.OPTICS_GET_REFERENCE;
            }
            // This name contains '(' itself, so it must be matched before the Call branch, which
            // would cut the name at that parenthesis.
            if (szInputLine.IndexOf("WASH_MG_WELL_(1000)_API") != -1)
            {
                return Sub_API.WASH_MG_WELL_1000_API;
            }
            // The name is the text after "Call" up to the first '(', or to the line's end when
            // there are no arguments.
            if (szInputLine.IndexOf("Call") != -1)
            {
                int startFlag = szInputLine.IndexOf("Call") + 4;
                string szSubAPI;
                if (szInputLine.IndexOf("(") == -1)
                {
                    szSubAPI = szInputLine.Substring(startFlag, szInputLine.Length - startFlag);
                }
                else
                {
                    int endFlag = szInputLine.IndexOf("(");
                    szSubAPI = szInputLine.Substring(startFlag, endFlag - startFlag);
                }

                Sub_API myEnum;
                // The result of TryParse is ignored. On failure myEnum holds the enum's default
                // value, and that value is what gets returned.
                Enum.TryParse(szSubAPI, out myEnum);
                return myEnum;
            }
            if (szInputLine.IndexOf("ELUTION_API(") != -1)
            {
                return Sub_API.ELUTION_API;
            }
            if (szInputLine.IndexOf("MG_EL_MIX_API(") != -1)
            {
                return Sub_API.MG_EL_MIX_API;
            }
            if (szInputLine.IndexOf("MG_MIX_API(") != -1)
            {
                return Sub_API.MG_MIX_API;
            }
            if (szInputLine.IndexOf("MG_WASH_API(") != -1)
            {
                return Sub_API.MG_WASH_API;
            }
            // This check must stay after the MG_ checks, because "MG_MIX_API(" and
            // "MG_EL_MIX_API(" also contain "MIX_API(".
            if (szInputLine.IndexOf("MIX_API(") != -1)
            {
                return Sub_API.MIX_API;
            }
            if (szInputLine.IndexOf("MIX_HIGH_API(") != -1)
            {
                return Sub_API.MIX_HIGH_API;
            }
            if ((szInputLine.IndexOf("RINSE_API(") != -1))
            {
                return Sub_API.RINSE_API;
            }
            return Sub_API.NONE;
        }
        /// <summary>
        /// Classifies a line by first match. The order matters wherever one keyword contains
        /// another. Returning true sends the line to GetBaseFunctionFromLine, which tests in nearly
        /// the same order and must stay in step with this method.
        /// </summary>
        private static bool isBasicFunction(string szInputLine, out BasicFunction basicFunction)
        {
            // An apostrophe anywhere in the line makes the whole line a comment, even when command
            // text comes before it.
            if (szInputLine.IndexOf("'") != -1)
            {
                basicFunction = BasicFunction.Comment;
                return true;
            }
            // A Mov line counts as basic only when its first argument is one of the listed
            // reserved names or parses as an X, Y, V or C position name. Otherwise it falls
            // through the later checks and usually reaches GetSubAPIType.
            if (szInputLine.IndexOf("Mov(") != -1)
            {
                basicFunction = BasicFunction.Move;
                //第一個位置
                int headIndex = szInputLine.IndexOf("(");
                int endIndex = szInputLine.IndexOf(")");
                string szElement = szInputLine.Substring(headIndex + 1, endIndex - headIndex - 1);
                string[] elements = szElement.Split(',');
                // The first argument is compared exactly as written, including any spaces left by
                // the comma split.
                string szparammeter = elements[0];
                bool isReservePosition = false;
                switch (szparammeter)
                {
                    case "V_Get TIP":
                    case "V_200_10ul POS":
                    case "V_200_100ul POS":
                    case "V_200_55ul POS":
                    case "V_200_spit_45ul POS":
                        isReservePosition = true;
                        break;
                    default:
                        isReservePosition = false;
                        break;
                }
                if (isReservePosition == true)
                {
                    return true;
                }
                FunctionBase.XPosition xPosition;
                // Enum.TryParse also succeeds on numeric text, so a first argument such as "5" is
                // accepted as a position here.
                if (Enum.TryParse<FunctionBase.XPosition>(szparammeter, out xPosition))
                {
                    return true;
                }
                FunctionBase.YPosition yPosition;
                if (Enum.TryParse<FunctionBase.YPosition>(szparammeter, out yPosition))
                {
                    return true;
                }
                FunctionBase.VPosition vPosition;
                if (Enum.TryParse<FunctionBase.VPosition>(szparammeter, out vPosition))
                {
                    basicFunction = BasicFunction.Move;
                    return true;
                }
                FunctionBase.CPosition cPosition;
                if (Enum.TryParse<FunctionBase.CPosition>(szparammeter, out cPosition))
                {
                    return true;
                }
            }
            if (szInputLine.IndexOf("Smove(") != -1)
            {
                basicFunction = BasicFunction.Smove;
                return true;
            }
            if (szInputLine.IndexOf("ME(") != -1)
            {
                basicFunction = BasicFunction.ME_UP_Down;
                return true;
            }
            if (szInputLine.IndexOf("D2 Lamp(") != -1)
            {
                basicFunction = BasicFunction.D2Lamp;
                return true;
            }
            if (szInputLine.IndexOf("UV_ON(") != -1)
            {
                basicFunction = BasicFunction.UV;
                return true;
            }
            // SubDisplay( also contains Display(, so the line is excluded here and reaches its own
            // check further down.
            if (szInputLine.IndexOf("Display(") != -1)
            {
                if (szInputLine.IndexOf("SubDisplay(") == -1)
                {
                    basicFunction = BasicFunction.DISPLAY;
                    return true;
                }
            }
            if (szInputLine.IndexOf("Heater(") != -1)
            {
                basicFunction = BasicFunction.Heater;
                return true;
            }
            if (szInputLine.IndexOf("SubDisplay(") != -1)
            {
                basicFunction = BasicFunction.SUBDISPLAY;
                return true;
            }
            if (szInputLine.IndexOf("Delay(") != -1)
            {
                basicFunction = BasicFunction.Delay;
                return true;
            }
            if (szInputLine.IndexOf("Draw(") != -1)
            {
                basicFunction = BasicFunction.Draw;
                return true;
            }
            if (szInputLine.IndexOf("Spit(") != -1)
            {
                basicFunction = BasicFunction.Spit;
                return true;
            }
            if (szInputLine.IndexOf("IF(") != -1)
            {
                basicFunction = BasicFunction.IF;
                return true;
            }
            if (szInputLine.IndexOf("IF End") != -1)
            {
                basicFunction = BasicFunction.IFEND;
                return true;
            }
            // Only the exact text i=0 marks a loop start, so For(i = 0;...) written with spaces is
            // not recognised.
            if (szInputLine.IndexOf("For") != -1)
            {
                if (szInputLine.IndexOf("i=0") != -1)
                {
                    basicFunction = BasicFunction.FOR;
                    return true;
                }
            }
            if (szInputLine.IndexOf("For") != -1)
            {
                if (szInputLine.IndexOf("End") != -1)
                {
                    basicFunction = BasicFunction.FOREND;
                    return true;
                }
            }
            if (szInputLine.IndexOf("Start OPTIC MEASURE") != -1)
            {
                basicFunction = BasicFunction.Start_OPTIC_MEASURE;
                return true;
            }
            if (szInputLine.IndexOf("Read OPTIC Data") != -1)
            {
                basicFunction = BasicFunction.Read_OPTIC_Data;
                return true;
            }
            if (szInputLine.IndexOf("DARK_COPYALL") != -1)
            {
                basicFunction = BasicFunction.DARK_COPYALL;
                return true;
            }
            if (szInputLine.IndexOf("OPTICS_TACTTIME_LOG") != -1)
            {
                basicFunction = BasicFunction.OPTICS_TACTTIME_LOG;
                return true;
            }
            if (szInputLine.IndexOf("Cooler(") != -1)
            {
                basicFunction = BasicFunction.COOLER;
                return true;
            }
            if (szInputLine.IndexOf("Goto(") != -1)
            {
                basicFunction = BasicFunction.GOTO;
                return true;
            }
            // NONE with false sends the caller to the sub-API lookup instead.
            basicFunction = BasicFunction.NONE;
            return false;
        }
        /// <summary>
        /// Builds one command object from a line that isBasicFunction accepted. The order of checks
        /// mirrors that method, except that Goto is tested before Draw. It returns null when
        /// nothing matches.
        /// </summary>
        private static FunctionBase GetBaseFunctionFromLine(string szInputLine, string[] param, string[] arg)
        {
            // The caller has already substituted this line, so this second pass changes text only
            // when an inserted value itself contains a placeholder name.
            szInputLine = SubstsubstituteStringWithArg(szInputLine, param, arg);
            // The comment text runs from just after the first apostrophe to the end of the line.
            if (szInputLine.IndexOf("'") != -1)
            {
                int headChar = szInputLine.IndexOf("'");
                string szComment = szInputLine.Substring(headChar + 1, szInputLine.Length - 1 - headChar);
                FunctionComment functionComment = new FunctionComment(szComment);
                return functionComment;
            }
            if (szInputLine.IndexOf("Mov(") != -1)
            {
                string[] splitArgument = GetArgumentFromLine(szInputLine);
                FunctionMove functionMove = new FunctionMove(splitArgument[0], splitArgument[1]);
                return functionMove;
            }
            if (szInputLine.IndexOf("Smove(") != -1)
            {
                string[] splitArgument = GetArgumentFromLine(szInputLine);
                FunctionSMove functionSMove = new FunctionSMove(splitArgument[0], splitArgument[1], splitArgument[2], splitArgument[3]);
                return functionSMove;
            }
            if (szInputLine.IndexOf("ME(") != -1)
            {
                string[] splitArgument = GetArgumentFromLine(szInputLine);
                FunctionMEupdown functionMEupdown = new FunctionMEupdown(splitArgument[0]);
                return functionMEupdown;
            }
            if (szInputLine.IndexOf("D2 Lamp(") != -1)
            {
                string[] splitArgument = GetArgumentFromLine(szInputLine);
                FunctionD2Lamp functionD2Lamp = new FunctionD2Lamp(splitArgument[0], splitArgument[1]);
                return functionD2Lamp;
            }
            if (szInputLine.IndexOf("UV_ON(") != -1)
            {
                string[] splitArgument = GetArgumentFromLine(szInputLine);
                FunctionUV functionUV = new FunctionUV(splitArgument[0]);
                return functionUV;
            }
            if (szInputLine.IndexOf("Display(") != -1)
            {
                if (szInputLine.IndexOf("SubDisplay(") == -1)
                {
                    // The shown text lies between the first and last double quote, so it may
                    // contain inner quotes. The line must hold a quoted pair for the Substring
                    // call to succeed.
                    int headChar = szInputLine.IndexOf("\"");
                    int tailChar = szInputLine.LastIndexOf("\"");
                    string szDisplay = szInputLine.Substring(headChar + 1, tailChar - headChar - 1);
                    FunctionDisplay functionDisplay = new FunctionDisplay(szDisplay);
                    return functionDisplay;
                }
            }
            if (szInputLine.IndexOf("Heater(") != -1)
            {
                string[] splitArgument = GetArgumentFromLine(szInputLine);
                FunctionHeater functionHeater = new FunctionHeater(splitArgument[0], splitArgument[1], splitArgument[2]);
                return functionHeater;
            }
            if (szInputLine.IndexOf("SubDisplay(") != -1)
            {
                int headChar = szInputLine.IndexOf("\"");
                int tailChar = szInputLine.LastIndexOf("\"");
                string szDisplay = szInputLine.Substring(headChar + 1, tailChar - headChar - 1);
                FunctionSubDisplay functionSubDisplay = new FunctionSubDisplay(szDisplay);
                return functionSubDisplay;
            }
            if (szInputLine.IndexOf("Delay(") != -1)
            {
                string[] splitArgument = GetArgumentFromLine(szInputLine);
                FunctionDelay functionDelay = new FunctionDelay(splitArgument[0]);
                return functionDelay;
            }
            if (szInputLine.IndexOf("Goto(") != -1)
            {
                string[] splitArgument = GetArgumentFromLine(szInputLine);
                FunctionGoto functionGoto = new FunctionGoto(splitArgument[0]);
                return functionGoto;
            }
            if (szInputLine.IndexOf("Draw(") != -1)
            {
                string[] splitArgument = GetArgumentFromLine(szInputLine);
                FunctionDraw functionDraw = new FunctionDraw(splitArgument[0], splitArgument[1]);
                return functionDraw;
            }
            if (szInputLine.IndexOf("Spit(") != -1)
            {
                string[] splitArgument = GetArgumentFromLine(szInputLine);
                FunctionSpit functionSpit = new FunctionSpit(splitArgument[0], splitArgument[1]);
                return functionSpit;
            }
            // The condition is split on '=', so IF(A=B) gives "A" and "B" to FunctionIF.
            if (szInputLine.IndexOf("IF(") != -1)
            {
                int headChar = szInputLine.IndexOf("(");
                int tailChar = szInputLine.IndexOf(")");
                string szContent = szInputLine.Substring(headChar + 1, tailChar - headChar - 1);
                string[] splitArgument = szContent.Split('=');
                FunctionIF functionIF = new FunctionIF(splitArgument[0], splitArgument[1]);
                return functionIF;
            }
            if (szInputLine.IndexOf("IF End") != -1)
            {
                FunctionIF functionIF = new FunctionIF("END", "");
                return functionIF;
            }
            if (szInputLine.IndexOf("For") != -1)
            {
                if (szInputLine.IndexOf("i=0") != -1)
                {
                    // The count is read from the second semicolon part after '<'. For
                    // For(i=0;i<3;i++), the part is "i<3" and FunctionFOR receives "3".
                    int headChar = szInputLine.IndexOf("(");
                    int tailChar = szInputLine.IndexOf(")");
                    string szContent = szInputLine.Substring(headChar + 1, tailChar - headChar - 1);
                    string[] szSplitArg = szContent.Split(';');
                    string[] szSplitArg2 = szSplitArg[1].Split('<');
                    FunctionFOR fUNCTIONFOR = new FunctionFOR(szSplitArg2[1]);
                    return fUNCTIONFOR;
                }
            }
            if (szInputLine.IndexOf("For") != -1)
            {
                if (szInputLine.IndexOf("End") != -1)
                {
                    // The end marker carries no count here; GetBaseFunctionFromFile fills
                    // TargetValue from its loop stack.
                    FunctionFOR fUNCTIONFOR = new FunctionFOR("END");
                    return fUNCTIONFOR;
                }
            }
            // Only lines containing the parenthesised form OPTIC MEASURE( reach this branch and
            // receive four arguments.
            if (szInputLine.IndexOf("OPTIC MEASURE(") != -1)
            {
                string[] splitArgument = GetArgumentFromLine(szInputLine);
                FunctionOpticMeasure functionOpticMeasure = new FunctionOpticMeasure(splitArgument[0], splitArgument[1], splitArgument[2], splitArgument[3]);
                return functionOpticMeasure;
            }
            if (szInputLine.IndexOf("Read OPTIC Data(") != -1)
            {
                string[] splitArgument = GetArgumentFromLine(szInputLine);
                FunctionReadOptic functionReadOptic = new FunctionReadOptic(splitArgument[0]);
                return functionReadOptic;
            }
            if (szInputLine.IndexOf("DARK_COPYALL(") != -1)
            {
                string[] splitArgument = GetArgumentFromLine(szInputLine);
                FunctionDarkCopy functionDarkCopy = new FunctionDarkCopy(splitArgument[0]);
                return functionDarkCopy;
            }
            if (szInputLine.IndexOf("OPTICS_TACTTIME_LOG(") != -1)
            {
                string[] splitArgument = GetArgumentFromLine(szInputLine);
                FunctionOpticsTactTimeLog functionOpticsTactTimeLog = new FunctionOpticsTactTimeLog(splitArgument[0]);
                return functionOpticsTactTimeLog;
            }
            if (szInputLine.IndexOf("Cooler(") != -1)
            {
                string[] splitArgument = GetArgumentFromLine(szInputLine);
                FunctionCooler functionCooler = new FunctionCooler(splitArgument[0]);
                return functionCooler;
            }
            return null;

        }
        #endregion

        #region GetRecipeParamFromFile 函式庫
        /// <summary>
        /// Returns the trimmed text between the Code No line and the Sample Volume heading.
        /// </summary>
        private static string ReadParamNameFromTxt(string szText)
        {
            string output = GetStringBetween(szText, "Code No\r\n", "Sample Volume");
            output = output.Trim();
            return output;
        }
        /// <summary>
        /// Reads four integers, one per line. If all four are 0 the method returns null rather than
        /// an array of zeros.
        /// </summary>
        private static int[] ReadSampleVolumeFromTxt(string szText)
        {
            string output = GetStringBetween(szText, "Sample Volume\r\n", "DNase Treatmen");
            string[] szArray = output.Split('\n');
            int[] value = new int[4];
            // Each piece keeps its trailing carriage return, which int.Parse accepts as trailing
            // white space. A missing or non-numeric line throws.
            value[0] = int.Parse(szArray[0]);
            value[1] = int.Parse(szArray[1]);
            value[2] = int.Parse(szArray[2]);
            value[3] = int.Parse(szArray[3]);
            if (value[0] == 0 && value[1] == 0 && value[2] == 0 && value[3] == 0)
            {
                return null;
            }
            return value;
        }
        /// <summary>
        /// Only a first line that parses to exactly 1 gives true; any other value or unparsable
        /// text gives false. The next method follows the same rule.
        /// </summary>
        private static bool ReadDNaseFromTxt(string szText)
        {
            string output = GetStringBetween(szText, "DNase Treatmen\r\n", "Internal Control");
            string[] szArray = output.Split('\n');
            int value = 0;
            int.TryParse(szArray[0], out value);
            if (value == 1)
            {
                return true;
            }
            return false;
        }
        private static bool ReadInternalControlFromTxt(string szText)
        {
            string output = GetStringBetween(szText, "Internal Control\r\n", "Elution Buffer");
            string[] szArray = output.Split('\n');
            int value = 0;
            int.TryParse(szArray[0], out value);
            if (value == 1)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Cuts the Elution Buffer section into four slots marked #1 to #4. The last slot runs to
        /// the end of the section, and each slot is classified by GetElution_Buffer.
        /// </summary>
        private static Elution_Buffer[] ReadElutionBufferFromTxt(string szText)
        {
            string szOutput = GetStringBetween(szText, "Elution Buffer\r\n", "Elution Volume");
            const string szTarget1 = "#1\r\n";
            const string szTarget2 = "#2\r\n";
            const string szTarget3 = "#3\r\n";
            const string szTarget4 = "#4\r\n";
            string append1 = GetStringBetween(szOutput, szTarget1, szTarget2);
            string append2 = GetStringBetween(szOutput, szTarget2, szTarget3);
            string append3 = GetStringBetween(szOutput, szTarget3, szTarget4);
            int startIndex4 = szOutput.IndexOf(szTarget4) + szTarget4.Length;
            string append4 = szOutput.Substring(startIndex4, szOutput.Length - startIndex4);
            // The presence test searches the whole recipe text, not just this section, for TRIS or
            // WATER. Only when both are absent does the method return null.
            if (szText.IndexOf(Elution_Buffer.TRIS.ToString()) == -1 && szText.IndexOf(Elution_Buffer.WATER.ToString()) == -1)
            {
                return null;
            }
            Elution_Buffer[] elution_Buffer = new Elution_Buffer[4];
            elution_Buffer[0] = GetElution_Buffer(append1);
            elution_Buffer[1] = GetElution_Buffer(append2);
            elution_Buffer[2] = GetElution_Buffer(append3);
            elution_Buffer[3] = GetElution_Buffer(append4);
            return elution_Buffer;
        }
        /// <summary>
        /// Reads the same Elution Buffer section and slots as ReadElutionBufferFromTxt, but
        /// classifies them by lysis time. The result is null only when neither "2hr" nor "16hr"
        /// appears anywhere in the recipe text.
        /// </summary>
        private static Lysis_Time[] ReadLysisTimeFromTxt(string szText)
        {
            string szOutput = GetStringBetween(szText, "Elution Buffer\r\n", "Elution Volume");
            const string szTarget1 = "#1\r\n";
            const string szTarget2 = "#2\r\n";
            const string szTarget3 = "#3\r\n";
            const string szTarget4 = "#4\r\n";
            string append1 = GetStringBetween(szOutput, szTarget1, szTarget2);
            string append2 = GetStringBetween(szOutput, szTarget2, szTarget3);
            string append3 = GetStringBetween(szOutput, szTarget3, szTarget4);
            int startIndex4 = szOutput.IndexOf(szTarget4) + szTarget4.Length;
            string append4 = szOutput.Substring(startIndex4, szOutput.Length - startIndex4);
            if (szText.IndexOf("2hr") == -1 && szText.IndexOf("16hr") == -1)
            {
                return null;
            }
            Lysis_Time[] lysis_Time = new Lysis_Time[4];
            lysis_Time[0] = GetLysis_Time(append1);
            lysis_Time[1] = GetLysis_Time(append2);
            lysis_Time[2] = GetLysis_Time(append3);
            lysis_Time[3] = GetLysis_Time(append4);
            return lysis_Time;
        }
        /// <summary>
        /// WATER is tested first, so a slot mentioning both buffers counts as WATER; a slot
        /// mentioning neither gives NONE.
        /// </summary>
        private static Elution_Buffer GetElution_Buffer(string szText)
        {
            if (szText.IndexOf("WATER") != -1)
            {
                return Elution_Buffer.WATER;
            }
            if (szText.IndexOf("TRIS") != -1)
            {
                return Elution_Buffer.TRIS;
            }
            return Elution_Buffer.NONE;
        }
        private static Lysis_Time GetLysis_Time(string szText)
        {
            if (szText.IndexOf("2hr") != -1)
            {
                return Lysis_Time.TwoHR;
            }
            if (szText.IndexOf("16hr") != -1)
            {
                return Lysis_Time.SixteenHR;
            }
            return Lysis_Time.NONE;
        }
        /// <summary>
        /// Builds four arrays of five ints each. Element 0 is the value between "#n" and "#n Data",
        /// and elements 1 to 4 are the four lines after "#n Data". For example, "#1\r\n50\r\n#1
        /// Data\r\n10\r\n20\r\n30\r\n40\r\n#2..." gives {50,10,20,30,40}.
        /// </summary>
        private static List<int[]> ReadElutionArrayFromTxt(string szText)
        {
            string szOutput = GetStringBetween(szText, "Elution Volume\r\n", "Tact time");
            const string szTarget1 = "#1\r\n";
            const string szTarget2 = "#2\r\n";
            const string szTarget3 = "#3\r\n";
            const string szTarget4 = "#4\r\n";
            const string szTargetArray1 = "#1 Data\r\n";
            const string szTargetArray2 = "#2 Data\r\n";
            const string szTargetArray3 = "#3 Data\r\n";
            const string szTargetArray4 = "#4 Data\r\n";
            int[] ElutionArray0 = new int[5];
            int[] ElutionArray1 = new int[5];
            int[] ElutionArray2 = new int[5];
            int[] ElutionArray3 = new int[5];

            // "#1 Data" does not contain "#1\r\n", so the two markers cannot be confused in the
            // searches.
            ElutionArray0[0] = int.Parse(GetStringBetween(szOutput, szTarget1, szTargetArray1));
            ElutionArray1[0] = int.Parse(GetStringBetween(szOutput, szTarget2, szTargetArray2));
            ElutionArray2[0] = int.Parse(GetStringBetween(szOutput, szTarget3, szTargetArray3));
            ElutionArray3[0] = int.Parse(GetStringBetween(szOutput, szTarget4, szTargetArray4));

            string[] szArray0 = GetStringBetween(szOutput, szTargetArray1, szTarget2).Split('\n');
            GetElutionArrayFromStringArray(ref ElutionArray0, szArray0);
            string[] szArray1 = GetStringBetween(szOutput, szTargetArray2, szTarget3).Split('\n');
            GetElutionArrayFromStringArray(ref ElutionArray1, szArray1);
            string[] szArray2 = GetStringBetween(szOutput, szTargetArray3, szTarget4).Split('\n');
            GetElutionArrayFromStringArray(ref ElutionArray2, szArray2);
            // The fourth data block has no following marker, so it runs to the end of the section.
            int startIndex3 = szOutput.IndexOf(szTargetArray4) + szTargetArray4.Length;
            int endIndex3 = szOutput.Length;
            string[] szArray3 = szOutput.Substring(startIndex3, endIndex3 - startIndex3).Split('\n');
            GetElutionArrayFromStringArray(ref ElutionArray3, szArray3);

            List<int[]> elutionArray = new List<int[]>();
            elutionArray.Add(ElutionArray0);
            elutionArray.Add(ElutionArray1);
            elutionArray.Add(ElutionArray2);
            elutionArray.Add(ElutionArray3);
            return elutionArray;
        }
        /// <summary>
        /// Fills indexes 1 to 4 from pieces 0 to 3. Extra pieces, such as the empty one after a
        /// final line break, are ignored. Fewer than four pieces throw.
        /// </summary>
        private static void GetElutionArrayFromStringArray(ref int[] ElutionArray, string[] szElutionArray)
        {
            for (int i = 1; i < ElutionArray.Length; i++)
            {
                ElutionArray[i] = int.Parse(szElutionArray[i - 1]);
            }
        }
        /// <summary>
        /// Reads exactly four integers, one per line, from the Tact time section; the trailing
        /// carriage returns are accepted by int.Parse.
        /// </summary>
        private static int[] ReadTactTimeFromTxt(string szText)
        {
            string[] szOutputArray = GetStringBetween(szText, "Tact time\r\n", "Recipe Name").Split('\n');
            int[] TactArry = new int[4];
            for (int i = 0; i < TactArry.Length; i++)
            {
                TactArry[i] = int.Parse(szOutputArray[i]);
            }
            return TactArry;
        }
        private static string ReadRecipeNameFromTxt(string szText)
        {
            string szOutput = GetStringBetween(szText, "Recipe Name\r\n", "TEST or PRODUCT Mode");
            // The name is the section text up to its first CRLF. The section must contain a CRLF,
            // since a missing one gives index -1 and Remove throws.
            int index = szOutput.IndexOf("\r\n");
            string szOutput2 = szOutput.Remove(index, szOutput.Length - index);
            return szOutput2;
        }
        /// <summary>
        /// Only the first line is used; unparsable text gives mode 0.
        /// </summary>
        private static int ReadProductModeFromTxt(string szText)
        {
            string[] szOutputArray = GetStringBetween(szText, "TEST or PRODUCT Mode\r\n", "OPTICS time").Split('\n');
            int nOutput = 0;
            int.TryParse(szOutputArray[0], out nOutput);
            return nOutput;
        }
        /// <summary>
        /// Reads exactly three integers, one per line, from the OPTICS time section.
        /// </summary>
        private static int[] ReadOPTICStimeFromTxt(string szText)
        {
            string[] szOutputArray = GetStringBetween(szText, "OPTICS time\r\n", "Buffer Time Mode").Split('\n');
            int[] TactArry = new int[3];
            for (int i = 0; i < TactArry.Length; i++)
            {
                TactArry[i] = int.Parse(szOutputArray[i]);
            }
            return TactArry;
        }
        /// <summary>
        /// Everything after the heading up to the end of the text must be one integer. Surrounding
        /// white space is allowed, any non-zero value gives true, and other trailing text makes
        /// int.Parse throw.
        /// </summary>
        private static bool ReadBufferTimeModeFromTxt(string szText)
        {
            string szTarget = "Buffer Time Mode";
            int startIndex = szText.IndexOf(szTarget) + szTarget.Length;
            int endIndex = szText.Length;
            string sz = szText.Substring(startIndex, endIndex - startIndex);
            int value = int.Parse(sz);
            if (value == 0)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Returns the text that starts right after the first arg1 and ends before the first arg2.
        /// For "A\r\nxx\r\nB" with arg1 "A\r\n" and arg2 "B", it returns "xx\r\n".
        /// </summary>
        private static string GetStringBetween(string szInput, string arg1, string arg2)
        {
            string szTarget1 = arg1;
            int Targetlen1 = szTarget1.Length;

            string szTarget2 = arg2;
            // If arg1 is missing, IndexOf gives -1 and the start falls to arg1's length minus one
            // instead of failing.
            int startIndex = szInput.IndexOf(szTarget1) + Targetlen1;
            // arg2 is searched from the start of the input, not after arg1. An arg2 that occurs
            // before arg1 gives a negative length, and Substring throws.
            int endIndex = szInput.IndexOf(szTarget2);
            return szInput.Substring(startIndex, endIndex - startIndex);
        }
        #endregion

        #region GetBaseFunctionFromFile Function
        /// <summary>
        /// Concatenates each object's GetCommand rows in order, then writes into column 3 of every
        /// IF and FOR row the row index of its matching end. Column 0 of each row must hold the
        /// BasicFunction code, and each row needs at least four columns.
        /// </summary>
        public static List<int[]> ConvertListFunciotnBaseToIntArray(List<FunctionBase> functionBases)
        {
            List<int[]> outputArray = new List<int[]>();
            for (int i = 0; i < functionBases.Count; i++)
            {
                List<int[]> addList = functionBases[i].GetCommand();
                for (int j = 0; j < addList.Count; j++)
                {
                    outputArray.Add(addList[j]);
                }
            }
            // Scanning backwards, each IF End index is pushed and each IF pops the nearest
            // unmatched end after it. For rows 0 IF, 1 IF, 2 IF End, 3 IF End, row 1 gets 2 and
            // row 0 gets 3. An IF with no later end makes Pop throw.
            Stack<int> forStack = new Stack<int>();
            for (int i = outputArray.Count - 1; i >= 0; i--)
            {
                if (outputArray[i][0] == (int)BasicFunction.IFEND)
                {
                    forStack.Push(i);
                }
                if (outputArray[i][0] == (int)BasicFunction.IF)
                {
                    outputArray[i][3] = forStack.Pop();
                }
            }
            // The same backward pairing is applied to FOR and For End rows with a separate stack,
            // so loops and conditionals are matched independently.
            Stack<int> forStack2 = new Stack<int>();
            for (int i = outputArray.Count - 1; i >= 0; i--)
            {
                if (outputArray[i][0] == (int)BasicFunction.FOREND)
                {
                    forStack2.Push(i);
                }
                if (outputArray[i][0] == (int)BasicFunction.FOR)
                {
                    outputArray[i][3] = forStack2.Pop();
                }
            }
            return outputArray;
        }
        #endregion

        #region 部分到下載區間的接變換的函式群

        /// <summary>
        /// Packs rows into blocks of eachCount rows, each row EACH_CMD_LENGTH values wide. The
        /// final block is padded with zeros. For example, 25 rows with eachCount 10 give three
        /// blocks, the last holding five rows followed by zeros. eachCount must be positive, and
        /// the input must have at least one row or inputArray[0] throws.
        /// </summary>
        public static List<int[]> DevideCommandToBiggerArray(List<int[]> inputArray, int eachCount)
        {
            List<int[]> listOutput = new List<int[]>();
            int index = 0;
            while (true)
            {
                // A new array starts as all zeros, and that zero fill is the padding the last
                // block carries.
                int[] ArrayTemp = new int[eachCount * EACH_CMD_LENGTH];
                for (int j = 0; j < eachCount; j++)
                {
                    for (int k = 0; k < EACH_CMD_LENGTH; k++)
                    {

                        ArrayTemp[j * EACH_CMD_LENGTH + k] = inputArray[index][k];
                    }
                    // The method returns as soon as the last row is copied. Twenty rows with
                    // eachCount 10 therefore give exactly two blocks, with no empty trailing
                    // block.
                    if (index == (inputArray.Count - 1))
                    {
                        listOutput.Add(ArrayTemp);
                        return listOutput;
                    }
                    index++;
                }
                listOutput.Add(ArrayTemp);
            }

        }
        /// <summary>
        /// Reverses the packing by cutting a flat list into rows of EACH_CMD_LENGTH. Zero padding
        /// from DevideCommandToBiggerArray comes back as all-zero rows.
        /// </summary>
        public static List<int[]> ReCollectCommandFromIntArray(List<int> inputArray)
        {
            // Integer division drops a partial row: 25 values give two rows and the last five are
            // ignored.
            var intArrayCount = inputArray.Count / EACH_CMD_LENGTH;
            List<int[]> listOutput = new List<int[]>();
            for (int i = 0; i < intArrayCount; i++)
            {
                int[] tempArray = new int[EACH_CMD_LENGTH];
                for (int j = 0; j < EACH_CMD_LENGTH; j++)
                {
                    tempArray[j] = inputArray[EACH_CMD_LENGTH * i + j];
                }
                listOutput.Add(tempArray);
            }
            return listOutput;
        }
        #endregion

        #region 將int 轉換成兩個word的函式群
        /// <summary>
        /// Returns {low word, high word}, each from 0 to 65535, so the pair holds the 32-bit
        /// two's-complement value. For 70000 the result is {4464, 1}, and for -1 it is {65535,
        /// 65535}.
        /// </summary>
        public static int[] ConvetIntTo2Words(int nInput)
        {//將負數 轉換成兩word給modbus
            int[] finalVoltage = new int[2];
            int VoltageHighWord;
            if (nInput < 0)
            {
                // The right shift keeps the sign, so the adjustment adds 65536. For -70000, the
                // shift gives -2, so the high word is 65534 and the low word is 61072. The pair is
                // 65534*65536+61072, which equals 2^32-70000.
                VoltageHighWord = 0xFFFF + (nInput >> 16) + 1;
            }
            else
            {
                VoltageHighWord = (nInput >> 16);
            }

            // Masking a negative int keeps its low 16 bits as a value from 0 to 65535, which is
            // the low word of its two's-complement form.
            int VoltageLowWord = nInput & 0xFFFF;
            finalVoltage[0] = VoltageLowWord;
            finalVoltage[1] = VoltageHighWord;
            return finalVoltage;
        }
        #endregion

        #region 字串轉指令的函式群
        /// <summary>
        /// Packs text two ASCII characters per int, with the first character in the high byte, and
        /// pads an odd length with a space. For example, "ABC" gives {16706, 17184}: 65*256+66 and
        /// 67*256+32. Characters outside ASCII become '?'. An empty string gives an empty array.
        /// </summary>
        public static int[] ConvertStringToCMD(string szText)
        {
            byte[] bArray = new byte[szText.Length + (szText.Length % 2)];//讓array的長度為szText.Length+1(當長度為奇數時)
            byte[] bTempArray = System.Text.Encoding.ASCII.GetBytes(szText);
            int[] outputArray = new int[bTempArray.Length / 2 + bTempArray.Length % 2];

            for (int i = 0; i < bArray.Length; i++)
            {
                bArray[i] = 0x20;//把整體設定為space
            }
            for (int i = 0; i < bTempArray.Length; i++)
            {
                bArray[i] = bTempArray[i];//內容換掉
            }
            for (int i = 0; i < outputArray.Length; i++)
            {
                // Each output value combines characters 2i and 2i+1, which is why bArray was
                // rounded up to an even length.
                outputArray[i] = (((int)bArray[2 * i]) * 0x100) + ((int)bArray[2 * i + 1]);
            }
            return outputArray;
        }
        /// <summary>
        /// Reverses ConvertStringToCMD by splitting each value into high and low bytes. For
        /// example, {16706, 17184} gives "ABC " with the padding space kept.
        /// </summary>
        public static string ConvertCMDToString(int[] cmd)
        {
            string szOutput = "";
            for (int i = 0; i < cmd.Length; i++)
            {
                // For values from 0 to 65535, dividing by 256 gives the high byte and the
                // remainder gives the low byte, and each is cast straight to a char.
                int temp1 = cmd[i] / 0x100;
                int temp2 = cmd[i] % 0x100;
                string szTemp = Convert.ToString((char)temp1) + Convert.ToString((char)temp2);
                szOutput += szTemp;
            }
            return szOutput;
        }
        #endregion
    }
}
