/*
 * Defines the numeric codes the preparation program stores and sends: command codes for the motion
 * and process functions of the two zones, sub-procedure numbers, slots in a command frame, axis
 * numbers, and option sets for kits, tubes, reactions, buffers, lysis time, divider direction,
 * cooler, lamp, ME position and tray shape. Each member's number, not its name or position, is
 * what other code relies on. Several enums reuse names or numbers with different meanings, so
 * values must be translated member by member and not cast from one enum to another.
 */
namespace PCRPrepare
{
    #region 系統基本動作集合
    /// <summary>
    /// 基礎動作集合
    /// </summary>
    public enum BasicFunction
    {
        /// <summary>
        /// Codes are sparse: 2, 8, 12 and others have no member. A number read back may therefore
        /// match no name, and ToString then returns just the digits. NONE is 0, which is also
        /// default(BasicFunction).
        /// </summary>
        NONE = 0,
        Move = 1,
        FOR = 3,
        FOREND = 4,
        ME_UP_Down = 5,
        D2Lamp = 6,
        Heater = 7,
        MoveTwoAxis = 9,
        Draw = 11,
        Spit = 13,
        X_SPEED_CHANGE = 16,
        Y_SPEED_CHANGE = 17,
        V_SPEED_CHANGE = 18,
        Delay = 19,
        Comment = 24,
        Call_Comment = 25,
        Call_Comment_END = 26,
        IF = 27,
        IFEND = 28,
        Start_OPTIC_MEASURE = 30,
        Read_OPTIC_Data = 31,
        DARK_COPYALL = 32,
        OPTICS_COUNT_LOG = 33,
        OPTICS_TACTTIME_LOG = 34,
        GOTO = 36,
        UV = 42,
        MOVE_PreventDropPosition = 60,
        MOVE_DividerPosition = 61,
        Smove = 62,
        Smove2 = 63,
        DISPLAY = 70,
        SUBDISPLAY = 75,
        /// <summary>
        /// From 100 up the names match Sub_API members, but the numbers differ. For example,
        /// MIX_API is 100 here and 39 there.
        /// </summary>
        MIX_API = 100,
        RINSE = 101,
        MG_WASH = 102,
        MG_MIX = 103,
        ELUTION = 104,
        MIX_HIGH = 105,
        MG_EL_MIX = 106,
        ELUTION_MIX = 107,
        COOLER = 108,
        // B zone user codes: the single-axis and X/C frames have the Move and MoveTwoAxis layouts,
        // the premix check is BZoneBasicFunction.Check_Premix; 10 is an unused code for the Y/V frame.
        USER_CODE_MOVE_SINGLE = Move,
        USER_CODE_MOVE_XC = MoveTwoAxis,
        USER_CODE_MOVE_YV = 10,
        /// <summary>
        /// Takes its value, 7788, from BZoneBasicFunction, so renumbering Check_Premix there
        /// changes this code too.
        /// </summary>
        USER_CODE_PremixCheck = BZoneBasicFunction.Check_Premix
    }

    /// <summary>
    /// B區常用的基礎動作
    /// </summary>
    public enum BZoneBasicFunction
    {
        /// <summary>
        /// Members are not in numeric order; Mix (18) follows 40 and 41. Move, Prevent_Drop_Move
        /// and Seperate_Move share numbers with BasicFunction.Move, MOVE_PreventDropPosition and
        /// MOVE_DividerPosition. Other numbers differ in meaning: 16 is Draw_Liquid here but
        /// X_SPEED_CHANGE there, and 19 is ChangeSampleID here but Delay there.
        /// </summary>
        Move = 1,
        Detect_Liquid = 14,
        Spit_Liquid = 15,
        Draw_Liquid = 16,
        Get_Tip = 40,
        Drop_Tip = 41,
        Mix = 18,
        Prevent_Drop_Move = 60,
        Seperate_Move = 61,
        ChangeSampleID = 19,
        StatusMonitor = 39,
        FindZero = 43,
        Check_Premix = 7788
    }

    /// <summary>
    /// 從 FunctionProcessor 裏面拆分出來的subAPI
    /// </summary>
    enum Sub_API
    {
        /// <summary>
        /// Internal and numbered 1 to 42 without gaps.
        /// </summary>
        NONE = 0,
        WASH_1_API = 1,
        WASH_1_W5_API = 2,
        WASH_1_W9_API = 3,
        WASH_2_API = 4,
        WASH_2_W6_API = 5,
        WASH_3_API = 6,
        WASH_4_API = 7,
        WASH_5_API = 8,
        WASH_6_API = 9,
        WASH_8_API = 10,
        WASH_9_API = 11,
        TAKE_BEADS_API = 12,
        ELUTE_HEAT_API = 13,
        ELUTE_VELSLOW_40_API = 14,
        ELUTE_VELSLOW_API = 15,
        ELUTE_W4TIP_TRIS_API = 16,
        ELUTE_W4TIP_WATER_API = 17,
        ELUTE_WATER_API = 18,
        OPTICS_C_Move_S1 = 19,
        OPTICS_D2LAMP = 20,
        OPTICS_GET_REFERENCE = 21,
        OPTICS_MEASURE = 22,
        OPTICS_MEASURE_W4T_ELU = 23,
        PERFORATE_API = 24,
        TIP_DANCE_API = 25,
        TIP_REJECT_API = 26,
        TIP2_REJECT_API = 27,
        TIP2_TAKE_API = 28,
        TIP3_REJECT_API = 29,
        TIP3_TAKE_API = 30,
        TIP4_REJECT_API = 31,
        TIP4_TAKE_API = 32,
        WASH_MG_WELL_1000_API = 33,
        WASH_MG_WELL_EB_API = 34,
        ELUTION_API = 35,
        MG_EL_MIX_API = 36,
        MG_MIX_API = 37,
        MG_WASH_API = 38,
        MIX_API = 39,
        MIX_HIGH_API = 40,
        RINSE_API = 41,
        /// <summary>
        /// The numbers do not follow wash order: WASH_6 is 9, WASH_8 is 10 and WASH_7 is 42.
        /// Appending after 42 keeps every existing number unchanged.
        /// </summary>
        WASH_7_API = 42
    }

