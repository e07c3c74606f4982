// SCAFFOLD (temporary, replaced by the issue-7 owner)
namespace PCRPrepare
{
    public enum AxisGoto_M_Address { BZone_X_GOTO, BZone_X_REF_GOTO, BZone_Y_GOTO, BZone_Y_REF_GOTO, BZone_V_GOTO, BZone_V_REF_GOTO, BZone_C_GOTO, BZone_C_REF_GOTO }
    public enum AxisFeedBackPosition_D_Address { BZone_X_FEEDBACK, BZone_Y_FEEDBACK, BZone_V_FEEDBACK, BZone_C_FEEDBACK }
}
