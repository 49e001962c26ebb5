using System;
using System.Collections.Generic;
using System.Globalization;
using Environmental_DustTrak_Checkout.Resources;

namespace Environmental_DustTrak_Checkout.Services
{
    /// <summary>
    /// Creates a data source specific to the ED DustTrak
    /// to read model, serial number, cumalative concentration etc.,
    /// </summary>
    public partial class EnvDustTrakDataSource
    {
        #region Constants

        private const string ReadModelCmd = "RDMN";
        private const string ReadSerialCmd = "RDSN";
        private const string ReadCalDateCmd = "RSCALDATE";
        private const string WriteCalDateCmd = "WSCALDATE";
        private const string ReadDateTimeCmd = "RSDATETIME";
        private const string WriteDateTimeCmd = "WSDATETIME";
        private const string ReadFilterChangeDateCmd = "RSFILTERCHANGEDATE";
        private const string WriteFilterChangeDateCmd = "WSFILTERCHANGEDATE";
        private const string ReadFirmwareVerCmd = "RDBS";
        private const string ReadMeasurementCmd = "RMMEAS";
        private const string ReadDeviceStatusCmd = "RMMESSAGES";
        private const string SetLaserCmd = "SLD";
        private const string ReadADCCmd = "RMADC";
        private const string ReadDACCmd = "RMDAC";
        private const string WriteLaserZeroCmd = "WSZERO";
        private const string SendUpdateCmd = "MUPDATE";
        private const string StartSampleCmd = "MSTART";
        private const string StopSampleCmd = "MSTOP";
        private const string ShutdownCmd = "MSHUTDOWN";
        private const string ReadCurrentLogModeCmd = "RMODECURLOG";
        private const string WriteCurrentLogModeCmd = "WMODECURLOG";
        private const string ReadLogModeSettingsCmd = "RMODELOG";
        private const string WriteLogModeSettingsCmd = "WMODELOG";
        private const string ReadFlowCalCmd = "RMODEFLOWCAL";
        private const string WriteFlowCalCmd = "WMODEFLOWCAL";
        private const string StartFlowCalCmd = "MCALFLOW";
        private const string StartZeroCmd = "MZERO";
        private const string ReadZeroProgressCmd = "RMZEROING";
        private const string ReadZeroCmd = "RMZERO";
        private const string ReadStateCmd = "MSTATE";
        private const string ReadFlowEnvCmd = "RMFLOWENV";
        private const string ReadCurrentIPAddressCmd = "RMODEIP";
        private const string WriteIPAddressCmd = "WMODEIP";
        private const string DeleteDatabaseCmd = "DBDELETE";
        private const string OpenServicePasswordCmd = "XSCTJDGCDDNJTGV";
        private const string ReadMetricsCmd = "MDREAD";
        private const string ResetAllMetricsCmd = "MDRALL";

        /// <summary>
        /// Every command is sent with CRLF appended, and replies are trimmed of CR and LF before
        /// they are parsed.
        /// </summary>
        private const string CRLF = "\r\n";
        private const string CR = "\r";

        #endregion

        #region private fields

        // Communication interface to device
        private DeviceCommunication device; 

        private MEASUREMENT measurement;
        private MESSAGES messages;
        private ADC adc;
        private DAC dac;
        private LOG_MODE logMode;
        private ZERO_PROGRESS zeroProgress;
        private ZERO_INFO zeroInfo;
        private FLOW_ENV flowEnv;
        private IP_ADDRESS currentIPAddressObject;

        #endregion private fields

        #region private arrays

        /// <summary>
        /// ReadModel uses these lists to set DTType. ReadMeasurement and ReadDeviceStatus branch on
        /// DTType, so a model that appears in neither list keeps the DTType it already had.
        /// </summary>
        private string[] BASIC_MODEL_LIST = new string[] 
        {
            "8530", "8532", "8540", "8540-M", "8542-M"
        };

        private string[] ADV_MODEL_LIST = new string[] 
        {
            "8533", "8534", "8543", "8543-M"
        };

        /// <summary>
        /// This list is kept separate from the two type lists and is checked only by
        /// IsModelSupported.
        /// </summary>
        private string[] SUPPORTED_MODEL_LIST = new string[] 
        {
            "8540", "8543", "8540-M", "8543-M", "8542-M"
        };

        /// <summary>
        /// The en-us culture fixes '.' as the decimal separator and month/day order, so parsing and
        /// formatting match the device whatever the PC locale is.
        /// </summary>
        private CultureInfo englishUSCulture = CultureInfo.CreateSpecificCulture( "en-us" );

        #endregion private arrays

        #region constructors and destructor

        /// <summary>
        /// Default constructor populates the private fields
        /// with defialts specific to the DustTrak
        /// </summary>
        public EnvDustTrakDataSource( ) : this( null, CommunicationDefaults.Port3602 )
        {
            // No address is given, so Connect searches for a 169.254 gateway.
        }

        #endregion constructors and destructor

        #region public properties

        /// <summary>
        /// get or set the IP address. 
        /// </summary>
        public String IpAddress
        {
            get
            {
                return device.IpAddress;
            }

            set
            {
                device.IpAddress = value;
            }
        }

        /// <summary>
        /// get or set the port number
        /// </summary>
        public Int32 Port
        {
            get
            {
                return device.Port;
            }

            set
            {
                device.Port = value;
            }
        }

        /// <summary>
        /// get or set Model name
        /// </summary>
        public String Model
        {
            get;
            set;
        }

        /// <summary>
        /// get or set serial number
        /// </summary>
        public String Serial
        {
            get;
            set;
        }