    /// <summary>
    /// Slots of a 10-word command frame
    /// </summary>
    enum FunctionComPos
    {
        CommandName = 0,
        Data1 = 1,
        Data2 = 2,
        Data3 = 3,
        Data4 = 4
    }

    /// <summary>
    /// 軸位
    /// </summary>
    public enum AxisID
    {
        /// <summary>
        /// Numbers start at 1, so default(AxisID), which is 0, matches no member. Adding 4 to an
        /// A-prefixed member gives the B-prefixed member with the same second letter; for example,
        /// AX 1 gives BX 5.
        /// </summary>
        AX = 1,
        AY = 2,
        AV = 3,
        AC = 4,
        BX = 5,
        BY = 6,
        BV = 7,
        BC = 8
    }

    /// <summary>
    /// 控制模式
    /// </summary>
    public enum ControlMode
    {
        /// <summary>
        /// 一般模式
        /// </summary>
        Normal = 0,
        /// <summary>
        /// DNase模式
        /// </summary>
        DNase = 1,
        /// <summary>
        /// 內控模式
        /// </summary>
        InternalControl = 2,
        /// <summary>
        /// Elution緩衝液模式
        /// </summary>
        ElutionBuffer = 3,
        /// <summary>
        /// 裂解時間模式
        /// </summary>
        LysisTime = 4
    }

    /// <summary>
    /// Kit模式
    /// </summary>
    public enum KitMode
    {
        None = 0,
        Normal = 1,
        SerialDilute = 2,
        ELER = 3
    }

    /// <summary>
    /// 反應管的類型編號
    /// </summary>
    public enum TubeType
    {
        /// <summary>
        /// The 0 value here is a real tube type, so an uninitialised TubeType field reads as
        /// OnePointFive_ml rather than as none.
        /// </summary>
        OnePointFive_ml = 0,
        Five_ml = 1,
        Sample = 2,
        Sample_ELER = 3,
        Output = 4
    }

    /// <summary>
    /// 試劑Kit用途
    /// </summary>
    public enum KitUsage
    {
        NotDefine = 0,
        Tip = 1,
        Sample = 2,
        Sample24 = 3,
        Sample48 = 4,
        Output = 5,
        PreMix = 6,
        Garbage = 7,
        Transfer = 8
    }

    /// <summary>
    /// A區每個位置裏用途的所有可能性
    /// </summary>
    public enum PrepareInputMaterial
    {
        /// <summary>
        /// These premix and water members share names with TubeUsage but sit two higher. PreMixA is
        /// 4 here and 2 there, so casting PrepareInputMaterial.PreMixA to TubeUsage gives
        /// TubeUsage.PreMixC (4).
        /// </summary>
        None = 0,
        Sample24 = 1,
        Sample48 = 2,
        PreMixIngredients = 3,
        PreMixA = 4,
        PreMixB = 5,
        PreMixC = 6,
        PreMixD = 7,
        PreMixWater = 8,
        Water = 9
    }

    /// <summary>
    /// 管子的用途
    /// </summary>
    public enum TubeUsage
    {
        NotDefine = 0,
        PreMixIngredients = 1,
        PreMixA = 2,
        PreMixB = 3,
        PreMixC = 4,
        PreMixD = 5,
        PreMixWater = 6,
        Water = 7,
        Standard = 8,
        Positive = 9,
        Negative = 10,
        Sample = 11,
        NTC = 12,
    }

    /// <summary>
    /// 反應室的類型名稱
    /// </summary>
    public enum Reactions
    {
        None = 0,
        Reaction_A = 1,
        Reaction_B = 2,
        Reaction_C = 3,
        Reaction_D = 4
    }

    /// <summary>
    /// 溶出液選項
    /// </summary>
    public enum Elution_Buffer
    {
        NONE = 0,
        WATER = 1,
        TRIS = 2
    }

    /// <summary>
    /// 裂解時間選項
    /// </summary>
    public enum Lysis_Time
    {
        NONE = 0,
        TwoHR = 1,
        SixteenHR = 2
    }

    /// <summary>
    /// Divider的移動方向
    /// </summary>
    public enum DividerDirection
    {
        Origin = 0,
        Left = 1,
        Right = 2,

    }

    /// <summary>
    /// 冷却模組的开关
    /// </summary>
    enum CollerOnOff
    {
        /// <summary>
        /// Values are implicit: Off is 0 and On is 1. Inserting a member before On would renumber
        /// it.
        /// </summary>
        Off,
        On,
    }

    /// <summary>
    /// 燈管開關
    /// </summary>
    enum LAMPOnOff
    {
        /// <summary>
        /// Uses 13 and 14 rather than 0 and 1, so default(LAMPOnOff), which is 0, is neither ON nor
        /// OFF.
        /// </summary>
        ON = 13,
        OFF = 14
    }

    /// <summary>
    /// ME 上下
    /// </summary>
    enum MEUpDown
    {
        ME_UP = 1,
        ME_LOW = 2
    }

    /// <summary>
    /// 托盤形狀
    /// </summary>
    public enum TrayShape
    {
        Rectangle = 0,      //長方形
        Circle = 1,         //圓形
        Irregular = 2       //不規則形狀
    }
    #endregion
}
