namespace PCRPrepare
{
    /// <summary>
    /// Plain name and password pair with no checks; either value can be null.
    /// </summary>
    public class Authority
    {
        public string Name { get; set; }
        public string Password { get; set; }
    }
}