        /// <summary>
        /// get or set firmware version
        /// </summary>
        public String FirmwareVersion
        {
            get;
            set;
        }

        /// <summary>
        /// get or set DateTime read from device
        /// </summary>
        public String InstrumentDateTime
        {
            get;
            set;
        }

        /// <summary>
        /// Get or set calibration date
        /// </summary>
        public String CalibrationDate
        {
            get;
            set;
        }

        /// <summary>
        /// get or set cumulative concentration
        /// </summary>
        public String CumulativeConcentration
        {
            get;
            set;
        }

        /// <summary>
        /// get or set Pump run time
        /// </summary>
        public String PumpRunTime
        {
            get;
            set;
        }

        /// <summary>
        /// get or set filter change date
        /// </summary>
        public String FilterChangeDate
        {
            get;
            set;
        }

        /// <summary>
        /// get or set filter concentration
        /// </summary>
        public String FilterConcentration
        {
            get;
            set;
        }

        /// <summary>
        /// Get or Set Measurement object
        /// </summary>
        public MEASUREMENT Measurement
        {
            get
            {
                return measurement;
            }
            set
            {
                measurement = value;
            }
        }

        public MESSAGES Messages
        {
            get
            {
                return messages;
            }
            set
            {
                messages = value;
            }
        }

        public ADC Adc
        {
            get
            {
                return adc;
            }
            set
            {
                adc = value;
            }
        }

        public DAC Dac
        {
            get
            {
                return dac;
            }
            set
            {
                dac = value;
            }
        }

        public LOG_MODE LogMode
        {
            get
            {
                return logMode;
            }
            set
            {
                logMode = value;
            }
        }

        public ZERO_PROGRESS ZeroProgress
        {
            get
            {
                return zeroProgress;
            }
            set
            {
                zeroProgress = value;
            }
        }

        public ZERO_INFO ZeroInfo
        {
            get
            {
                return zeroInfo;
            }
            set
            {
                zeroInfo = value;
            }
        }

        public FLOW_ENV FlowEnv
        {
            get
            {
                return flowEnv;
            }
            set
            {
                flowEnv = value;
            }
        }

        public IP_ADDRESS CurrentIPAddress
        {
            get
            {
                return currentIPAddressObject;
            }
            set
            {
                currentIPAddressObject = value;
            }
        }

        public bool DeviceFound
        {
            get;
            set;
        }

        public DUSTTRAK_TYPE DTType
        {
            get;
            set;
        }

        public String FlowCal
        {
            get;
            set;
        }

        public LOG_MODE_TYPE CurrentLogMode
        {
            get;
            set;
        }

        public IP_ADDRESSING_TYPE IPAddressingType
        {
            get;
            set;
        }

        public String LastError
        {
            get
            {
                return device.LastError;
            }
            set
            {
                device.LastError = value;
            }
        }

        #endregion public properties

        #region public methods

        /// <summary>
        /// Shut connection to device and set connection to the given device
        /// </summary>
        /// <param name="ipAddress"> valid IP address </param>
        /// <param name="port"> port number </param>
        /// <returns> true on success, false on error or exception</returns>
        public bool ConnectToDevice( String ipAddress, int port, bool doDeviceReset = false )
        {
            // The address and port are stored before Disconnect runs, so the Connect call below
            // uses the new values.
            device.IpAddress = ipAddress;
            device.Port = port;
            DeviceFound = false;

            Disconnect( );

            String response;

            // use the current IP/Port and ensure that the device is there.
            if ( device.Connect( ) && DoCommand( StopSampleCmd, out response, false ) )
            {
                DeviceFound = true;
            }

            return DeviceFound;
        }

        /// <summary>
        /// This is only called if the OOS sequence is selected as the method must block until the
        /// service menu is entered on the device. On success or failure or any other response, 
        /// we just return and let the UI with the progress continue. The only other way to leave
        /// this is to error out from the communication or the OOS sequence. In both cases, the
        /// passcode dialog does not hang around.
        /// </summary>
        public bool OpenService( )
        {
            bool bSuccess = false;

            // This will make device enter its service menu and block until it responds, either with
            // OK(success), ERROR(an error) or HOLD(someone has the menu open).
            String serviceMenuPasswordCmd = OpenServicePasswordCmd + CRLF;

            String response;

            if ( bSuccess = device.SendAndReceive( serviceMenuPasswordCmd, out response ) )
            {
                // OK and ERROR both leave bSuccess true. Any other reply that still arrived, such
                // as HOLD, also returns true, because bSuccess already holds the send result.
                if ( ( response == "OK" ) || ( response == "ERROR" ) )
                {
                    // We don't care we just return to allow the UI to keep updating
                    bSuccess = true;
                }
            }

            return bSuccess;
        }

        /// <summary>
        /// get model number and set appropriate type (BASIC or PRO) of device
        /// </summary>
        public bool ReadModel( )
        {
            bool returnStatus = false;

            String responseText;

            // Model is stored even when it is in neither list. In that case DTType and the
            // model type flags keep their previous values.
            if ( DoCommand( ReadModelCmd, out responseText ) )
            {
                Model = responseText;

                foreach ( String basicModel in BASIC_MODEL_LIST )
                {
                    if ( basicModel == Model )
                    {
                        DTType = DUSTTRAK_TYPE.BASIC;
                        observables.IsBasicType = true;
                        observables.IsAdvancedType = false;

                        break;
                    }
                }

                foreach ( String proModel in ADV_MODEL_LIST )
                {
                    if ( proModel == Model )
                    {
                        DTType = DUSTTRAK_TYPE.ADV;
                        observables.IsBasicType = false;
                        observables.IsAdvancedType = true;

                        break;
                    }
                }

                returnStatus = true;
            }

            return returnStatus;
        }

