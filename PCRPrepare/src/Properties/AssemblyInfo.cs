using System.Runtime.CompilerServices;

// The tests drive the internal ModbusManager as Home does.
[assembly: InternalsVisibleTo("PCRPrepare.Tests")]
