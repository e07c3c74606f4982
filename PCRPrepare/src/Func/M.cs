using MODBUSTest;

namespace PCRPrepare.Func
{
    /// <summary>
    /// The M relays that the maintenance pages write by number, under their DeviceChannel names.
    /// </summary>
    public static class M
    {
        public const int M55 = (int)DeviceChannel.M_Address.CYCLE_START;
        public const int M56 = (int)DeviceChannel.M_Address.ABORT;
        public const int M79 = (int)DeviceChannel.M_Address.MOTOR_TEST;
    }
}
