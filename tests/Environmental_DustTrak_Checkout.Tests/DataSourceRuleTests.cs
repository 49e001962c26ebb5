/*
 * Runs EnvDustTrakDataSource against a Bench, which each test builds (optionally with a model
 * string) and disposes through using. Each test reads the source through bench.Source and checks
 * parsed fields, failure results, LastError text and the basic and advanced type flags. One test
 * sets a value on bench.Instrument and expects it back in a reply field. CommunicationErrors is
 * checked on its own, without a bench.
 */
using System.Globalization;
using Environmental_DustTrak_Checkout.Services;
using Xunit;

namespace Environmental_DustTrak_Checkout.Tests
{
    /// <summary>
    /// The rules, branches and error paths the tasks rest on.
    /// </summary>
    public class DataSourceRuleTests
    {
        [Fact]
        public void BasicModel_ReadsItsOwnMeasurementAndStatusLayouts()
        {
            // With model "8540", ReadModel must give the BASIC type.
            using (var bench = new Bench("8540"))
            {
                EnvDustTrakDataSource source = bench.Source;
                Assert.True(source.ReadModel());
                Assert.Equal(DUSTTRAK_TYPE.BASIC, source.DTType);
                Assert.True(source.Observables.IsBasicType);

                // StartMeasurement comes before ReadMeasurement here, and status is read only
                // after the measurement.
                Assert.True(source.StartMeasurement());
                Assert.True(source.ReadMeasurement());
                Assert.Equal("0", source.Measurement.pm1);
                Assert.Equal("0", source.Measurement.pm10);
                // The status check below expects maxConcTotal to equal this total, parsed with the
                // same culture.
                float total = float.Parse(source.Measurement.total, CultureInfo.CurrentCulture);
                Assert.True(total > 0);

                Assert.True(source.ReadDeviceStatus());
                Assert.Equal("0", source.Messages.maxConcPM2_5);
                Assert.Equal(total, float.Parse(source.Messages.maxConcTotal, CultureInfo.CurrentCulture));
                // The memory percentage of 5 and the zero error flag prove that status fields come
                // from the basic layout.
                Assert.Equal("5", source.Messages.memoryPercentage);
                Assert.Equal("0", source.Messages.memoryLowError);
            }
        }

        [Fact]
        public void ErrorReply_FailsTheCommandAndNamesItInLastError()
        {
            // With no model argument, the bench's default model is used.
            using (var bench = new Bench())
            {
                EnvDustTrakDataSource source = bench.Source;

                // A raw command the instrument does not know, sent once.
                Assert.False(source.GetResponse("RDXX", out string response));
                Assert.Contains("ERR", response);
                // LastError puts the raw command, including its CR LF ending, inside the
                // parentheses.
                Assert.Equal("Communication Error (RDXX\r\n)", source.LastError);

                // A named command sent with its retry.
                Assert.False(source.WriteCurrentLogMode((LOG_MODE_TYPE)9));
                Assert.Contains("WMODECURLOG 9", source.LastError);

                // The connection still serves the next command.
                Assert.True(source.ReadModel());
            }
        }

        [Theory]
        [InlineData("8530")]   // a basic model, not supported by this program
        [InlineData("9999")]   // in no list at all: the type flags stay as they were
        public void ModelOutsideTheSupportedList_IsRefused(string model)
        {
            using (var bench = new Bench(model))
            {
                EnvDustTrakDataSource source = bench.Source;

                Assert.True(source.ReadModel());
                Assert.Equal(model, source.Model);
                Assert.False(source.IsModelSupported(source.Model));
                // For "8530" the basic flag is set even though the model is refused; for "9999"
                // the flag keeps its earlier false value.
                Assert.Equal(model == "8530", source.Observables.IsBasicType);
                Assert.False(source.Observables.IsAdvancedType);
            }
        }

        [Fact]
        public void CommunicationErrors_KnownAndUnknownCodes()
        {
            Assert.Equal("Invalid address", CommunicationErrors.GetErrorString(CommunicationErrors.Err_Invalid_Address));
            // Code 0 falls through to the fallback text.
            Assert.Equal("Unknown error", CommunicationErrors.GetErrorString(0));
        }

        [Fact]
        public void LogModeAndFlowEnvironment_ReadEachFieldFromItsOwnIndex()
        {
            using (var bench = new Bench())
            {
                EnvDustTrakDataSource source = bench.Source;
                // This value is set before ReadFlowEnv so that it comes back in the reply.
                bench.Instrument.ExtTemperature = 18.5;

                Assert.True(source.ReadLogModeSettings(LOG_MODE_TYPE.PROGRAM_2));
                Assert.Equal("0", source.LogMode.autoZeroEnable);
                Assert.Equal("PROGRAM_2", source.LogMode.name);

                Assert.True(source.ReadFlowEnv());
                // The states stay zero while the temperature is 18.5, so a shifted index would
                // read the wrong field.
                Assert.Equal("0", source.FlowEnv.state6);
                Assert.Equal("0", source.FlowEnv.state7);
                Assert.Equal("18.5", source.FlowEnv.extTemperature);
                Assert.Equal("1", source.FlowEnv.extTemperatureInUse);
            }
        }
    }
}
