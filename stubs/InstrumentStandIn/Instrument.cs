// Stand-in for the laser dust-monitoring instrument, which is a device and is not rebuilt here.
// It listens on 127.0.0.1 and answers the checkout program's commands from its own state, which
// the write commands and the passing of time change. Replies are read off the program's own
// senders and parsers in src/Services.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace InstrumentStandIn
{
    public class Instrument
    {
        const string DateFormat = "MM/dd/yyyy";
        const string DateTimeFormat = "MM/dd/yyyy,HH:mm:ss";
        const int ZeroReadings = 5;

        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        // Log mode names as the program sends them (its LOG_MODE_TYPE), numbered in that order.
        static readonly string[] LogModeNames =
            { "SURVEY", "MANUAL", "PROGRAM_1", "PROGRAM_2", "PROGRAM_3", "PROGRAM_4", "PROGRAM_5" };

        static readonly string[] AdvancedModels = { "8533", "8534", "8543", "8543-M" };

        readonly object gate = new object();
        readonly Random random = new Random();
        readonly ManualResetEventSlim shutDown = new ManualResetEventSlim(false);
        TcpListener listener;

        public Instrument(string model = "8543")
        {
            Model = model;
            foreach (string name in LogModeNames)
            {
                LogModes[name] = new[] { "00:00:00", DateTime.Today.ToString(DateFormat, Inv), "60", "1440", "1",
                                         "0", "1", "0", "0", "0", "0", name };
            }
        }

        #region State

        public string Model { get; }
        public string Serial { get; } = "8543120001";
        public string Firmware { get; } = "1.05";
        public string State { get; private set; } = "Idle";
        public TimeSpan ClockOffset { get; private set; }
        public DateTime CalibrationDate { get; } = DateTime.Today.AddDays(-90);
        public double CumulativeMassConcentration { get; private set; }
        public double PumpRunHours { get; private set; }
        public DateTime FilterChangeDate { get; private set; } = DateTime.Today.AddDays(-30);
        public double FilterConcentration { get; private set; } = 12.5;
        public int CurrentLogMode { get; private set; } = 1;
        Dictionary<string, string[]> LogModes { get; } = new Dictionary<string, string[]>();
        public double FlowCal { get; private set; } = 1.00;
        public double ExtTemperature { get; set; } = 21.5;
        public bool ExtTemperatureInUse { get; } = true;
        public int ZeroCount { get; private set; }
        public double ZeroOffset { get; private set; }
        public int LaserOnSetpoint { get; private set; } = 2400;
        public int LaserOffSetpoint { get; private set; } = 80;
        public bool LaserOn { get; private set; }
        public int PhotometricOffset { get; private set; } = 500;
        public bool Dhcp { get; private set; }
        public string IPAddress { get; private set; } = "127.0.0.1";
        public string SubnetMask { get; private set; } = "255.0.0.0";
        public string Gateway { get; private set; } = "0.0.0.0";
        public int CommandsServed { get; private set; }
        public int ConnectionsServed { get; private set; }

        // A single measured concentration, and the largest of each size fraction since the start.
        double[] lastReading = new double[5];
        readonly double[] maxReading = new double[5];
        DateTime measureStart = DateTime.Now;
        DateTime lastAdvance = DateTime.Now;
        double zeroSum;

        #endregion

        public int Port { get; private set; }

        /// <summary>
        /// Starts listening on 127.0.0.1 (port 0 takes a free one) and serves in the background.
        /// </summary>
        public void Start(int port)
        {
            listener = new TcpListener(System.Net.IPAddress.Loopback, port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            new Thread(AcceptLoop) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Stop();
            shutDown.Set();
        }

        public bool WaitForShutdown(int milliseconds)
        {
            return shutDown.Wait(milliseconds);
        }

        void AcceptLoop()
        {
            try
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    lock (gate)
                    {
                        ConnectionsServed++;
                    }
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (Exception)
            {
                // the listener was stopped
            }
        }

        void Serve(TcpClient client)
        {
            using (client)
            {
                NetworkStream stream = client.GetStream();
                byte[] buffer = new byte[4096];
                var pending = new StringBuilder();
                try
                {
                    int read;
                    while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        pending.Append(Encoding.ASCII.GetString(buffer, 0, read));
                        string text = pending.ToString();
                        int end;
                        while ((end = text.IndexOf("\r\n", StringComparison.Ordinal)) >= 0)
                        {
                            string reply = Handle(text.Substring(0, end));
                            text = text.Substring(end + 2);
                            if (reply == null)
                            {
                                Stop();
                                return;
                            }
                            byte[] bytes = Encoding.ASCII.GetBytes(reply + "\r\n");
                            stream.Write(bytes, 0, bytes.Length);
                        }
                        pending.Clear().Append(text);
                    }
                }
                catch (System.IO.IOException)
                {
                    // the program closed the connection
                }
            }
        }

        /// <summary>
        /// Answers one command line; null means close the connection and stop listening.
        /// </summary>
        string Handle(string line)
        {
            lock (gate)
            {
                CommandsServed++;
                Advance();

                int space = line.IndexOf(' ');
                string name = space < 0 ? line : line.Substring(0, space);
                string arg = space < 0 ? "" : line.Substring(space + 1).Trim();

                try
                {
                    return Answer(name, arg);
                }
                catch (FormatException)
                {
                    return "ERROR";
                }
            }
        }

        string Answer(string name, string arg)
        {
            switch (name)
            {
                case "MSTOP":
                    State = "Idle";
                    return "OK";
                case "MSTART":
                    State = "Running";
                    measureStart = DateTime.Now;
                    return "OK";
                case "MSTATE":
                    return State;
                case "RDMN":
                    return Model;
                case "RDSN":
                    return Serial;
                case "RDBS":
                    return Firmware;
                case "RSDATETIME":
                    return Clock().ToString(DateTimeFormat, Inv);
                case "WSDATETIME":
                    ClockOffset = DateTime.ParseExact(arg, DateTimeFormat, Inv) - DateTime.Now;
                    return "OK";
                case "RSCALDATE":
                    return string.Join(",", CalibrationDate.ToString(DateFormat, Inv), "0",
                        CumulativeMassConcentration.ToString("0.000", Inv), PumpRunHours.ToString("0.00", Inv));
                case "RSFILTERCHANGEDATE":
                    return FilterChangeDate.ToString(DateFormat, Inv) + "," + FilterConcentration.ToString("0.000", Inv);
                case "WSFILTERCHANGEDATE":
                    FilterChangeDate = Clock().Date;
                    FilterConcentration = 0;
                    return "OK";
                case "XSCTJDGCDDNJTGV":
                    return "OK";
                case "MSHUTDOWN":
                    return null;
                case "RMMEAS":
                    return Measure();
                case "RMMESSAGES":
                    return Messages();
                case "RMODECURLOG":
                    return CurrentLogMode.ToString(Inv);
                case "WMODECURLOG":
                    int mode = int.Parse(arg, Inv);
                    if (mode < 0 || mode >= LogModeNames.Length)
                    {
                        return "ERROR";
                    }
                    CurrentLogMode = mode;
                    return "OK";
                case "RMODELOG":
                    return LogModes.ContainsKey(arg) ? string.Join(",", LogModes[arg]) : "ERROR";
                case "WMODELOG":
                    return LogModes.ContainsKey(arg) ? "OK" : "ERROR";
                case "RMODEFLOWCAL":
                    return FlowCal.ToString("0.00", Inv);
                case "WMODEFLOWCAL":
                    FlowCal = double.Parse(arg, NumberStyles.Float, Inv);
                    return "OK";
                case "MCALFLOW":
                    State = "Calibrating";
                    return "OK";
                case "RMFLOWENV":
                    return FlowEnvironment();
                case "MZERO":
                    State = "Zeroing";
                    ZeroCount = 0;
                    zeroSum = 0;
                    return "OK";
                case "RMZEROING":
                    return ZeroStep();
                case "RMZERO":
                    return string.Join(",", ZeroOffset.ToString("0.000", Inv), Adc(false).ToString(Inv),
                        LaserOnSetpoint.ToString(Inv), LaserOffSetpoint.ToString(Inv));
                case "SLD":
                    if (arg != "0" && arg != "1")
                    {
                        return "ERROR";
                    }
                    LaserOn = arg == "1";
                    return "OK";
                case "RMADC":
                    return string.Join(",", "1650", "30.2", "3000", "24.0", "101.3", "512", "24.1", "11.8",
                        Adc(LaserOn).ToString(Inv), "240", "24", "2", "4");
                case "RMDAC":
                    return string.Join(",", "2048", "0", PhotometricOffset.ToString(Inv), "1800", "0", "0", "0", "2048", "128", "128");
                case "WSZERO":
                    return WriteZero(arg);
                case "MUPDATE":
                    return "OK";
                case "RMODEIP":
                    return string.Join("\r\n", Dhcp ? "DHCP" : "Static", "IP Address: " + IPAddress,
                        "Subnet Mask: " + SubnetMask, "Gateway: " + Gateway);
                case "WMODEIP":
                    return WriteIPAddress(arg);
                case "MDREAD":
                    return CommandsServed.ToString(Inv) + "," + ConnectionsServed.ToString(Inv);
                case "MDRALL":
                    CommandsServed = 0;
                    ConnectionsServed = 0;
                    return "OK";
                default:
                    return "ERROR";
            }
        }

        DateTime Clock()
        {
            return DateTime.Now + ClockOffset;
        }

        /// <summary>
        /// While running, the pump hours and the mass totals grow with the time that has passed.
        /// </summary>
        void Advance()
        {
            DateTime now = DateTime.Now;
            double hours = (now - lastAdvance).TotalHours;
            lastAdvance = now;
            if (State == "Running")
            {
                PumpRunHours += hours;
                CumulativeMassConcentration += lastReading[4] * hours;
                FilterConcentration += lastReading[4] * hours;
            }
        }

        string Measure()
        {
            // Total first, then each smaller fraction a share of the next larger one.
            double[] reading = new double[5];
            reading[4] = 0.020 + random.NextDouble() * 0.080;
            for (int i = 3; i >= 0; i--)
            {
                reading[i] = reading[i + 1] * (0.6 + random.NextDouble() * 0.4);
            }
            for (int i = 0; i < 5; i++)
            {
                maxReading[i] = Math.Max(maxReading[i], reading[i]);
            }
            lastReading = reading;

            string second = ((int)(DateTime.Now - measureStart).TotalSeconds).ToString(Inv);
            IEnumerable<double> shown = IsAdvanced() ? reading : reading.Skip(4);
            return second + "," + string.Join(",", shown.Select(v => v.ToString("0.000", Inv)));
        }

        string Messages()
        {
            var fields = new List<string> { "0", "0", "0", "0" };
            IEnumerable<double> maxima = IsAdvanced() ? maxReading : maxReading.Skip(4);
            fields.AddRange(maxima.Select(v => v.ToString("0.000", Inv)));
            fields.Add("0");                                      // STEL
            fields.Add(FilterConcentration > 1000 ? "1" : "0");   // filter concentration error
            fields.AddRange(new[] { "1", "0", "100", "0", "5", "0" });
            return string.Join(",", fields);
        }

        string FlowEnvironment()
        {
            double volumetric = 3.0 * FlowCal;
            var fields = new List<string>
            {
                volumetric.ToString("0.000", Inv), (volumetric * 0.98).ToString("0.000", Inv), "30.1", "24.0", "101.3",
                "0.250", "512", "200", "1.0", "2.0", "3.0", "0.5", "1.2", "24.0", "24.1", "24.2"
            };
            fields.AddRange(Enumerable.Repeat("0", 8));           // state0 to state7
            fields.Add(ExtTemperature.ToString("0.0", Inv));
            fields.Add(ExtTemperatureInUse ? "1" : "0");
            return string.Join(",", fields);
        }

        string ZeroStep()
        {
            if (State == "Zeroing")
            {
                ZeroCount++;
                zeroSum += 0.001 + random.NextDouble() * 0.004;   // background read through the zero filter
                if (ZeroCount >= ZeroReadings)
                {
                    ZeroOffset = zeroSum / ZeroReadings;
                    State = "Idle";
                }
            }
            return ZeroCount.ToString(Inv) + "," + ZeroReadings.ToString(Inv);
        }

        /// <summary>
        /// The photodetector reading on the 1000 gain: high with the laser on, low with it off.
        /// </summary>
        int Adc(bool laserOn)
        {
            return laserOn ? 2000 + PhotometricOffset : 20 + PhotometricOffset / 8;
        }

        string WriteZero(string arg)
        {
            string[] values = arg.Split(',');
            if (values.Length != 3)
            {
                return "ERROR";
            }
            LaserOnSetpoint = (int)Math.Round(double.Parse(values[0], Inv));
            LaserOffSetpoint = (int)Math.Round(double.Parse(values[1], Inv));
            PhotometricOffset = (int)Math.Round(double.Parse(values[2], Inv));
            return "OK";
        }

        string WriteIPAddress(string arg)
        {
            string[] values = arg.Split(',');
            if (values.Length != 4 || (values[0] != "0" && values[0] != "1") ||
                values.Skip(1).Any(v => !System.Net.IPAddress.TryParse(v, out _)))
            {
                return "ERROR";
            }
            Dhcp = values[0] == "0";
            IPAddress = values[1];
            SubnetMask = values[2];
            Gateway = values[3];
            return "OK";
        }

        bool IsAdvanced()
        {
            return AdvancedModels.Contains(Model);
        }
    }
}