        /// <summary>
        /// check is model name from device is supported or not
        /// </summary>
        /// <param name="model"> Device model number</param>
        /// <returns> true if supported, false otherwise</returns>
        public bool IsModelSupported( String model )
        {
            bool returnStatus = false;

            foreach ( String supportedModel in SUPPORTED_MODEL_LIST )
            {
                if ( supportedModel == model )
                {
                    returnStatus = true;

                    break;
                }
            }

            return returnStatus;
        }

        /// <summary>
        /// read device serial number
        /// </summary>
        /// <returns>true on success, false otherwise</returns>
        public bool ReadSerial( )
        {
            bool returnStatus = false;

            String response;

            if ( DoCommand( ReadSerialCmd, out response ) )
            {
                Serial = response;

                returnStatus = true;
            }

            return returnStatus;
        }

        /// <summary>
        /// Read device firmware version
        /// </summary>
        /// <returns>true on success, false otherwise</returns>
        public bool ReadFirmwareVersion( )
        {
            bool returnStatus = false;

            String response;

            //get the FirmwareVersion like v01.00 -- (1.0)
            if ( DoCommand( ReadFirmwareVerCmd, out response ) )
            {
                try
                {
                    // A numeric reply is normalised, so "01.00" becomes "1". A reply that does not
                    // parse is kept as trimmed text and still counts as success.
                    FirmwareVersion = float.Parse( response, NumberStyles.Any, englishUSCulture ).ToString( );
                    returnStatus = true;
                }
                catch ( Exception )
                {
                    FirmwareVersion = response.Trim( );
                    returnStatus = true;
                }
            }

            return returnStatus;
        }

        /// <summary>
        /// read calibration date, cumulative concentration and pump run time
        /// </summary>
        /// <returns>true on success, false otherwise</returns>
        public bool ReadCalibrationDate( )
        {
            bool returnStatus = false;

            String response;

            // This command requires at least about 230 milliseconds to respond on older
            // devices
            if ( DoCommand( ReadCalDateCmd, out response ) )
            {
                String[] CalibrationDateInformation;
                char[] sep = { ',' };

                try
                {
                    // The reply is expected as date,?,concentration,runtime. Field 1 is skipped. A
                    // reply with fewer than four fields throws, and the exception is recorded in
                    // LastError.
                    CalibrationDateInformation = response.Split( sep );

                    // The date is shown with ToShortDateString, so its format follows the PC
                    // culture. The parsing above uses en-us.
                    CalibrationDate = DateTime.Parse(
                                        CalibrationDateInformation[ 0 ],
                                        englishUSCulture,
                                        DateTimeStyles.AssumeLocal )
                                        .ToShortDateString( );

                    CumulativeConcentration = float.Parse( CalibrationDateInformation[ 2 ], englishUSCulture ).ToString( );
                    PumpRunTime = CalibrationDateInformation[ 3 ];

                    returnStatus = true;
                }
                catch ( Exception ex )
                {
                    LastError = "Calibration date: " + ex.Message;
                }
            }

            return returnStatus;
        }

        /// <summary>
        /// read date and time of device
        /// </summary>
        /// <returns>true on success, false otherwise</returns>
        public bool ReadDateTime( )
        {
            bool returnStatus = false;

            String response;

            if ( DoCommand( ReadDateTimeCmd, out response ) )
            {
                try
                {
                    // The displayed value uses the PC culture's ToString after parsing in en-us.
                    // Any time zone suffix is ignored because AssumeLocal treats the value as
                    // local time.
                    InstrumentDateTime = DateTime.Parse( response, englishUSCulture, DateTimeStyles.AssumeLocal ).ToString( );

                    returnStatus = true;
                }
                catch ( Exception ex )
                {
                    LastError = "Date and time: " + ex.Message;
                }
            }

            return returnStatus;
        }

        /// <summary>
        /// write new date and time to device
        /// </summary>
        /// <param name="newDateTime"> valid date and time structure </param>
        /// <returns> true on success, false otherwise </returns>
        public bool WriteDateTime( DateTime newDateTime )
        {
            bool returnStatus = false;

            String response;

            // The clock is sent as month/day/year followed by a 24-hour time. For example, 5 March
            // 2021 at 14:07:09 becomes "WSDATETIME 03/05/2021,14:07:09".
            String command = WriteDateTimeCmd + " " + newDateTime.ToString( "MM/dd/yyyy,HH:mm:ss", englishUSCulture );

            if ( DoCommand( command, out response ) )
            {
                returnStatus = true;
            }

            return returnStatus;
        }

        /// <summary>
        /// Read filter change date and filter concentration
        /// </summary>
        /// <returns>true on success, false otherwise</returns>
        public bool ReadFilterChangeDate( )
        {
            bool returnStatus = false;

            String response;

            if ( DoCommand( ReadFilterChangeDateCmd, out response ) )
            {
                String[] filterChangeInformation;
                char[] sep = { ',' };

                try
                {
                    filterChangeInformation = response.Split( sep );

                    FilterChangeDate = DateTime.Parse( 
                        filterChangeInformation[ 0 ], 
                        englishUSCulture, DateTimeStyles.AssumeLocal ).ToShortDateString( );

                    // Field 1 is the filter concentration. It is reformatted with the PC culture,
                    // so on some locales the decimal separator will be ','.
                    FilterConcentration = float.Parse( filterChangeInformation[ 1 ], englishUSCulture ).ToString( );

                    returnStatus = true;
                }
                catch ( Exception ex )
                {
                    LastError = "Filter change date: " + ex.Message;
                }
            }

            return returnStatus;
        }

