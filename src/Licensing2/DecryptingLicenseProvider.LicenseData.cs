/*
 * Stores, encrypts and decrypts license fields, and checks signed settings data. LicenseKeys fills
 * its static key strings once, from ResourceLoader.DecryptPayloadText. LicenseData writes its
 * eight fields as alternating key and value text, encodes it as UTF-16, encrypts it with Rijndael
 * in CBC mode and returns Base64. TryDecrypt runs the same chain backwards and reads pairs split
 * on '|'. LicenseSettings holds default settings, and its TryVerify splits a length-prefixed
 * buffer before calling VerifyData. The static helpers at the end take object arguments and cast
 * them inside.
 */
using System;
using System.Collections;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.ComponentModel;
using Loader;

namespace Licensing2
{
	internal partial class DecryptingLicenseProvider: LicenseProvider
    {
	    internal class LicenseKeys
    	{
            /// <summary>
            /// The static constructor runs once, before the first use of any member, and fills
            /// every key. If any DecryptPayloadText call throws, each later access to LicenseKeys
            /// throws TypeInitializationException.
            /// </summary>
            static LicenseKeys()
    		{
            	 KeyProductName=ResourceLoader.DecryptPayloadText(24898);
    			 KeyVersion=ResourceLoader.DecryptPayloadText(24948);
    			 KeyMajorVersion=ResourceLoader.DecryptPayloadText(24964);
    			 KeyExpiryTicks=ResourceLoader.DecryptPayloadText(25002);
    			 KeyIssueDate=ResourceLoader.DecryptPayloadText(25034);
    			 KeyCustomer=ResourceLoader.DecryptPayloadText(25072);
    			 KeyEmail=ResourceLoader.DecryptPayloadText(25114);
    			 KeyOrder=ResourceLoader.DecryptPayloadText(25156);
    			 KeyStartDate=ResourceLoader.DecryptPayloadText(25194);
    			 KeyEndDate=ResourceLoader.DecryptPayloadText(25232);
    			 KeyLicenseCount=ResourceLoader.DecryptPayloadText(25278);
    			 KeyLicenseType=ResourceLoader.DecryptPayloadText(25312);
    			 KeyLicenseMode=ResourceLoader.DecryptPayloadText(25374);
    			 KeyMaxDevices=ResourceLoader.DecryptPayloadText(25406);
    			 KeyTrialDays=ResourceLoader.DecryptPayloadText(25432);
    			 KeyNote=ResourceLoader.DecryptPayloadText(25462);
    			 KeyExtra=ResourceLoader.DecryptPayloadText(25486);
    			 KeyRegion=ResourceLoader.DecryptPayloadText(25524);
    			 KeySupport=ResourceLoader.DecryptPayloadText(25556);
    			 KeyUpdates=ResourceLoader.DecryptPayloadText(25598);
    			 KeyFeatureSet=ResourceLoader.DecryptPayloadText(25634);
    			 KeyBuild=ResourceLoader.DecryptPayloadText(25672);
    			 KeyChannel=ResourceLoader.DecryptPayloadText(25706);
    			 KeyPartner=ResourceLoader.DecryptPayloadText(25742);
    			 KeyLicenseCountValue=ResourceLoader.DecryptPayloadText(25770);
    			 KeyLicenseTypeValue=ResourceLoader.DecryptPayloadText(25776);
    			 KeyModeValue=ResourceLoader.DecryptPayloadText(25782);
    			 KeyTrialDaysValue=ResourceLoader.DecryptPayloadText(25788);
    			 KeyMaxDevicesValue=ResourceLoader.DecryptPayloadText(25794);
    			 KeyIssueDateValue=ResourceLoader.DecryptPayloadText(25800);
    			 KeyExpiryDateValue=ResourceLoader.DecryptPayloadText(25806);
    			 KeyNoteValue=ResourceLoader.DecryptPayloadText(25812);
    			 KeyChecksum=ResourceLoader.DecryptPayloadText(25818);
    			 KeyTimestamp=ResourceLoader.DecryptPayloadText(25826);
    		}
			/// <summary>
			/// The fields are not readonly, so code elsewhere can reassign them. The comparisons in
			/// LicenseData would then use the new text.
			/// </summary>
			internal static string KeyProductName;
			internal static string KeyVersion;
			internal static string KeyMajorVersion;
			internal static string KeyExpiryTicks;
			internal static string KeyIssueDate;
			internal static string KeyCustomer;
			internal static string KeyEmail;
			internal static string KeyOrder;
			internal static string KeyStartDate;
			internal static string KeyEndDate;
			internal static string KeyLicenseCount;
			internal static string KeyLicenseType;
			internal static string KeyLicenseMode;
			internal static string KeyMaxDevices;
			internal static string KeyTrialDays;
			internal static string KeyNote;
			internal static string KeyExtra;
			internal static string KeyRegion;
			internal static string KeySupport;
			internal static string KeyUpdates;
			internal static string KeyFeatureSet;
			internal static string KeyBuild;
			internal static string KeyChannel;
			internal static string KeyPartner;
			internal static string KeyLicenseCountValue;
			internal static string KeyLicenseTypeValue;
			internal static string KeyModeValue;
			internal static string KeyTrialDaysValue;
			internal static string KeyMaxDevicesValue;
			internal static string KeyIssueDateValue;
			internal static string KeyExpiryDateValue;
			internal static string KeyNoteValue;
			internal static string KeyChecksum;
			internal static string KeyTimestamp;
			public LicenseKeys()
			{
			}

		}

