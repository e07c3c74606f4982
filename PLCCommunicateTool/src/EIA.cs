namespace PLCCommunicateTool
{
  /// <summary>
  /// ASCII control characters of the EIA serial link (MC protocol format 1).
  /// </summary>
  public static class EIA
  {
    public const char ENQ = (char)0x05;
  }
}