        /// <summary>
        /// write new filter change date and concentration 
        /// </summary>
        /// <returns> true on success, false otherwise </returns>
        public bool WriteFilterChangeDate( )
        {
            bool returnStatus = false;

            String response;

            if ( DoCommand( WriteFilterChangeDateCmd, out response ) )
            {
                returnStatus = true;
            }

            return returnStatus;
        }

        /// <summary>
        /// Sends the shutdown message to the device.
        /// </summary>
        /// <returns>true on success, false otherwise</returns>
        public bool Shutdown( )
        {
            bool returnStatus = false;

            String commandToDevice = ShutdownCmd + CRLF;

            // Send is used without reading a reply, because the device may power down before it
            // answers.
            if ( device.Send( commandToDevice ) )
            {
                returnStatus = true;
            }

            return returnStatus;
        }

        /// <summary>
        ///  get measurement - current sample recorded by device
        /// </summary>
        /// <returns>true on success, false otherwise</returns>
        public bool ReadMeasurement( )
        {
            bool returnStatus = false;

            String response;

            if ( DoCommand( ReadMeasurementCmd, out response ) )
            {
                String[] measurements;
                char[] sep = { ',' };

                try
                {

                    measurements = response.Split( sep );

                    // ADV models return second,pm1,pm2.5,pm4,pm10,total. Other models return
                    // second,total, so the PM fields are set to "0".
                    if ( DTType == DUSTTRAK_TYPE.ADV )
                    {
                        measurement.currentSecond = measurements[ 0 ];
                        measurement.pm1 = float.Parse( measurements[ 1 ], englishUSCulture ).ToString( );
                        measurement.pm2_5 = float.Parse( measurements[ 2 ], englishUSCulture ).ToString( );
                        measurement.pm4 = float.Parse( measurements[ 3 ], englishUSCulture ).ToString( );
                        measurement.pm10 = float.Parse( measurements[ 4 ], englishUSCulture ).ToString( );
                        measurement.total = float.Parse( measurements[ 5 ], englishUSCulture ).ToString( );
                    }
                    else
                    {
                        measurement.currentSecond = measurements[ 0 ];
                        measurement.pm1 = "0";
                        measurement.pm2_5 = "0";
                        measurement.pm4 = "0";
                        measurement.pm10 = "0";
                        measurement.total = float.Parse( measurements[ 1 ], englishUSCulture ).ToString( );
                    }

                    returnStatus = true;
                }
                catch ( Exception ex )
                {
                    LastError = "Measurments: " + ex.Message;
                }
            }

            return returnStatus;
        }

        /// <summary>
        /// get status of device 
        /// </summary>
        /// <returns>true on success, false otherwise</returns>
        public bool ReadDeviceStatus( )
        {
            bool returnStatus = false;

            String response;

            // This command requires at least about 230 milliseconds to respond on older
            // devices
            if ( DoCommand( ReadDeviceStatusCmd, out response ) )
            {
                String[] systemStatus;
                char[] sep = { ',' };

                try
                {
                    systemStatus = response.Split( sep );
                    // The ADV layout has four extra max-concentration fields at indexes 4 to 7.
                    // Every later index is shifted by 4 compared with the basic layout below.
                    if ( DTType == DUSTTRAK_TYPE.ADV )
                    {
                        messages.systemError = systemStatus[ 0 ];
                        messages.laserError = systemStatus[ 1 ];
                        messages.flowError = systemStatus[ 2 ];
                        messages.flowBlocked = systemStatus[ 3 ];
                        messages.maxConcPM1 = systemStatus[ 4 ];
                        messages.maxConcPM2_5 = systemStatus[ 5 ];
                        messages.maxConcPM4 = systemStatus[ 6 ];
                        messages.maxConcPM10 = systemStatus[ 7 ];
                        messages.maxConcTotal = systemStatus[ 8 ];
                        messages.stel = systemStatus[ 9 ];
                        messages.filterConcentrationError = systemStatus[ 10 ];
                        messages.batteryInstalled = systemStatus[ 11 ];
                        messages.batteryCharging = systemStatus[ 12 ];
                        messages.batteryPercentage = systemStatus[ 13 ];
                        messages.batteryLowError = systemStatus[ 14 ];
                        messages.memoryPercentage = systemStatus[ 15 ];
                        messages.memoryLowError = systemStatus[ 16 ];
                    }
                    else
                    {
                        messages.systemError = systemStatus[ 0 ];
                        messages.laserError = systemStatus[ 1 ];
                        messages.flowError = systemStatus[ 2 ];
                        messages.flowBlocked = systemStatus[ 3 ];
                        //DT 8530 has not these 4 fields
                        messages.maxConcPM1 = "0";
                        messages.maxConcPM2_5 = "0";
                        messages.maxConcPM4 = "0";
                        messages.maxConcPM10 = "0";

                        messages.maxConcTotal = systemStatus[ 4 ];
                        messages.stel = systemStatus[ 5 ];
                        messages.filterConcentrationError = systemStatus[ 6 ];
                        messages.batteryInstalled = systemStatus[ 7 ];
                        messages.batteryCharging = systemStatus[ 8 ];
                        messages.batteryPercentage = systemStatus[ 9 ];
                        messages.batteryLowError = systemStatus[ 10 ];
                        messages.memoryPercentage = systemStatus[ 11 ];
                        messages.memoryLowError = systemStatus[ 12 ];
                    }
                    returnStatus = true;
                }
                catch ( Exception ex )
                {
                    LastError = "Status: " + ex.Message;
                }
            }

            return returnStatus;
        }

