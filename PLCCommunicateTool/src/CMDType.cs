/*
 * Numbers the kinds of PLC data: D, M, X, Y, R, parameters and strings.
 */
namespace PLCCommunicateTool
{
  public enum CMDType
  {
    DValue = 0,
    MValue = 1,
    Param = 2,
    StringD = 3,
    StringR = 4,
    XValue = 5,
    YValue = 6,
    RValue = 7,
  }
}