		/// <summary>
		/// Each instance keeps one license's values. It also keeps the scratch text that Encrypt
		/// builds.
		/// </summary>
		internal class LicenseData
		{
			internal DateTime IssueDate;
			internal DateTime ExpiryDate;
			internal int LicenseCount;
			internal int LicenseType;
			internal int LicenseMode;
			internal ulong MaxDevices;
			internal int TrialDays;
			internal string Note;
			/// <summary>
			/// Encrypt resets this at the start of each call and fills it through AppendField and
			/// AppendValue. Afterwards it holds the Base64 result, not the plain text.
			/// </summary>
			private string serializedText;
			public LicenseData()
			{
				// Both dates start as today's local date with the time at midnight. A decrypted
				// text that lacks the date keys keeps these values.
				IssueDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
				ExpiryDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
				LicenseMode = 1;
				Note = "";
				serializedText = "";
			}

			/// <summary>
			/// c is Base64 ciphertext, e is the key and i is the IV. Rijndael here uses its default
			/// 128-bit block, so the IV must be 16 bytes and the key 16, 24 or 32 bytes. Errors in
			/// Base64 decoding, key size or padding are raised before the try block, so they reach
			/// the caller instead of returning false.
			/// </summary>
			internal bool TryDecrypt(string c, byte[] e, byte[] i)
			{
				byte[] o = Convert.FromBase64String(c);
				RijndaelManaged ae = new RijndaelManaged();
				ae.Mode = CipherMode.CBC;
				ICryptoTransform af = ae.CreateDecryptor(e, i);
				MemoryStream ag = new MemoryStream();
				CryptoStream ah = new CryptoStream(ag, af, CryptoStreamMode.Write);
				ah.Write(o, 0, o.Length);
				ah.FlushFinalBlock();
				byte[] ai = ag.ToArray();
				ag.Close();
				ah.Close();
				// The plain bytes are read as UTF-16, the same encoding Encrypt uses.
				c = Encoding.Unicode.GetString(ai, 0, ai.Length);
				try
				{
					string[] aj = c.Split(new char[]{'|'});
					// Tokens are read as key, value pairs, and an odd trailing token is ignored.
					// For "a|1|b|2|c" there are 5 tokens, so the loop runs twice and "c" is never
					// read. Unknown keys are skipped, and a repeated key keeps its last value.
					for (int ak = 0; ak < aj.Length / 2; ak++)
					{
						if (aj[ak * 2] == LicenseKeys.KeyLicenseCountValue)
						{
							LicenseCount = ParseInt(aj[ak * 2 + 1]);
						}
						else if (aj[ak * 2] == LicenseKeys.KeyLicenseTypeValue)
						{
							LicenseType = ParseInt(aj[ak * 2 + 1]);
						}
						else if (aj[ak * 2] == LicenseKeys.KeyModeValue)
						{
							LicenseMode = ParseInt(aj[ak * 2 + 1]);
						}
						else if (aj[ak * 2] == LicenseKeys.KeyTrialDaysValue)
						{
							TrialDays = ParseInt(aj[ak * 2 + 1]);
						}
						else if (aj[ak * 2] == LicenseKeys.KeyMaxDevicesValue)
						{
							MaxDevices = ParseULong(aj[ak * 2 + 1]);
						}
						else if (aj[ak * 2] == LicenseKeys.KeyIssueDateValue)
						{
							IssueDate = ParseDate(aj[ak * 2 + 1]);
						}
						else if (aj[ak * 2] == LicenseKeys.KeyExpiryDateValue)
						{
							ExpiryDate = ParseDate(aj[ak * 2 + 1]);
						}
						else if (aj[ak * 2] == LicenseKeys.KeyNoteValue)
						{
							Note = aj[ak * 2 + 1];
						}
					}
				}
				catch
				{
					// Fields parsed before the failing token keep their new values, so the object
					// can be partly updated.
					return false;
				}
				return true;
			}