        /// <summary>
        /// turn laser on or off
        /// </summary>
        /// <param name="on">true to turn on, false to turn off</param>
        /// <returns>true on success, false otherwise</returns>
        public bool SetLaser( bool on )
        {
            bool returnStatus = false;

            // The laser is switched with "SLD 1" to turn it on and "SLD 0" to turn it off.
            String cmd = SetLaserCmd + " " + ( on ? "1" : "0" );

            String response = "";

            if ( DoCommand( cmd, out response, true ) )
            {
                returnStatus = true;
            }

            return returnStatus;
        }

        /// <summary>
        /// read ADC for device readins
        /// </summary>
        /// <returns>true on success, false otherwise</returns>
        public bool ReadADC( )
        {
            bool returnStatus = false;

            String response;

            // This command requires at least about 230 milliseconds to respond on older
            // devices
            if ( DoCommand( ReadADCCmd, out response, true ) )
            {
                String[] ADCInfo;
                char[] sep = { ',' };

                try
                {
                    // Thirteen fields are expected, in a fixed order. A shorter reply throws while
                    // the struct is only partly written, so earlier fields keep the new values.
                    ADCInfo = response.Split( sep );
                    adc.laserCurrent = ADCInfo[ 0 ];
                    adc.insideTemp = ADCInfo[ 1 ];
                    adc.flowmeterFlow = ADCInfo[ 2 ];
                    adc.flowmeterTemp = ADCInfo[ 3 ];
                    adc.absPressure = ADCInfo[ 4 ];
                    adc.pressureFlow = ADCInfo[ 5 ];
                    adc.pressureTemp = ADCInfo[ 6 ];
                    adc.pumpVoltage = ADCInfo[ 7 ];
                    adc.gain1000 = ADCInfo[ 8 ];
                    adc.gain100 = ADCInfo[ 9 ];
                    adc.gain10 = ADCInfo[ 10 ];
                    adc.gain1 = ADCInfo[ 11 ];
                    adc.gain1_5 = ADCInfo[ 12 ];

                    returnStatus = true;
                }
                catch ( Exception ex )
                {
                    LastError = "ADC: " + ex.Message;
                }
            }

            return returnStatus;
        }

        /// <summary>
        /// read DAC after checkout
        /// </summary>
        /// <returns>true on success, false otherwise</returns>
        public bool ReadDAC( )
        {
            bool returnStatus = false;

            String response;

            // This command requires at least about 230 milliseconds to respond on older
            // devices
            if ( DoCommand( ReadDACCmd, out response, true ) )
            {
                String[] DACInfo;
                char[] sep = { ',' };

                try
                {
                    // Ten fields are expected. The same partial-update rule as ReadADC applies if
                    // the reply is short.
                    DACInfo = response.Split( sep );
                    dac.pumpControlInt = DACInfo[ 0 ];
                    dac.analogOut = DACInfo[ 1 ];
                    dac.photometericOffset = DACInfo[ 2 ];
                    dac.flowRef = DACInfo[ 3 ];
                    dac.na1 = DACInfo[ 4 ];
                    dac.na2 = DACInfo[ 5 ];
                    dac.analogOutOffset = DACInfo[ 6 ];
                    dac.pumpControlExt = DACInfo[ 7 ];
                    dac.photodiodeOffsetA = DACInfo[ 8 ];
                    dac.photodiodeOffsetB = DACInfo[ 9 ];

                    returnStatus = true;
                }
                catch ( Exception ex )
                {
                    LastError = "DAC: " + ex.Message;
                }
            }

            return returnStatus;
        }

        /// <summary>
        /// Write laser auto zero DAC value to device
        /// </summary>
        /// <param name="dacOn"> Laser ON value </param>
        /// <param name="dacOff"> Laser OFF value</param>
        /// <param name="dacLevel"> Laser Range </param>
        public bool WriteLaserZero( String dacOn, String dacOff, String dacLevel )
        {
            bool returnStatus = false;

            // The three values are joined with commas and sent without validation. The caller must
            // supply them in the format the device expects.
            String cmd = WriteLaserZeroCmd + " " + dacOn + "," + dacOff + "," + dacLevel;

            String response = "";

            if ( DoCommand( cmd, out response, true ) )
            {
                returnStatus = true;
            }

            return returnStatus;

        }

        public bool SendUpdate( )
        {
            bool returnStatus = false;

            String response = "";

            if ( DoCommand( SendUpdateCmd, out response, true ) )
            {
                returnStatus = true;
            }

            return returnStatus;
        }

        /// <summary>
        /// This sends any raw command through the same CRLF and ERR check as the named commands,
        /// without retry.
        /// </summary>
        public bool GetResponse( String command, out String response )
        {
            bool returnStatus = false;

            if ( DoCommand( command, out response ) )
            {
                returnStatus = true;
            }

            return returnStatus;
        }

        /// <summary>
        /// start measurement (sampling)
        /// </summary>
        /// <returns> true on success, false otherwise</returns>
        public bool StartMeasurement( )
        {
            bool returnStatus = false;

            String response = "";

            if ( DoCommand( StartSampleCmd, out response, true ) )
            {
                returnStatus = true;
            }

            return returnStatus;
        }

