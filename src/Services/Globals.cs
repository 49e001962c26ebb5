/*
 * Shared enumerations, string-field data structures and connection defaults used across the
 * checkout application; none of these types carries behavior. The structs hold every reading as a
 * String, so any numeric use must parse the text first. Two test-step enums sit in the root
 * namespace rather than Services.
 */
using System;

namespace Environmental_DustTrak_Checkout.Services
{
	/// <summary>
	/// Contains MainWindow define structures, Enumerations
	/// </summary>
	public enum STATE
	{
		/// <summary>
		/// Numbers are explicit and have gaps, so a value cast from an integer must match one of
		/// these exactly, and a new entry must not reuse an existing number.
		/// </summary>
		STATE_UNSET = 0,
		STATE_UPDATE = 1,
		STATE_START = 2,
		STATE_STOP = 3,
		STATE_CAL_FLOW = 7,
		STATE_CAL_LASER = 8,
		STATE_IDLE = 9,
		STATE_INIT = 10,
		STATE_RUNNING = 11,
		STATE_STOPING = 36,
		STATE_SYSTEM_ERROR = 41,
		STATE_SHUTDOWN = 45,
		STATE_ZERO = 46,
		STATE_ZEROING = 47
	};


	/// <summary>
	/// Implicit values: BASIC is 0 and ADV is 1.
	/// </summary>
	public enum DUSTTRAK_TYPE
	{
		BASIC,
		ADV
	};

	/// <summary>
	/// IP Address Types: DHCP or Static
	/// </summary>
	public enum IP_ADDRESSING_TYPE
	{
		DHCP,
		STATIC
	}

	/// <summary>
	/// All fields are String, so in a default-constructed struct every field is null rather than
	/// empty.
	/// </summary>
	public struct ADC
	{
		public String laserCurrent;
		public String insideTemp;
		public String flowmeterFlow;
		public String flowmeterTemp;
		public String absPressure;
		public String pressureFlow;
		public String pressureTemp;
		public String pumpVoltage;
		public String gain1000;
		public String gain100;
		public String gain10;
		public String gain1;
		public String gain1_5;
	}

	public struct DAC
	{
		public String pumpControlInt;
		public String analogOut;
		public String photometericOffset;
		public String flowRef;
		public String na1;
		public String na2;
		public String analogOutOffset;
		public String pumpControlExt;
		public String photodiodeOffsetA;
		public String photodiodeOffsetB;
	}

	public struct FLOW_ENV
	{
		public String volumetricFlow;
		public String standardFlow;
		public String pcbTemperature;
		public String flowTemperature;
		public String absPressure;
		public String diffPressure;
		public String dac;
		public String flowZeroADC;
		public String flow1;
		public String flow2;
		public String flow3;
		public String x;
		public String k;
		public String temp1;
		public String temp2;
		public String temp3;
		public String state0;
		public String state1;
		public String state2;
		public String state3;
		public String state4;
		public String state5;
		public String state6;
		public String state7;
		public String extTemperature;
		public String extTemperatureInUse;
	}

	public enum LOG_MODE_TYPE
	{
		SURVEY,
		MANUAL,
		PROGRAM_1,
		PROGRAM_2,
		PROGRAM_3,
		PROGRAM_4,
		PROGRAM_5
	}

	public struct LOG_MODE
	{
		public String startTime;
		public String startDate;
		public String interval;
		public String testLength;
		public String numTest;
		public String timeBetweenTests;
		public String timeConstant;
		public String useStartTime;
		public String useStartDate;
		public String autoZeroInterval;
		public String autoZeroEnable;
		public string name;
	}

	public struct MEASUREMENT
	{
		public String currentSecond;
		public String pm1;
		public String pm2_5;
		public String pm4;
		public String pm10;
		public String total;
	}
	
	public struct MESSAGES
	{
		public String systemError;
		public String laserError;
		public String flowError;
		public String flowBlocked;
		public String maxConcPM1;
		public String maxConcPM2_5;
		public String maxConcPM4;
		public String maxConcPM10;
		public String maxConcTotal;
		public String stel;
		public String filterConcentrationError;
		public String batteryInstalled;
		public String batteryCharging;
		public String batteryPercentage;
		public String batteryLowError;
		public String memoryPercentage;
		public String memoryLowError;
	}

	public static class CommunicationDefaults
	{
		/// <summary>
		/// Port number 3602 under a name that repeats its value, so changing the number means
		/// renaming the constant as well.
		/// </summary>
		public const Int32 Port3602 = 3602;
		public const string USBAddrPrefix = "169.254";
		/// <summary>
		/// Passed to IPLib.GetIPAddressClass, this address gives ClassC because its first byte,
		/// 192, falls in 192 to 223.
		/// </summary>
		public const string IPAddress = "192.168.0.50";
	}

		/// <summary>
		/// Every member is text, including currentType, which is not typed as IP_ADDRESSING_TYPE.
		/// </summary>
		public struct IP_ADDRESS
	{
		public String currentType;
		public String currentIPAddress;
		public String currentSubnetMask;
		public String currentGateway;
	}

	public struct ZERO_INFO
	{
		public String zeroOffset;
		public String currentLaserOffADC;
		public String laserOnADCSetpoint;
		public String laserOffADCSetpoint;
	}

	/// <summary>
	/// Both counts are text, so computing progress from them requires parsing currentCount and
	/// maxCount first.
	/// </summary>
	public struct ZERO_PROGRESS
	{
		public String currentCount;
		public String maxCount;
	}

}

namespace Environmental_DustTrak_Checkout
{
	public enum ZERO_TEST_STATE
	{
		/// <summary>
		/// Later members count up from 0: INIT is 1, READ_ZERO 2, END 3.
		/// </summary>
		IDLE = 0,
		INIT,
		READ_ZERO,
		END
	}

    public enum LASER_TEST_STATE
    {
        /// <summary>
        /// Implicit numbering runs from INIT at 1 through END at 7.
        /// </summary>
        IDLE = 0,
        INIT,
        READ_LASER_ON,
        READ_LASER_OFF,
        SEND_LASER_ZERO,
        SEND_UPDATE,
        READ_ADC9,
        END
    }
}
