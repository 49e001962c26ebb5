// Stand-in for the laser dust-monitoring instrument, which is a device and is not rebuilt here.
// Usage: dotnet run --project stubs/InstrumentStandIn [port] [model]
using System;
using InstrumentStandIn;

int port = args.Length > 0 ? int.Parse(args[0]) : 3602;
string model = args.Length > 1 ? args[1] : "8543";

var instrument = new Instrument(model);
instrument.Start(port);
Console.WriteLine($"Instrument stand-in, model {model}, listening on 127.0.0.1:{instrument.Port}");
instrument.WaitForShutdown(-1);
Console.WriteLine("Shut down.");
