using System;
using System.Runtime.InteropServices;
using System.IO;

namespace Environmental_DustTrak_Checkout.Services
{
	/// <summary>
	/// This class provides methods to send raw data to a printer via winspool.drv.
	/// </summary>
	internal class RawPrinterHelper
	{
		// Structure and API declarations:
		[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Ansi)]
		public class DOCINFOA
		{
			/// <summary>
			/// Fields are marshalled as ANSI strings to match the "A" entry points, and Sequential
			/// layout keeps this field order, which must match the native DOC_INFO_1 structure.
			/// </summary>
			[MarshalAs(UnmanagedType.LPStr)]
			public string pDocName;
			[MarshalAs(UnmanagedType.LPStr)]
			public string pOutputFile;
			[MarshalAs(UnmanagedType.LPStr)]
			public string pDataType;
		}

		// Win32 API Calls:
		[DllImport("winspool.Drv", EntryPoint = "OpenPrinterA",CharSet = CharSet.Ansi, SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
		public static extern bool OpenPrinter([MarshalAs(UnmanagedType.LPStr)] // printername, if null or "" -> defaultPrinter
											string szPrinter, 
											out IntPtr hPrinter,
											IntPtr pd);

		[DllImport("winspool.Drv", EntryPoint = "ClosePrinter", SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
		public static extern bool ClosePrinter(IntPtr hPrinter);

		/// <summary>
		/// Level 1 in the call below tells the spooler to read di as DOC_INFO_1.
		/// </summary>
		[DllImport("winspool.Drv", EntryPoint = "StartDocPrinterA",CharSet = CharSet.Ansi, SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
		public static extern bool StartDocPrinter(IntPtr hPrinter, Int32 level, [In, MarshalAs(UnmanagedType.LPStruct)] DOCINFOA di);

		[DllImport("winspool.Drv", EntryPoint = "EndDocPrinter", SetLastError=true, ExactSpelling=true, CallingConvention=CallingConvention.StdCall)]
		public static extern bool EndDocPrinter(IntPtr hPrinter);

		[DllImport("winspool.Drv", EntryPoint = "StartPagePrinter", SetLastError=true, ExactSpelling=true, CallingConvention=CallingConvention.StdCall)]
		public static extern bool StartPagePrinter(IntPtr hPrinter);

		[DllImport("winspool.Drv", EntryPoint = "EndPagePrinter", SetLastError=true, ExactSpelling=true, CallingConvention=CallingConvention.StdCall)]
		public static extern bool EndPagePrinter(IntPtr hPrinter);

		[DllImport("winspool.Drv", EntryPoint = "WritePrinter", SetLastError=true, ExactSpelling=true, CallingConvention=CallingConvention.StdCall)]
		public static extern bool WritePrinter(IntPtr hPrinter, IntPtr pBytes, Int32 dwCount, out Int32 dwWritten);

		// SendBytesToPrinter()
		// When the function is given a printer name and an unmanaged array
		// of bytes, the function sends those bytes to the print queue.
		// Returns true on success, false on failure.
		public static bool SendBytesToPrinter( string szPrinterName, IntPtr pBytes, Int32 dwCount)
		{
			Int32 dwError = 0, dwWritten = 0;
			IntPtr hPrinter = new IntPtr(0);
			DOCINFOA di = new DOCINFOA();
			bool bSuccess = false;

			// Set up documment info info.
			di.pDocName = "My C#.NET RAW Document";
			// With the RAW data type the spooler passes the bytes to the printer unchanged,
			// without driver rendering.
			di.pDataType = "RAW";

			// Open the printer.
			string printerName = szPrinterName.Normalize();
			// Each stage runs only if the one before it succeeded. Every stage that opened is then
			// closed in reverse order: page, document, printer. Success reflects only the
			// WritePrinter result.
			if (OpenPrinter(printerName, out hPrinter, IntPtr.Zero))
			{
				// Start a document.
				if (StartDocPrinter(hPrinter, 1, di))
				{
					// Start a page.
					if (StartPagePrinter(hPrinter))
					{
						// Write your bytes.
						bSuccess = WritePrinter(hPrinter, pBytes, dwCount, out dwWritten);
						// The page and document are ended even when WritePrinter failed, so the
						// handle is never left mid-document.
						EndPagePrinter(hPrinter);
					}
					EndDocPrinter(hPrinter);
				}
				ClosePrinter(hPrinter);
			}
			// If you did not succeed, GetLastError may give more information
			// about why not.
			if (bSuccess == false)
			{
				dwError = Marshal.GetLastWin32Error();
			}
			return bSuccess;
		}

		/// <summary>
		/// The whole file is read into memory and copied into unmanaged memory, because
		/// WritePrinter takes a raw pointer. FileMode.Open throws if the file does not exist.
		/// </summary>
		public static bool SendFileToPrinter( string szPrinterName, string szFileName)
		{
			// Open the file.
			FileStream fs = new FileStream(szFileName, FileMode.Open);

			// Create a BinaryReader on the file.
			BinaryReader br = new BinaryReader(fs);
			Byte[] bytes = new Byte[fs.Length];
			bool bSuccess = false;

			// Unmanaged pointer.
			IntPtr pUnmanagedBytes = new IntPtr(0);
			// Convert.ToInt32 throws OverflowException for files longer than Int32.MaxValue bytes.
			int nLength = Convert.ToInt32(fs.Length);

			// Read contents of the file into the array.
			bytes  = br.ReadBytes( nLength );
			// Closing the reader also closes the underlying FileStream.
			br.Close();
			// Allocate some unmanaged memory for those bytes.
			pUnmanagedBytes = Marshal.AllocCoTaskMem(nLength );
			// Copy the managed byte array into the unmanaged array.
			Marshal.Copy(bytes, 0, pUnmanagedBytes, nLength);
			// Send the unmanaged bytes to the printer.
			bSuccess = SendBytesToPrinter(szPrinterName, pUnmanagedBytes, nLength);
			// Free the unmanaged memory that you allocated earlier.
			Marshal.FreeCoTaskMem(pUnmanagedBytes);
			return bSuccess;
		}

		/// <summary>
		/// The count sent is the string's Length. For "abc" that is 3 bytes, so the terminating
		/// null added by StringToCoTaskMemAnsi is not sent.
		/// </summary>
		public static bool SendStringToPrinter(string szPrinterName, string szString)
		{
			IntPtr pBytes;
			Int32 dwCount;
			// How many characters are in the string?
			dwCount = szString.Length;
			// Assume that the printer is expecting ANSI text, and then convert
			// the string to ANSI text.
			pBytes = Marshal.StringToCoTaskMemAnsi(szString);
			// Send the converted ANSI string to the printer.
			bool blnWasSent = SendBytesToPrinter(szPrinterName, pBytes, dwCount);
			// SendBytesToPrinter uses the buffer only during the call, so it can be freed here.
			Marshal.FreeCoTaskMem(pBytes);
			return blnWasSent;
		}
	}
}
