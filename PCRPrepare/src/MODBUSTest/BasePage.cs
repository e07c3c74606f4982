namespace MODBUSTest
{
    /// <summary>
    /// Names the controller channels by zone; the value is the index in ModbusManager.modbusChannels.
    /// Init adds only the AZone channel, which both zones share.
    /// </summary>
    public class BasePage
    {
        public enum ModelType
        {
            AZone = 0,
            BZone = 1
        }
    }
}
