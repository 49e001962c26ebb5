using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Environmental_DustTrak_Checkout.Services;
using Xunit;

namespace Environmental_DustTrak_Checkout.Tests
{
    /// <summary>
    /// One test for each task the technician runs, calling the data source as that task's handler does.
    /// </summary>
    public class CheckoutTaskTests
    {
        /// <summary>
        /// Parses with the current culture, the same culture the float.ToString calls in these
        /// tests use to build their expected strings.
        /// </summary>
        static float Number(string text)
        {
            return float.Parse(text, CultureInfo.CurrentCulture);
        }

        [Fact]
        public void ConnectIdentifyDisconnect()
        {
            using (var bench = new Bench())
            {
                EnvDustTrakDataSource source = bench.Source;

                Assert.True(source.DeviceFound);
                Assert.True(source.ReadModel());
                Assert.Equal("8543", source.Model);
                Assert.True(source.IsModelSupported(source.Model));
                Assert.True(source.ReadSerial());
                Assert.Equal(bench.Instrument.Serial, source.Serial);
                Assert.True(source.ReadFirmwareVersion());
                Assert.Equal(1.05f.ToString(), source.FirmwareVersion);
                Assert.True(source.OpenService());
            }
        }

        [Fact]
        public void StatusEachSecond()
        {
            using (var bench = new Bench())
            {
                EnvDustTrakDataSource source = bench.Source;

                Assert.True(source.ReadDateTime());
                Assert.InRange(DateTime.Parse(source.InstrumentDateTime), DateTime.Now.AddSeconds(-5), DateTime.Now.AddSeconds(5));
                Assert.True(source.ReadCalibrationDate());
                Assert.Equal(bench.Instrument.CalibrationDate.ToShortDateString(), source.CalibrationDate);
                Assert.Equal(bench.Instrument.PumpRunHours.ToString("0.00", CultureInfo.InvariantCulture), source.PumpRunTime);
                Assert.True(source.ReadFilterChangeDate());
                Assert.Equal(bench.Instrument.FilterChangeDate.ToShortDateString(), source.FilterChangeDate);
                // The concentration also grows only while Running, so it is still the starting
                // 12.5.
                Assert.Equal((float)bench.Instrument.FilterConcentration, Number(source.FilterConcentration));
            }
        }

        [Fact]
        public void SetTheInstrumentClock()
        {
            using (var bench = new Bench())
            {
                var written = new DateTime(2021, 3, 5, 14, 7, 9);

                Assert.True(bench.Source.WriteDateTime(written));
                Assert.True(bench.Source.ReadDateTime());
                // The write stores the gap between the written time and now, and each read adds
                // that gap back to the current time, so the read is the written time plus the few
                // seconds that have passed.
                Assert.InRange(DateTime.Parse(bench.Source.InstrumentDateTime), written, written.AddSeconds(5));
            }
        }

        [Fact]
        public void ResetTheFilter()
        {
            using (var bench = new Bench())
            {
                Assert.True(bench.Source.WriteFilterChangeDate());
                Assert.True(bench.Source.ReadFilterChangeDate());
                Assert.Equal(DateTime.Today.ToShortDateString(), bench.Source.FilterChangeDate);
                Assert.Equal("0", bench.Source.FilterConcentration);
            }
        }

        [Fact]
        public void ShutTheInstrumentDown()
        {
            using (var bench = new Bench())
            {
                Assert.True(bench.Source.Shutdown());
                Assert.True(bench.Instrument.WaitForShutdown(5000));

                bench.Source.Disconnect();
                // The listener is stopped, so a new source on the same port finds no device.
                Assert.False(new EnvDustTrakDataSource("127.0.0.1", bench.Instrument.Port).DeviceFound);
            }
        }