        /// <summary>
        /// stop recording measurments
        /// </summary>
        /// <returns> true on success, false otherwise</returns>
        public bool StopMeasurement( )
        {
            bool returnStatus = false;

            string response;

            if ( DoCommand( StopSampleCmd, out response, true ) )
            {
                returnStatus = true;
            }
            else
            {
                // If the standard command fails, perhaps the device is in a log mode
                // that would not accept this command.
                returnStatus = DoCommand( StopSampleCmd, out response, false );
            }

            return returnStatus;
        }

        #region Flow Cal specific methods

        public bool ReadCurrentLogMode( )
        {
            bool returnStatus = false;

            String response;

            if ( DoCommand( ReadCurrentLogModeCmd, out response, true ) )
            {
                String[] currentLogMode;
                char[] sep = { ',' };

                try
                {
                    currentLogMode = response.Split( sep );

                    // The first field is read as the numeric log mode and cast to the enum. An
                    // undefined number is not rejected by the cast.
                    CurrentLogMode = (LOG_MODE_TYPE)Convert.ToInt32( currentLogMode[ 0 ] );

                    returnStatus = true;
                }

                catch ( Exception ex )
                {
                    LastError = "Log mode: " + ex.Message;
                }
            }

            return returnStatus;
        }

        public bool WriteCurrentLogMode( LOG_MODE_TYPE type )
        {
            bool returnStatus = false;

            // Sets the log mode to log type specified. Log modes are defined in LOG_MODE_TYPE
            String cmd = WriteCurrentLogModeCmd + " " + (uint)type;

            String response;

            if ( DoCommand( cmd, out response, true ) )
            {
                returnStatus = true;
            }

            return returnStatus;
        }

        public bool ReadLogModeSettings( LOG_MODE_TYPE type )
        {
            bool returnStatus = false;

            // This command will return setup parameters for specified log mode.
            // Log types are defined in LOG_MODE_TYPE enum
            String cmd = ReadLogModeSettingsCmd + " " + type;

            String response;

            if ( DoCommand( cmd, out response, true ) )
            {
                String[] logModeSettings;
                char[] sep = { ',' };

                try
                {
                    logModeSettings = response.Split( sep );

                    // Fields 0 to 11 are mapped in order.
                    logMode.startTime = logModeSettings[ 0 ];
                    logMode.startDate = logModeSettings[ 1 ];
                    logMode.interval = logModeSettings[ 2 ];
                    logMode.testLength = logModeSettings[ 3 ];
                    logMode.numTest = logModeSettings[ 4 ];
                    logMode.timeBetweenTests = logModeSettings[ 5 ];
                    logMode.timeConstant = logModeSettings[ 6 ];
                    logMode.useStartTime = logModeSettings[ 7 ];
                    logMode.useStartDate = logModeSettings[ 8 ];
                    logMode.autoZeroInterval = logModeSettings[ 9 ];
                    logMode.autoZeroEnable = logModeSettings[ 10 ];
                    logMode.name = logModeSettings[ 11 ];

                    returnStatus = true;
                }
                catch ( Exception ex )
                {
                    LastError = "Log mode settings: " + ex.Message;
                }
            }

            return returnStatus;
        }

        public bool WriteLogModeSettings( )
        {
            bool bSuccess = false;

            // Sets the log mode settings. This uses current settings in the device. They must
            // have been captured by ReadLogModeSettings() for this to work correctly.
            String cmd = WriteLogModeSettingsCmd + " " + LOG_MODE_TYPE.SURVEY;

            String response;

            if ( DoCommand( cmd, out response, true ) )
            {
                bSuccess = true;
            }

            return bSuccess;
        }

        public bool StartFlowCal( )
        {
            bool returnStatus = false;

            String response = "";

            if ( DoCommand( StartFlowCalCmd, out response, true ) )
            {
                returnStatus = true;
            }

            return returnStatus;
        }

        /// <summary>
        /// Read current flow calibration constant from device
        /// </summary>
        /// <returns> true on success, false otherwise</returns>
        public bool ReadFlowCal( )
        {
            bool returnStatus = false;

            String response;

            if ( DoCommand( ReadFlowCalCmd, out response, true ) )
            {
                // The flow constant is stored with two decimals in the PC culture. WriteFlowCal
                // parses it back with the PC culture, so the round trip relies on the same culture
                // being used both times.
                FlowCal = float.Parse( response, englishUSCulture ).ToString( "0.00" );

                returnStatus = true;
            }

            return returnStatus;
        }

        /// <summary>
        /// Write updated flow calibration constant to devier
        /// </summary>
        /// <returns> true on success, false otherwise</returns>
        public bool WriteFlowCal( )
        {
            bool returnStatus = false;

            // The value is parsed with the current culture and formatted with en-us, so the device
            // always receives '.' as the decimal separator.
            String cmd = WriteFlowCalCmd + " " + float.Parse( FlowCal ).ToString( englishUSCulture );

            String response;

            if ( DoCommand( cmd, out response ) )
            {
                returnStatus = true;
            }

            return returnStatus;
        }

        /// <summary>
        /// Commands the device to begin the "auto zero" sequence.
        /// </summary>
        /// <returns>true on success, false otherwise</returns>
        public bool StartZero( )
        {
            bool returnStatus = false;

            // This command initiates the auto zero sequence.
            String response = "";

            if ( DoCommand( StartZeroCmd, out response, true ) )
            {
                returnStatus = true;
            }

            return returnStatus;
        }

