using System;
using Environmental_DustTrak_Checkout.Services;
using InstrumentStandIn;

namespace Environmental_DustTrak_Checkout.Tests
{
    /// <summary>
    /// The instrument stand-in on a free loopback port, and a data source connected to it as the
    /// Info tab's Connect does with a typed address.
    /// </summary>
    sealed class Bench : IDisposable
    {
        public Instrument Instrument { get; }
        public EnvDustTrakDataSource Source { get; }

        public Bench(string model = "8543")
        {
            Instrument = new Instrument(model);
            Instrument.Start(0);
            Source = new EnvDustTrakDataSource("127.0.0.1", Instrument.Port);
        }

        public void Dispose()
        {
            Source.Disconnect();
            Instrument.Stop();
        }
    }
}
