/*
 * Defines two security kinds, with the bit values one and two.
 */
using System.Xml.XPath;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace FennoRix.Security
{
    internal enum AASecurityType
    {
        AAIntelliLock = 0x01,
        AACryptoLicense = 0x02
    }
}