			/// <summary>
			/// The comparison is ordinal and case-sensitive. A null argument returns false.
			/// </summary>
			internal bool IsEnabled(string c)
			{
				if (c == ResourceLoader.DecryptPayloadText(25832))
				{
					return true;
				}
				return false;
			}

			/// <summary>
			/// Convert.ToInt32 returns 0 for null, throws FormatException for non-numeric text and
			/// throws OverflowException outside the int range.
			/// </summary>
			internal int ParseInt(string c)
			{
				return Convert.ToInt32(c);
			}

			internal ulong ParseULong(string c)
			{
				return Convert.ToUInt64(c);
			}

			/// <summary>
			/// The text must have at least 8 characters: 4 digits of year, then 2 of month, then 2
			/// of day. Anything after the eighth character is ignored. Shorter text throws
			/// ArgumentOutOfRangeException, and an impossible month or day also throws.
			/// </summary>
			internal DateTime ParseDate(string c)
			{
				string e = c.Substring(0, 4);
				string i = c.Substring(4, 2);
				string o = c.Substring(6, 2);
				return new DateTime(Convert.ToInt32(e), Convert.ToInt32(i), Convert.ToInt32(o));
			}

			/// <summary>
			/// c is the key and e is the IV, with the same size rules as TryDecrypt. The fields are
			/// written in a fixed order. A null Note makes AppendValue throw, because a null
			/// reference fails every type test there.
			/// </summary>
			internal string Encrypt(byte[] c, byte[] e)
			{
				serializedText = "";
				AppendField(LicenseKeys.KeyLicenseCountValue);
				AppendValue(LicenseCount);
				AppendField(LicenseKeys.KeyLicenseTypeValue);
				AppendValue(LicenseType);
				AppendField(LicenseKeys.KeyModeValue);
				AppendValue(LicenseMode);
				AppendField(LicenseKeys.KeyTrialDaysValue);
				AppendValue(TrialDays);
				AppendField(LicenseKeys.KeyMaxDevicesValue);
				AppendValue(MaxDevices);
				AppendField(LicenseKeys.KeyIssueDateValue);
				AppendValue(IssueDate);
				AppendField(LicenseKeys.KeyExpiryDateValue);
				AppendValue(ExpiryDate);
				AppendField(LicenseKeys.KeyNoteValue);
				AppendValue(Note);
				// UTF-16 bytes keep the Note text exact, whatever characters it has.
				byte[] i = Encoding.Unicode.GetBytes(serializedText);
				RijndaelManaged o = new RijndaelManaged();
				o.Mode = CipherMode.CBC;
				ICryptoTransform ae = o.CreateEncryptor(c, e);
				MemoryStream af = new MemoryStream();
				CryptoStream ag = new CryptoStream(af, ae, CryptoStreamMode.Write);
				ag.Write(i, 0, i.Length);
				ag.FlushFinalBlock();
				byte[] ah = af.ToArray();
				af.Close();
				ag.Close();
				serializedText = Convert.ToBase64String(ah);
				return serializedText;
			}

