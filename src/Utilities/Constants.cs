/*
 * Compile-time values: the XML namespace used by the serialized contracts, a table name prefix,
 * per-request and total row limits, the API version and a help address.
 */
namespace GarroLix.Utilities
{
    internal static class Constants
    {
        public const string XmlNameSpace = "http://schemas.ixriren.com/roseaddin/v1.0";
        public const string DataTablePrefix = "ROSEXLS_";
        public const int RowCountPerRequest = 1000;
        public const int MaxDataRowCount = 30000;
        public const string CurrentApiVersion = "2.0";

        public const string HelpUrl = "https://helpcenter.vendor.example/?helptopicid=1709580585&prod=payroll";
    }
}
