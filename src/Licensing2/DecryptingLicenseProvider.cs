/*
 * Derives from LicenseProvider and declares the state and native entry points for the licensing
 * code: locks guarding two SortedList tables, byte arrays for the payload and its key and IV,
 * per-instance unsigned counters, lazily cached strings, and Win32 imports for file I/O, module
 * paths, process termination, window enabling and adapter enumeration.
 */
using System;
using System.Runtime.InteropServices;

namespace Licensing2
{
	[global::System.ComponentModel.DesignTimeVisible(false)]
	internal partial class DecryptingLicenseProvider : global::System.ComponentModel.LicenseProvider
	{
		/// <summary>
		/// 4.656612873077393e-10 equals 1/2^31, so multiplying a value in [0, 2^31) by it gives a
		/// result in [0, 1).
		/// </summary>
		private const double RandomScaleA = 4.656612873077393e-10;
		/// <summary>
		/// 2.3283064365386963e-10 equals 1/2^32, so any uint scaled by it stays below 1.
		/// </summary>
		private const double RandomScaleB = 2.3283064365386963e-10;
		private const uint MixConstantA = 842502087u;
		private const uint MixConstantB = 3579807591u;
		private const uint MixConstantC = 273326509u;
		/// <summary>
		/// Only bit 30 is set; the next constant sets only bit 31, the uint sign position.
		/// </summary>
		private const uint BitMaskBit30 = 1073741824u;
		private const uint BitMaskBit31 = 2147483648u;
		private const uint FlagOne = 1u;
		private const uint FlagTwo = 2u;
		private const uint ModeOne = 1u;
		private const uint ModeTwo = 2u;
		private const uint ModeThree = 3u;
		private const uint ModeFour = 4u;

		/// <summary>
		/// Shared by every instance because it is static, so one lock serialises access across all
		/// providers.
		/// </summary>
		internal static object CacheLock;
		internal static object ResourceLock;
		private static global::System.Collections.SortedList ResourceTable;
		private static global::System.Collections.SortedList StringTable;
		private static bool isInitialized;
		private static bool isResourcesLoaded;
		internal static byte[] encryptedPayload;
		private uint position;
		private uint offset;
		private uint count;
		private uint state;
		private uint checksum;
		internal static byte[] keyBytes;
		internal static byte[] ivBytes;
		internal static string DataPath;
		private static string cachedDataPath;
		internal static string TempPath;
		internal static string LicenseFileName;
		private static string cachedLicenseFileName;
		private static bool hasCachedLicenseFileName;
		/// <summary>
		/// Each cached string has its own bool flag, so whether a value is cached can be checked
		/// apart from the string's content.
		/// </summary>
		private static string cachedKeyText;
		private static bool hasCachedKeyText;
		private static string cachedProductName;
		private static bool hasCachedProductName;
		private static string cachedVersionText;
		private static bool hasCachedVersionText;
		private static string cachedOwnerText;
		private static bool hasCachedOwnerText;
		private static string cachedExpiryText;
		private static bool hasCachedExpiryText;
		private static string cachedMachineText;
		private static bool hasCachedMachineText;

		[DllImport("user32.dll", EntryPoint = "EnableWindow")]
		internal static extern bool EnableWindow(nint p0, bool p1);

		/// <summary>
		/// Writes the path into the StringBuilder up to p2 characters and returns the count copied;
		/// the builder's capacity should be at least p2.
		/// </summary>
		[DllImport("kernel32.dll", EntryPoint = "GetModuleFileName", SetLastError = true)]
		public static extern uint GetModuleFileName([In] nint p0, [Out] global::System.Text.StringBuilder p1, [In][MarshalAs(UnmanagedType.U4)] int p2);

		[DllImport("kernel32.dll", EntryPoint = "TerminateProcess", CharSet = CharSet.Auto, SetLastError = true)]
		internal static extern bool TerminateProcess(nint p0, int p1);

		/// <summary>
		/// Returns a pseudo-handle for the calling process, which is not closed after use.
		/// </summary>
		[DllImport("kernel32.dll", EntryPoint = "GetCurrentProcess", CharSet = CharSet.Ansi, SetLastError = true)]
		internal static extern nint GetCurrentProcess();

		[DllImport("kernel32", EntryPoint = "GetFileSize", SetLastError = true)]
		private static extern uint GetFileSize(uint p0, nint p1);

		[DllImport("kernel32", EntryPoint = "ReadFile", SetLastError = true)]
		private static extern uint ReadFile(uint p0, byte[] p1, uint p2, ref uint p3, nint p4);

		[DllImport("kernel32", EntryPoint = "CreateFile", SetLastError = true)]
		private static extern uint CreateFile(string p0, uint p1, uint p2, nint p3, uint p4, uint p5, nint p6);

		/// <summary>
		/// Unlike the uint overload, this one returns a pointer-sized handle and does not set
		/// SetLastError, so Marshal.GetLastWin32Error is not reliable after it.
		/// </summary>
		[DllImport("kernel32.dll", EntryPoint = "CreateFile")]
		private static extern nint CreateFile(string p0, uint p1, int p2, nint p3, int p4, int p5, nint p6);

		[DllImport("kernel32.dll", EntryPoint = "WriteFile", SetLastError = true)]
		private static extern bool WriteFile(uint p0, byte[] p1, uint p2, ref uint p3, nint p4);

		[DllImport("kernel32.dll", EntryPoint = "CloseHandle", SetLastError = true)]
		private static extern bool CloseHandle(uint p0);

		/// <summary>
		/// When the buffer is too small, the API writes the required size back through p1, which is
		/// why it is passed by ref.
		/// </summary>
		[DllImport("iphlpapi.dll", EntryPoint = "GetAdaptersInfo", CharSet = CharSet.Ansi)]
		internal static extern int GetAdaptersInfo(nint p0, ref long p1);
	}
}