			/// <summary>
			/// A separator goes in only before the second and later keys, so the text never starts
			/// with a separator.
			/// </summary>
			internal void AppendField(string c)
			{
				if (serializedText.Length > 0)
				{
					serializedText += ResourceLoader.DecryptPayloadText(25838);
				}
				serializedText += c;
			}

			/// <summary>
			/// Every value is preceded by its own separator text, so the text runs key, separator,
			/// value. The type tests work on the boxed value: MaxDevices is ulong, so it takes the
			/// ulong branch and not the int branch.
			/// </summary>
			internal void AppendValue(object c)
			{
				serializedText += ResourceLoader.DecryptPayloadText(25844);
				if (c is int)
				{
					serializedText += ((int)c).ToString();
				}
				else if (c is DateTime)
				{
					// The year, month and day are each formatted with a format string from
					// ResourceLoader and joined with no separator.
					serializedText += ((DateTime)c).Year.ToString(ResourceLoader.DecryptPayloadText(25850)) + ((DateTime)c).Month.ToString(ResourceLoader.DecryptPayloadText(25858)) + ((DateTime)c).Day.ToString(ResourceLoader.DecryptPayloadText(25866));
				}
				else if (c is ulong)
				{
					serializedText += ((ulong)c).ToString();
				}
				else if (c is string)
				{
					serializedText += c.ToString();
				}
				else
				{
					// Any type other than int, DateTime, ulong or string ends the serialization
					// with an exception. serializedText is left partly built.
					throw new Exception(ResourceLoader.DecryptPayloadText(25874));
				}
			}
		}

