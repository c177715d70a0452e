/*
 * Decides once, in the static constructor, whether the assembly holding PartialTrustAssembly is
 * set up for partial trust, and caches the answer for IsPartiallyTrusted.
 */
using System.Reflection;
using System.Security;

internal static class TrustChecker {
    private static readonly bool isPartiallyTrusted;

    static TrustChecker() {
        isPartiallyTrusted = DetectPartialTrust();
    }

    private static bool DetectPartialTrust() {
        try {
            // Runtimes before major version 4 report false.
            if (global::System.Environment.Version.Major < 4) {
                return false;
            }

            Assembly assembly = typeof(PartialTrustAssembly).Assembly;
            Assembly securityAssembly = typeof(SecurityCriticalAttribute).Assembly;
            bool hasPartialTrustAttribute = false;
            foreach (object attribute in assembly.GetCustomAttributes(false)) {
                if (attribute is AllowPartiallyTrustedCallersAttribute) {
                    hasPartialTrustAttribute = true;
                } else {
                    global::System.Type type = attribute.GetType();
                    // An attribute from SecurityCriticalAttribute's assembly that matches the
                    // looked-up full name, and whose byte property is not 2, ends the scan with
                    // false whatever came before.
                    if (type.Assembly == securityAssembly && StringTable.Get(-371553256).Equals(type.FullName, global::System.StringComparison.Ordinal) && (byte)type.GetProperty(StringTable.Get(-371552275)).GetValue(attribute, null) != 2) {
                        return false;
                    }
                }
            }

            // Otherwise the result is true only if AllowPartiallyTrustedCallersAttribute was seen;
            // any exception also gives false.
            return hasPartialTrustAttribute;
        } catch {
            return false;
        }
    }

    public static bool IsPartiallyTrusted() {
        return isPartiallyTrusted;
    }
}
