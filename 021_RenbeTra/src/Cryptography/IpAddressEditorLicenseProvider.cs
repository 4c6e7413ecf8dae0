using System;
using System.ComponentModel;

namespace Cryptography
{
    /// <summary>
    /// Licence provider named by the LicenseProvider attributes of the DateTimePicker and the IpAddressEditor.
    /// A licence could only be granted against a licence key checked with verification data that this library
    /// does not hold, so no key is accepted: every request made through the LicenseManager is refused.
    /// </summary>
    internal class IpAddressEditorLicenseProvider : LicenseProvider
    {
        public IpAddressEditorLicenseProvider()
        {
        }

        public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
        {
            if (allowExceptions)
            {
                throw new LicenseException(type, instance, "No valid licence was found for " + type.FullName + ".");
            }

            return null;
        }
    }
}