        [Fact]
        public void LiveMeasurement()
        {
            using (var bench = new Bench())
            {
                EnvDustTrakDataSource source = bench.Source;
                Assert.True(source.ReadModel());

                // Start: stop, read the log mode, switch to survey, start.
                Assert.True(source.StopMeasurement());
                Assert.True(source.ReadCurrentLogMode());
                Assert.Equal(LOG_MODE_TYPE.MANUAL, source.CurrentLogMode);
                Assert.True(source.WriteCurrentLogMode(LOG_MODE_TYPE.SURVEY));
                Assert.True(source.SendUpdate());
                Assert.True(source.ReadCurrentLogMode());
                Assert.Equal(LOG_MODE_TYPE.SURVEY, source.CurrentLogMode);
                Assert.True(source.StartMeasurement());

                // Each second: the five fractions of an ADV model, then the status lights.
                Assert.True(source.ReadMeasurement());
                MEASUREMENT m = source.Measurement;
                Assert.InRange(Number(m.pm1), 0.001f, Number(m.pm2_5));
                Assert.InRange(Number(m.pm2_5), Number(m.pm1), Number(m.pm4));
                Assert.InRange(Number(m.pm4), Number(m.pm2_5), Number(m.pm10));
                Assert.InRange(Number(m.pm10), Number(m.pm4), Number(m.total));

                Assert.True(source.ReadDeviceStatus());
                Assert.Equal("0", source.Messages.systemError);
                // The maxima start at zero and only one reading has been taken, so each maximum
                // equals that reading.
                Assert.Equal(Number(m.pm1), Number(source.Messages.maxConcPM1));
                Assert.Equal(Number(m.total), Number(source.Messages.maxConcTotal));
                Assert.Equal("5", source.Messages.memoryPercentage);
            }
        }

        [Fact]
        public void FlowCalibration()
        {
            using (var bench = new Bench())
            {
                EnvDustTrakDataSource source = bench.Source;
                STATE state = STATE.STATE_UNSET;

                Assert.True(source.ReadFlowCal());
                Assert.Equal(1.00f.ToString("0.00"), source.FlowCal);
                Assert.True(source.StopMeasurement());
                Assert.True(source.StartFlowCal());

                // "+" steps the constant and writes it at once.
                source.FlowCal = (Number(source.FlowCal) + 0.01f).ToString("0.00");
                Assert.True(source.WriteFlowCal());
                Assert.True(source.ReadFlowEnv());
                Assert.Equal((3.0f * 1.01f).ToString("0.00"), source.FlowEnv.volumetricFlow);

                // Save: stop, wait for Idle, update.
                Assert.True(source.StopMeasurement());
                Assert.True(source.ReadState(ref state));
                Assert.Equal(STATE.STATE_IDLE, state);
                Assert.True(source.SendUpdate());
                Assert.True(source.ReadFlowCal());
                Assert.Equal(1.01f.ToString("0.00"), source.FlowCal);
            }
        }

        [Fact]
        public void AutoZero()
        {
            using (var bench = new Bench())
            {
                EnvDustTrakDataSource source = bench.Source;
                Assert.True(source.ReadZeroInfo());
                string before = source.ZeroInfo.zeroOffset;

                Assert.True(source.StartZero());
                var states = new List<STATE>();
                for (int i = 0; i < 20; i++)
                {
                    Assert.True(source.ReadZeroProgress());
                    if (source.ZeroProgress.currentCount == source.ZeroProgress.maxCount)
                    {
                        break;
                    }
                    STATE state = STATE.STATE_UNSET;
                    source.ReadState(ref state);
                    states.Add(state);
                }

                Assert.Equal(source.ZeroProgress.maxCount, source.ZeroProgress.currentCount);
                Assert.All(states, s => Assert.Equal(STATE.STATE_ZEROING, s));
                Assert.True(source.ReadZeroInfo());
                // The new offset is the mean of five values between 0.001 and 0.005, so it cannot
                // round to the starting 0.000.
                Assert.NotEqual(before, source.ZeroInfo.zeroOffset);
                Assert.Equal(bench.Instrument.ZeroOffset.ToString("0.000", CultureInfo.InvariantCulture), source.ZeroInfo.zeroOffset);
            }
        }