        /// <summary>
        /// Reads the current zero progress count and the required count
        /// </summary>
        public bool ReadZeroProgress( )
        {
            bool returnStatus = false;

            // This command returns the current zero progress count and total number of zero readings required.
            String response = "";

            if ( DoCommand( ReadZeroProgressCmd, out response ) )
            {
                String[] zeroingProgress;
                char[] sep = { ',' };

                try
                {
                    // The reply is the current count followed by the required count, both kept as
                    // text.
                    zeroingProgress = response.Split( sep );
                    zeroProgress.currentCount = zeroingProgress[ 0 ];
                    zeroProgress.maxCount = zeroingProgress[ 1 ];

                    returnStatus = true;
                }
                catch ( Exception ex )
                {
                    LastError = "Zero progress: " + ex.Message;
                }
            }

            return returnStatus;
        }

        /// <summary>
        /// Reads zero offset and laser ADC values and setpoints
        /// </summary>
        public bool ReadZeroInfo( )
        {
            bool returnStatus = false;

            String response = "";

            if ( DoCommand( ReadZeroCmd, out response ) )
            {
                String[] zeroingInfo;
                char[] sep = { ',' };

                try
                {
                    zeroingInfo = response.Split( sep );
                    zeroInfo.zeroOffset = zeroingInfo[ 0 ];
                    zeroInfo.currentLaserOffADC = zeroingInfo[ 1 ];
                    zeroInfo.laserOnADCSetpoint = zeroingInfo[ 2 ];
                    zeroInfo.laserOffADCSetpoint = zeroingInfo[ 3 ];

                    returnStatus = true;
                }
                catch ( Exception ex )
                {
                    LastError = "Zero info: " + ex.Message;
                }
            }

            return returnStatus;
        }

        public bool ReadState( ref STATE state )
        {
            // This method always returns true. The state falls back to STATE_UNSET on an empty
            // reply, a failed reply or an unknown reply.
            bool bSuccess = true;

            // This command returns the current operating state.
            String response = "";

            char[] crLFToTrim = new char[] {'\r', '\n'};

            DoCommand( ReadStateCmd, out response, false );

            // The response can include a CR and a bunch of addition LFs added, so we trim those off
            response = response.Trim( crLFToTrim );

            // Now find the first CR LF sequence remaining and remove that and all other characters
            int index = response.IndexOfAny( crLFToTrim );

            if ( index != -1 )
            {
                response = response.Substring( 0, index );
            }

            // The match is exact and case-sensitive. Any new device state string must be added
            // here, or it will be read as UNSET.
            if ( response == "Update" )
            {
                state = STATE.STATE_UPDATE;
            }
            else if ( response == "Start" )
            {
                state = STATE.STATE_START;
            }
            else if ( response == "Stop" )
            {
                state = STATE.STATE_STOP;
            }
            else if ( response == "Calibrating" )
            {
                state = STATE.STATE_CAL_FLOW;
            }
            else if ( response == "Cal Laser" )
            {
                state = STATE.STATE_CAL_LASER;
            }
            else if ( response == "Idle" )
            {
                state = STATE.STATE_IDLE;
            }
            else if ( response == "Init" )
            {
                state = STATE.STATE_INIT;
            }
            else if ( response == "Running" )
            {
                state = STATE.STATE_RUNNING;
            }
            else if ( response == "Stopping" )
            {
                state = STATE.STATE_STOPING;
            }
            else if ( response == "SYSTEM ERROR" )
            {
                state = STATE.STATE_SYSTEM_ERROR;
            }
            else if ( response == "Shutdown" )
            {
                state = STATE.STATE_SHUTDOWN;
            }
            else if ( response == "Zero" )
            {
                state = STATE.STATE_ZERO;
            }
            else if ( response == "Zeroing" )
            {
                state = STATE.STATE_ZEROING;
            }
            else
            {
                state = STATE.STATE_UNSET;
            }

            return bSuccess;
        }

        public bool ReadFlowEnv( )
        {
            bool returnStatus = false;

            String response;

            // This command requires at least about 230 milliseconds to respond on older
            // devices
            if ( DoCommand( ReadFlowEnvCmd, out response ) )
            {
                String[] flowEnvironment;
                char[] sep = { ',' };

                try
                {

                    flowEnvironment = response.Split( sep );

                    // 26 fields are expected. Indexes 24 and 25 are the external temperature and
                    // its in-use flag.
                    flowEnv.volumetricFlow = float.Parse( flowEnvironment[ 0 ], englishUSCulture ).ToString( "0.00" );
                    flowEnv.standardFlow = flowEnvironment[ 1 ];
                    flowEnv.pcbTemperature = flowEnvironment[ 2 ];
                    flowEnv.flowTemperature = flowEnvironment[ 3 ];
                    flowEnv.absPressure = flowEnvironment[ 4 ];
                    flowEnv.diffPressure = flowEnvironment[ 5 ];
                    flowEnv.dac = flowEnvironment[ 6 ];
                    flowEnv.flowZeroADC = flowEnvironment[ 7 ];
                    flowEnv.flow1 = flowEnvironment[ 8 ];
                    flowEnv.flow2 = flowEnvironment[ 9 ];
                    flowEnv.flow3 = flowEnvironment[ 10 ];
                    flowEnv.x = flowEnvironment[ 11 ];
                    flowEnv.k = flowEnvironment[ 12 ];
                    flowEnv.temp1 = flowEnvironment[ 13 ];
                    flowEnv.temp2 = flowEnvironment[ 14 ];
                    flowEnv.temp3 = flowEnvironment[ 15 ];
                    flowEnv.state0 = flowEnvironment[ 16 ];
                    flowEnv.state1 = flowEnvironment[ 17 ];
                    flowEnv.state2 = flowEnvironment[ 18 ];
                    flowEnv.state3 = flowEnvironment[ 19 ];
                    flowEnv.state4 = flowEnvironment[ 20 ];
                    flowEnv.state5 = flowEnvironment[ 21 ];
                    flowEnv.state6 = flowEnvironment[ 22 ];
                    flowEnv.state7 = flowEnvironment[ 23 ];

                    flowEnv.extTemperature = flowEnvironment[ 24 ];
                    flowEnv.extTemperatureInUse = flowEnvironment[ 25 ];

                    returnStatus = true;
                }
                catch ( Exception ex )
                {
                    LastError = "Flow env: " + ex.Message;
                }
            }

            return returnStatus;
        }