		private partial class LicenseSettings
		{
			internal string Header;
			internal ArrayList Entries;
			internal bool IsAllowed;
			internal bool CanRun;
			internal bool ShowSplash;
			internal bool AllowOffline;
			internal bool AllowTrial;
			internal string ProductName;
			internal bool AllowExport;
			internal bool AllowPrint;
			internal bool AllowNetwork;
			internal bool ShowBanner;
			internal bool AllowReset;
			internal bool AllowSave;
			internal bool AllowImport;
			internal string Locale;
			internal bool AllowUpdate;
			internal bool AllowTelemetry;
			internal bool AllowPlugins;
			internal string ProductCode;
			internal string LicenseTypeName;
			internal int GraceDays;
			internal int ReminderDays;
			internal bool AllowDebug;
			internal bool AllowLogging;
			internal int ExpiryWarningDays;
			internal bool AllowAnalytics;
			internal DateTime CheckUntil;
			internal bool AllowBackup;
			internal int RetryLimit;
			internal bool AllowSync;
			internal int RetryDelay;
			internal bool AllowRemote;
			internal int TimeoutSeconds;
			internal bool AllowCache;
			internal int CheckInterval;
			internal bool AllowHooks;
			internal bool AllowScripts;
			internal bool AllowMacros;
			internal bool AllowTemplates;
			internal bool AllowPreview;
			internal bool AllowBeta;
			internal bool AllowLegacy;
			internal bool AllowCompat;
			internal bool AllowSharing;
			internal bool AllowMetrics;
			internal bool AllowDiagnostics;
			internal bool AllowCrashReports;
			internal bool AllowAutoStart;
			internal bool AllowTray;
			internal string SupportUrl;
			internal string PurchaseUrl;
			internal string ActivationUrl;
			internal string VerifyUrl;
			internal string RegisterUrl;
			internal string DownloadUrl;
			internal string ContactEmail;
			internal string HelpUrl;
			internal string Comment;
			internal string ExtraText;
			internal Hashtable Properties;
			/// <summary>
			/// Fields not set here keep the language defaults: false for bool, 0 for int and null
			/// for the other strings.
			/// </summary>
			public LicenseSettings()
			{
				Header = "";
				Entries = new ArrayList();
				IsAllowed = true;
				CanRun = true;
				ProductName = "";
				AllowPrint = true;
				AllowReset = true;
				Locale = "";
				AllowUpdate = true;
				ProductCode = ResourceLoader.DecryptPayloadText(25910);
				// Reading this field forces the LicenseKeys static constructor to run if it has
				// not run yet.
				LicenseTypeName = DecryptingLicenseProvider.LicenseKeys.KeyLicenseType;
				GraceDays = 5;
				ExpiryWarningDays = 31;
				// This is one day after the moment of construction, including the time of day, not
				// midnight.
				CheckUntil = DateTime.Now.AddDays(1.0);
				RetryLimit = 20;
				RetryDelay = 10;
				TimeoutSeconds = 60;
				CheckInterval = 1;
				AllowScripts = true;
				AllowMacros = true;
				AllowTemplates = true;
				AllowPreview = true;
				AllowBeta = true;
				AllowLegacy = true;
				AllowCompat = true;
				AllowSharing = true;
				AllowMetrics = true;
				AllowDiagnostics = true;
				AllowCrashReports = true;
				AllowAutoStart = true;
				SupportUrl = ResourceLoader.DecryptPayloadText(25928);
				PurchaseUrl = ResourceLoader.DecryptPayloadText(26240);
				ActivationUrl = ResourceLoader.DecryptPayloadText(26462);
				VerifyUrl = ResourceLoader.DecryptPayloadText(26890);
				RegisterUrl = ResourceLoader.DecryptPayloadText(27160);
				DownloadUrl = ResourceLoader.DecryptPayloadText(27334);
				ContactEmail = ResourceLoader.DecryptPayloadText(27668);
				HelpUrl = ResourceLoader.DecryptPayloadText(27722);
				Comment = "";
				ExtraText = ResourceLoader.DecryptPayloadText(27884);
				Properties = new Hashtable();
			}

			/// <summary>
			/// The buffer must start with a little-endian Int32 length N, then N bytes, then the
			/// rest. Any exception returns false, including a null buffer, a buffer shorter than 4
			/// bytes or a negative N.
			/// </summary>
			internal bool TryVerify(byte[] c)
			{
				try
				{
					MemoryStream e = new MemoryStream(c);
					BinaryReader i = new BinaryReader(e);
					e.Position = 0L;
					byte[] o = i.ReadBytes(i.ReadInt32());
					// The remainder size uses the count actually read. With a 100-byte buffer and
					// N = 64, that is 100 - 4 - 64 = 32 bytes. If N is larger than the data,
					// ReadBytes returns fewer bytes and the remainder is empty.
					byte[] ae = i.ReadBytes((int)(e.Length - 4L - (long)o.Length));
					i.Close();
					// The remainder is passed before the length-prefixed block, and the key comes
					// from LoadKey with text from ResourceLoader.
					if (DecryptingLicenseProvider.VerifyData(DecryptingLicenseProvider.LoadKey(ResourceLoader.DecryptPayloadText(27906)), ae, o))
					{
						return true;
					}
					return false;
				}
				catch
				{
					return false;
				}
			}
		}
		/// <summary>
		/// NoInlining keeps each of these helpers a separate call that the JIT will not merge into
		/// its callers. Passing the wrong type makes the as-cast yield null and the call throw
		/// NullReferenceException.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object MemoryStreamToBytes(object c)
		{
			return (c as MemoryStream).ToArray();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void CloseStream(object c)
		{
			(c as Stream).Close();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object ToBase64Text(object c)
		{
			return Convert.ToBase64String(c as byte[]);
		}

		/// <summary>
		/// These return fixed values and read no state.
		/// </summary>
		internal static bool AlwaysTrue()
		{
			return true;
		}

		internal static bool AlwaysFalse()
		{
			return false;
		}
	}
}
