/*
 * Points CommonServiceLocator at one shared CatalogueService, then maps the first argument and the
 * argument count onto one catalog call and prints its text. When no command matches, Run returns
 * null, and Main prints that as the usage line with exit code 1. Any exception is printed as its
 * type name and message, also with exit code 1.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using CommonServiceLocator;
using JaldeMex.Automation.SoMachineBasic.Catalog.BusinessCatalog;
using JaldeMex.Automation.SoMachineBasic.Catalog.BusinessCatalog.CLICom;
using JaldeMex.Automation.SoMachineBasic.Catalog.EntitiesCatalog;

namespace JaldeMex.Automation.SoMachineBasic.Catalog.Example
{
    /// <summary>
    /// A caller of the catalog: registers the catalogue service with the service locator, then runs one call.
    /// </summary>
    public static class Program
    {
        private const string NotFound = "not found";
        /// <summary>
        /// One version goes both to the shared catalogue and to each CatalogCustomService load, so
        /// both paths filter includes and devices by MinVersion against 1.0.
        /// </summary>
        private static readonly Version CatalogVersion = new Version(1, 0);

        /// <summary>
        /// Static, so the device list it loads on first use is read once and reused for the whole
        /// run.
        /// </summary>
        private static readonly CatalogueService Catalogue = new CatalogueService(CatalogVersion);

        public static int Main(string[] args)
        {
            // Set before Run, so any resolution through ServiceLocator during the call gets
            // Catalogue.
            ServiceLocator.SetLocatorProvider(() => new CatalogLocator());
            try
            {
                string result = Run(args);
                Console.WriteLine(result ?? "usage: path | ids KIND | lookup KIND CODE | string|ushort|int|uint|bool REFERENCE PROPERTY | device REFERENCE | value REFERENCE FIELD");
                // An answer such as "not found" is still a result, so it exits with 0; only an
                // unmatched command gives 1.
                return result == null ? 1 : 0;
            }
            catch (Exception exception)
            {
                Console.WriteLine("{0}: {1}", exception.GetType().Name, exception.Message);
                return 1;
            }
        }

        private static string Run(string[] args)
        {
            var cli = CliCatalogService.Instance;
            string text = null;
            string[] ids = null;
            // Each ref local needs a value before it is passed; these defaults show only if a call
            // leaves them unchanged.
            ushort ushortValue = 0;
            int intValue = 0;
            uint uintValue = 0;
            bool boolValue = false;

            // The key is the command plus the total argument count, so "lookup PLC 0x2C2" gives
            // "lookup 3"; with no arguments it is " 0", which matches no case.
            switch (string.Join(" ", args.Length > 0 ? args[0] : string.Empty, args.Length))
            {
                case "path 1": cli.GetAbsoluteCatalogPath(ref text); return text;
                case "ids 2": cli.GetEquipIds(args[1], ref ids); return string.Join(", ", ids);
                case "lookup 3": return cli.LookupDevice(args[1], ParseCode(args[2]), ref text) ? text : NotFound;
                case "string 3": return cli.GetStringProperty(args[1], args[2], ref text) ? text : NotFound;
                case "ushort 3": return cli.GetUshortProperty(args[1], args[2], ref ushortValue) ? ushortValue.ToString(CultureInfo.InvariantCulture) : NotFound;
                case "int 3": return cli.GetIntProperty(args[1], args[2], ref intValue) ? intValue.ToString(CultureInfo.InvariantCulture) : NotFound;
                case "uint 3": return cli.GetUlongProperty(args[1], args[2], ref uintValue) ? uintValue.ToString(CultureInfo.InvariantCulture) : NotFound;
                case "bool 3": return cli.GetBoolProperty(args[1], args[2], ref boolValue) ? boolValue.ToString() : NotFound;
                case "device 2":
                    Device device = new CatalogCustomService().LoadCustomDevice(CatalogVersion, args[1]);
                    return device == null ? NotFound : string.Format(CultureInfo.InvariantCulture, "{0}, Id {1}, {2}", device.Informations.Name.Default, device.Identification.Id, device.Kind);
                // Enum.Parse is case-sensitive here and throws ArgumentException for a name
                // outside DetailFields, which Main reports.
                case "value 3": return new CatalogCustomService().LoadValue(CatalogVersion, args[1], (DetailFields)Enum.Parse(typeof(DetailFields), args[2]));
                default: return null;
            }
        }

        // A type code in decimal, or in hex with 0x.
        private static ushort ParseCode(string code)
        {
            // StartsWith ignores case, so "0X2C2" is read as hex too, giving 706; a value above
            // 65535 throws OverflowException.
            return code.StartsWith("0x", StringComparison.OrdinalIgnoreCase)
                ? ushort.Parse(code.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture)
                : ushort.Parse(code, CultureInfo.InvariantCulture);
        }

        private sealed class CatalogLocator : ServiceLocatorImplBase
        {
            /// <summary>
            /// Every service type and key resolves to the same Catalogue instance.
            /// </summary>
            protected override object DoGetInstance(Type serviceType, string key) { return Catalogue; }
            protected override IEnumerable<object> DoGetAllInstances(Type serviceType) { return new object[] { Catalogue }; }
        }
    }
}