        #endregion

        /// <summary>
        /// general method to send commands to the device
        /// </summary>
        /// <param name="command"> command to send </param>
        /// <param name="response"> device response </param>
        /// <param name="retry"> true to retry for once if the command has failed, false otherwise </param>
        /// <returns> true on success, false otherwise </returns>
        private bool DoCommand( String command, out String response, bool retry = false )
        {
            bool bSuccess = true;
            char[] crLFToTrim = new char[] {'\r','\n'};

            response = String.Empty;

            device.LastError = String.Empty;

            // Make sure each command has the correct format/terminator
            String cmd = command + CRLF;

            bool completed = false;
            int iterationCount = 0;

            while ( !completed )
            {
                // A reply that contains "ERR" anywhere, including inside other words, counts as a
                // failure even though the link worked.
                if ( ( bSuccess = device.SendAndReceive( cmd, out response ) ) && response.Contains( "ERR" ) )
                {
                    // If the device responds to the command but the response is not what was expected then
                    // the command failed.
                    device.LastError = String.Format( "{0} ({1})", Strings.T_Command_failed, cmd );

                    bSuccess = false;
                }

                completed = bSuccess;

                if ( !bSuccess )
                {
                    // Without retry the loop runs once. With retry there are at most two attempts,
                    // because the count reaches 2 on the second failure.
                    if( retry == false )
                    {
                        completed = true;
                    }
                    else if ( ++iterationCount >= 2 )
                    {
                        completed = true;
                    }
                }
            }

            if ( bSuccess )
            {
                // The response to any command should end with a CR/LF as per the IDD spec.
                // Attempt to strip that off here.
                response = response.Trim( crLFToTrim );
            }
            else
            {
                // If any error occurs it indicates a communication failure. The error text is from the device class
                // but we add any sent command to help debugging.
                device.LastError = String.Format( "{0} ({1})", Strings.T_Communication_Error, cmd );
            }

            return bSuccess;
        }

        /// <summary>
        /// read metrics
        /// </summary>
        /// <param name="metrics"> device metrics </param>
        /// <returns> true on success, false otherwise </returns>
        public bool ReadMetrics( ref String metrics )
        {
            bool returnStatus = false;

            if ( DoCommand( ReadMetricsCmd, out metrics ) )
            {
                returnStatus = true;
            }

            return returnStatus;
        }

        /// <summary>
        /// clear all metrics
        /// </summary>
        /// <returns> true on success, falase otherwise </returns>
        public bool ClearAllMetrics( )
        {
            bool returnStatus = false;

            // This command clears all metrics
            String response = "";

            if ( DoCommand( ResetAllMetricsCmd, out response ) )
            {
                returnStatus = true;
            }

            return returnStatus;
        }

        /// <summary>
        /// read IP address
        /// </summary>
        /// <returns> true on success, false otherwise </returns>
        public bool ReadIPAddress( )
        {
            bool returnStatus = false;

            string response;

            if ( DoCommand( ReadCurrentIPAddressCmd, out response, true ) )
            {
                String[] ipAddress;

                String[] separator = { CRLF };

                try
                {
                    // The reply is split on CRLF. Line 0 is the addressing type, and lines 1 to 3
                    // are the address, mask and gateway, each given as "label: value".
                    ipAddress = response.Split( separator, StringSplitOptions.None );

                    currentIPAddressObject.currentType = ipAddress[ 0 ];
                    currentIPAddressObject.currentIPAddress = ParseReadIPAddress( ipAddress[ 1 ] );
                    currentIPAddressObject.currentSubnetMask = ParseReadIPAddress( ipAddress[ 2 ] );
                    currentIPAddressObject.currentGateway = ParseReadIPAddress( ipAddress[ 3 ] );

                    returnStatus = true;
                }
                catch ( Exception ex )
                {
                    LastError = "IPAddress: " + ex.Message;
                }
            }

            return returnStatus;
        }

        private string ParseReadIPAddress( string strReadIP )
        {
            string noSpaceIP = "0.0.0.0";

            int index = strReadIP.IndexOf( ':' );

            if ( index != -1 )
            {
                noSpaceIP = strReadIP.Remove( 0, index + 1 );
                return noSpaceIP.Trim( );
            }
            else
            {
                return strReadIP;
            }
        }

        public bool WriteIPAddressObject( int type )
        {
            bool returnStatus = false;

            // The current address, mask and gateway are sent with the given type. Set
            // currentIPAddressObject first, usually through ReadIPAddress followed by edits.
            String cmd = WriteIPAddressCmd + " " + type + "," + 
                currentIPAddressObject.currentIPAddress + "," + 
                currentIPAddressObject.currentSubnetMask + "," + 
                currentIPAddressObject.currentGateway;

            string response;

            if ( DoCommand( cmd, out response, true ) )
            {
                returnStatus = true;
            }

            return returnStatus;
        }

        #endregion public methods
    }
}
