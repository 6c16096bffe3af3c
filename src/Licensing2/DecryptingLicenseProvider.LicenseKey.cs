/*
 * Builds a license key string while holding a shared lock, by hashing strings with MD5 and
 * appending two formatted bytes of each digest. Six flags each pick the source of one segment: the
 * hash of an identifier, or the hash of the key built so far. Each fallback segment therefore
 * depends on all earlier segments. Format strings and separators come from
 * Loader.ResourceLoader.DecryptPayloadText.
 */
using System.ComponentModel;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Windows.Forms;
namespace Licensing2
{
	internal partial class DecryptingLicenseProvider : LicenseProvider
    {        
        /// <summary>
        /// Segments are appended in the order ae, c, e, i, o, af, which is not the parameter order,
        /// so reordering arguments changes the key.
        /// </summary>
        internal static string ComputeLicenseKey(bool c, bool e, bool i, bool o, bool ae, bool af)
		{
			object obj;
			// ResourceLock is shared static state, so concurrent callers build their keys one at a
			// time.
			Monitor.Enter(obj = ResourceLock);
            string Result;
			try
			{
				string text = "";
				// One MD5 instance hashes every segment, and each ComputeHash call takes only its
				// own input.
				MD5CryptoServiceProvider mD5CryptoServiceProvider = new MD5CryptoServiceProvider();
				if (ae)
				{
					// Encoding.Unicode produces UTF-16 little-endian bytes, so the key depends on
					// that encoding. Identifier segments always use digest bytes 3 and 11.
					byte[] array = mD5CryptoServiceProvider.ComputeHash(Encoding.Unicode.GetBytes(GetIdentifier1()));
					text = array[3].ToString(Loader.ResourceLoader.DecryptPayloadText(23168));
					text = text + array[11].ToString(Loader.ResourceLoader.DecryptPayloadText(23176)) + Loader.ResourceLoader.DecryptPayloadText(23184);
				}
				else
				{
					// With ae false, the key starts from fixed text, so later fallback segments
					// hash that text instead of hardware-derived values.
					text = Loader.ResourceLoader.DecryptPayloadText(23190);
				}
				if (c)
				{
					byte[] array2 = mD5CryptoServiceProvider.ComputeHash(Encoding.Unicode.GetBytes(GetIdentifier2()));
					text += array2[3].ToString(Loader.ResourceLoader.DecryptPayloadText(23204));
					text = text + array2[11].ToString(Loader.ResourceLoader.DecryptPayloadText(23212)) + Loader.ResourceLoader.DecryptPayloadText(23220);
				}
				else
				{
					// This fallback hashes the key built so far. If ae and c are both false, this
					// input is the fixed prefix, so the segment never changes.
					byte[] array3 = mD5CryptoServiceProvider.ComputeHash(Encoding.Unicode.GetBytes(text));
					text += array3[6].ToString(Loader.ResourceLoader.DecryptPayloadText(23226));
					text = text + array3[7].ToString(Loader.ResourceLoader.DecryptPayloadText(23234)) + Loader.ResourceLoader.DecryptPayloadText(23242);
				}
				if (e)
				{
					byte[] array4 = mD5CryptoServiceProvider.ComputeHash(Encoding.Unicode.GetBytes(GetIdentifier3()));
					text += array4[3].ToString(Loader.ResourceLoader.DecryptPayloadText(23248));
					text = text + array4[11].ToString(Loader.ResourceLoader.DecryptPayloadText(23256)) + Loader.ResourceLoader.DecryptPayloadText(23264);
				}
				else
				{
					byte[] array5 = mD5CryptoServiceProvider.ComputeHash(Encoding.Unicode.GetBytes(text));
					text += array5[15].ToString(Loader.ResourceLoader.DecryptPayloadText(23270));
					text = text + array5[7].ToString(Loader.ResourceLoader.DecryptPayloadText(23278)) + Loader.ResourceLoader.DecryptPayloadText(23286);
				}
				if (i)
				{
					byte[] array6 = mD5CryptoServiceProvider.ComputeHash(Encoding.Unicode.GetBytes(GetIdentifier4()));
					text += array6[3].ToString(Loader.ResourceLoader.DecryptPayloadText(23292));
					text = text + array6[11].ToString(Loader.ResourceLoader.DecryptPayloadText(23300)) + Loader.ResourceLoader.DecryptPayloadText(23308);
				}
				else
				{
					byte[] array7 = mD5CryptoServiceProvider.ComputeHash(Encoding.Unicode.GetBytes(text));
					text += array7[2].ToString(Loader.ResourceLoader.DecryptPayloadText(23314));
					text = text + array7[14].ToString(Loader.ResourceLoader.DecryptPayloadText(23322)) + Loader.ResourceLoader.DecryptPayloadText(23330);
				}
				if (o)
				{
					byte[] array8 = mD5CryptoServiceProvider.ComputeHash(Encoding.Unicode.GetBytes(GetIdentifier5()));
					text += array8[3].ToString(Loader.ResourceLoader.DecryptPayloadText(23336));
					text = text + array8[11].ToString(Loader.ResourceLoader.DecryptPayloadText(23344)) + Loader.ResourceLoader.DecryptPayloadText(23352);
				}
				else
				{
					byte[] array9 = mD5CryptoServiceProvider.ComputeHash(Encoding.Unicode.GetBytes(text));
					text += array9[1].ToString(Loader.ResourceLoader.DecryptPayloadText(23358));
					text = text + array9[9].ToString(Loader.ResourceLoader.DecryptPayloadText(23366)) + Loader.ResourceLoader.DecryptPayloadText(23374);
				}
				if (af)
				{
					byte[] array10 = mD5CryptoServiceProvider.ComputeHash(Encoding.Unicode.GetBytes(GetIdentifier6()));
					text += array10[3].ToString(Loader.ResourceLoader.DecryptPayloadText(23380));
					text += array10[11].ToString(Loader.ResourceLoader.DecryptPayloadText(23388));
				}
				else
				{
					// The fallback byte pairs differ per segment: (6,7), (15,7), (2,14), (1,9) and
					// (6,8).
					byte[] array11 = mD5CryptoServiceProvider.ComputeHash(Encoding.Unicode.GetBytes(text));
					text += array11[6].ToString(Loader.ResourceLoader.DecryptPayloadText(23396));
					// The final segment gets no trailing separator text, unlike the earlier
					// segments.
					text += array11[8].ToString(Loader.ResourceLoader.DecryptPayloadText(23404));
				}
                Result = text;
			}
			finally
			{
				// Release happens in finally, so a failing hash or identifier lookup still frees
				// the lock.
				Monitor.Exit(obj);
			}
            return Result;
		}
	}
}