        [Fact]
        public void LaserOffsetTest()
        {
            using (var bench = new Bench())
            {
                EnvDustTrakDataSource source = bench.Source;

                Assert.True(source.SetLaser(true));
                Assert.True(source.ReadADC());
                string laserOn = source.Adc.gain1000;
                Assert.True(source.SetLaser(false));
                Assert.True(source.ReadADC());
                string laserOff = source.Adc.gain1000;
                Assert.True(int.Parse(laserOn) > int.Parse(laserOff));

                Assert.True(source.WriteLaserZero(laserOn, laserOff, 600f.ToString()));
                Assert.True(source.SendUpdate());
                Assert.True(source.ReadDAC());
                Assert.Equal("600", source.Dac.photometericOffset);
                Assert.True(source.ReadADC());
                // The laser is still off, and the offset is now 600, so the reading becomes 20 +
                // 600 / 8 = 95 instead of 82.
                Assert.NotEqual(laserOff, source.Adc.gain1000);
            }
        }

        [Fact]
        public void RawCommand()
        {
            using (var bench = new Bench())
            {
                Assert.True(bench.Source.GetResponse("RDSN", out string response));
                Assert.Equal(bench.Instrument.Serial, response);
            }
        }

        [Fact]
        public void PrintTheIPLabel()
        {
            using (var bench = new Bench())
            {
                string label = File.ReadAllText(Path.Combine(Environment.CurrentDirectory, "Label.prn"));

                Assert.Equal("127.0.0.1", bench.Source.IpAddress);
                // Splitting into exactly two parts means the placeholder appears exactly once in
                // the label file.
                Assert.Equal(2, label.Split("XXX.XXX.XXX.XXX").Length);
                Assert.Contains("127.0.0.1", label.Replace("XXX.XXX.XXX.XXX", bench.Source.IpAddress));
            }
        }

        [Fact]
        public void IPAddressing()
        {
            using (var bench = new Bench())
            {
                EnvDustTrakDataSource source = bench.Source;

                Assert.True(source.ReadIPAddress());
                IP_ADDRESS address = source.CurrentIPAddress;
                Assert.Equal("Static", address.currentType);
                Assert.Equal(bench.Instrument.IPAddress, address.currentIPAddress);
                Assert.Equal(bench.Instrument.SubnetMask, address.currentSubnetMask);
                Assert.Equal(bench.Instrument.Gateway, address.currentGateway);

                // Save with Dynamic chosen, as the IP Addressing tab does.
                address.currentType = "Dynamic";
                source.CurrentIPAddress = address;
                Assert.True(source.WriteIPAddressObject((int)IP_ADDRESSING_TYPE.DHCP));
                Assert.True(source.SendUpdate());
                Assert.True(source.ReadIPAddress());
                Assert.Equal("DHCP", source.CurrentIPAddress.currentType);
            }
        }

        [Fact]
        public void ServiceCallsNoScreenUses()
        {
            using (var bench = new Bench())
            {
                EnvDustTrakDataSource source = bench.Source;
                string metrics = "";
                var changed = new List<string>();
                source.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);

                Assert.True(source.ClearAllMetrics());
                Assert.True(source.ReadMetrics(ref metrics));
                // Clearing zeroes both counters. The read then counts itself before it replies, so
                // commands are 1, and connections stay 0 because the only connection was opened
                // before the clear.
                Assert.Equal("1,0", metrics);

                Assert.True(source.ReadLogModeSettings(LOG_MODE_TYPE.SURVEY));
                Assert.Equal("SURVEY", source.LogMode.name);
                Assert.True(source.WriteLogModeSettings());

                Assert.True(source.ReadModel());
                Assert.True(source.Observables.IsAdvancedType);
                Assert.False(source.Observables.IsBasicType);
                Assert.Contains("IsAdvancedType", changed);
            }
        }
    }
}
