/*
 * Answers CLI property and device queries against the device catalog that the service locator
 * provides. Each typed Get...Property method tries its sources in a fixed order and stops at the
 * first hit: values that GetSpecificProperties hard-codes or derives from the catalog device, then
 * the device's custom data under the MemoryManagement node, then under the Configuration node,
 * then the device's ConfigurationStructure dictionary. Text values are parsed as hexadecimal when
 * they contain "0x" and as decimal otherwise. ConvertToType is the one place where derived strings
 * become the caller's type; a parse failure there is logged and yields null, so the caller moves
 * on to the catalog data. LookupDevice and IsValidDeviceType map a numeric type code back to a
 * catalog reference name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Catalog.EntitiesCatalog;
using JaldeMex.Automation.SoMachineBasic.Catalog.ServicesCatalog;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.Log;
using JaldeMex.Automation.SoMachineBasic.Entities.Common;
using CatalogHelper = JaldeMex.Automation.SoMachineBasic.Catalog.BusinessCatalog.CatalogHelper;
using JaldeMex.Automation.SoMachineBasic.Catalog.BusinessCatalog.Exceptions;
using CommonServiceLocator;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects.Enums;

namespace JaldeMex.Automation.SoMachineBasic.Catalog.BusinessCatalog.CLICom
{
    /// <summary>
    /// Catalog Service used by COMMO
    /// </summary>
    public class CliCatalogService : ICliCatalogService
    {
        #region Const

        /// <summary>
        /// Used to improve readability
        /// </summary>
        private const string FieldNamespace = "";

        /// <summary>
        /// Name of Member in Catalog xml where data are stored
        /// </summary>
        private const string Configuration = "Configuration";

        /// <summary>
        /// Memory managment node name in Xml Catalog, store perforamnce vnodes
        /// </summary>
        private const string MemoryManagement = "MemoryManagement";

        /// <summary>
        /// Selects the CPU list in GetEquipIds and LookupDevice, and makes LookupDevice match on
        /// the identification id instead of a custom data node.
        /// </summary>
        private const string PlcString = "PLC";

        private const string ModuleString = "Module";

        private const string OptionString = "Option";

        /// <summary>
        /// Like PlcString, a cartridge is matched in LookupDevice through the second word of its
        /// identification id.
        /// </summary>
        private const string CartridgeString = "Cartridge";
        
        /// <summary>
        /// Used both as the custom data node name for option lookup and as one of the hard-coded
        /// property keys in GetSpecificProperties.
        /// </summary>
        private const string OptionTypeName = "OptionType";

        /// <summary>
        /// Custom data node that LookupDevice reads to get a module's type code.
        /// </summary>
        private const string ModuleTypeName = "CatalogIdCode";

        /// <summary>
        /// Prefix use before hexafaictuce value
        /// </summary>
        private const string HexaPrefix = "0x";

        #endregion

        #region Singleton Instance

        /// <summary>
        ///  Private static member instance
        /// </summary>
        private static ICliCatalogService _cliCatalogService;

        /// <summary>
        /// Singleton instance for CLI
        /// </summary>
        public static ICliCatalogService Instance
        {
            // The instance is created on the first read of Instance, and every later read returns
            // that same object.
            get { return _cliCatalogService ?? (_cliCatalogService = new CliCatalogService()); }
        }
        #endregion

        #region ICliCatalogService Members

        /// <summary>
        /// This methode give us the path of the catalog
        /// </summary>
        /// <param name="catalogPath">refrence use to return the path</param>
        public void GetAbsoluteCatalogPath(ref string catalogPath)
        {
            // return path 
            catalogPath = ServiceLocator.Current.GetInstance<ICatalogueService>().AbsoluteCatalogPath;
        }

        /// <summary>
        /// Fills value with a property as text and returns true when one of the four sources gives
        /// a non-empty result, or a hard-coded one. Returns false with value empty when the
        /// reference is not in the catalog or no source has the property.
        /// </summary>
        public bool GetStringProperty(string reference, string property, ref string value)
        {
            // Reset first, so a false return always leaves value empty rather than holding the
            // caller's old content.
            value = string.Empty;

            // test specific property (structure or customdata)
            var propertyValue = GetSpecificProperties<string>(reference, property, null);
            // GetSpecificProperties returns null when it has no rule for this name, and also when
            // the device is missing and the hard-coded reference does not apply. A hard-coded
            // empty string still counts as found.
            if (propertyValue != null)
            {
                value = propertyValue;
                return true;
            }

            // The catalog is queried again here; GetSpecificProperties did its own lookup for the
            // same reference.
            Device device = ServiceLocator.Current.GetInstance<ICatalogueService>().GetCatalogueItem(reference);

            if (device == null)
            {
                return false;
            }

            object obj = null;
            // MemoryManagement data wins over Configuration data. An entry whose text is empty
            // counts as absent, so the search goes on to the next source.
            obj = CatalogHelper.GetCustomDatas(device.Custom, property ?? string.Empty, MemoryManagement).FirstOrDefault();
            if (obj != null && !string.IsNullOrEmpty(obj.ToString()))
            {
                value = obj.ToString();
                return true;
            }

            // Reached only when MemoryManagement had no usable entry for this property.
            obj = CatalogHelper.GetCustomDatas(device.Custom, property ?? string.Empty, Configuration).FirstOrDefault();
            if (obj != null && string.IsNullOrEmpty(obj.ToString()) == false)
            {
                value = obj.ToString();
                return true;
            }

            string valueConf;
            // The last source is the plain key/value structure of the device. The value is
            // returned as stored, without any parsing.
            if (device.ConfigurationStructure.TryGetValue(property, out valueConf))
            {
                value = valueConf;
                return true;
            }

            // False here means the device exists but none of the sources defines the property.
            return false;
        }

        #region CLSCompliant(false)

        /// <summary>
        /// Same source order as GetStringProperty. The first source that holds the property decides
        /// the result: if its text does not parse as a ushort, the method returns false with value
        /// 0 and does not try the later sources.
        /// </summary>
        [CLSCompliant(false)]
        public bool GetUshortProperty(string reference, string property, ref ushort value)
        {
            // Reset so that every early false return leaves value at 0.
            value = 0;

            // test specific property (structure or customdata)
            var propertyValue = GetSpecificProperties<ushort?>(reference, property, null);
            // A derived value only comes back non-null when ConvertToType parsed it as a ushort.
            // On a parse failure the value is null, so the search falls through to the catalog
            // data.
            if (propertyValue != null)
            {
                value = propertyValue.Value;
                return true;
            }

            Device device = ServiceLocator.Current.GetInstance<ICatalogueService>().GetCatalogueItem(reference);

            if (device == null)
            {
                return false;
            }

            object obj = null;
            // From here the steps match GetStringProperty, but the text is also parsed.
            obj = CatalogHelper.GetCustomDatas(device.Custom, property ?? string.Empty, MemoryManagement).FirstOrDefault();
            if (obj != null && !string.IsNullOrEmpty(obj.ToString()))
            {
                // If value is HEXA prefix clean prefix and parse value
                if(obj.ToString().Contains(HexaPrefix))
                {
                    // Replace removes every "0x" in the text, not only a leading one. For example,
                    // "0x01F4" becomes "01F4", which the hex parse turns into 500.
                    string withoutPrefix = obj.ToString().Replace(HexaPrefix, string.Empty);  

                    // HexNumber allows no sign or prefix. Text above FFFF, such as "0x10000",
                    // fails, so the method returns false with value 0.
                    return ushort.TryParse(withoutPrefix, 
                                            System.Globalization.NumberStyles.HexNumber, 
                                            System.Globalization.CultureInfo.InvariantCulture.NumberFormat, 
                                            out value);
                }

                // Without a format provider this decimal parse uses the current culture, unlike
                // the hex branch, which uses the invariant culture.
                return ushort.TryParse(obj.ToString(), out value);                
            }

            // Configuration custom data gets the same hex-or-decimal treatment as the
            // MemoryManagement entry above.
            obj = CatalogHelper.GetCustomDatas(device.Custom, property ?? string.Empty, Configuration).FirstOrDefault();
            if (obj != null && !string.IsNullOrEmpty(obj.ToString()))
            {
                // If value is HEXA prefix clean prefix and parse value
                if(obj.ToString().Contains(HexaPrefix))
                {
                    string withoutPrefix = obj.ToString().Replace(HexaPrefix, string.Empty);

                    return ushort.TryParse(withoutPrefix, 
                                           System.Globalization.NumberStyles.HexNumber,
                                           System.Globalization.CultureInfo.InvariantCulture.NumberFormat, 
                                           out value);
                }
                
                return ushort.TryParse(obj.ToString(), out value);
            }

            string valueConf;
            // The structure value is parsed here, unlike in GetStringProperty. Text in the
            // dictionary that is not a number gives false.
            if (device.ConfigurationStructure.TryGetValue(property, out valueConf))
            {
                // If value is HEXA prefix clean prefix and parse value
                if(valueConf.Contains(HexaPrefix))
                {
                    string withoutPrefix = valueConf.Replace(HexaPrefix, string.Empty);

                    return ushort.TryParse(withoutPrefix, 
                                           System.Globalization.NumberStyles.HexNumber, 
                                           System.Globalization.CultureInfo.InvariantCulture.NumberFormat, 
                                           out value);
                }
                
                return ushort.TryParse(valueConf, out value);
            }

            // Reached only when the device exists and no source has the property.
            return false;
        }

        #endregion

        /// <summary>
        /// Same source order as the other getters, parsed as a boolean. Only text that
        /// bool.TryParse accepts counts: "true" or "false" in any case, with optional surrounding
        /// spaces. Text such as "1" gives false.
        /// </summary>
        public bool GetBoolProperty(string reference, string property, ref bool value)
        {
            value = false;

            // test specific property (structure or customdata)
            var propertyValue = GetSpecificProperties<bool?>(reference, property, null);
            if (propertyValue != null)
            {
                // Derived booleans such as HasEthernet arrive as "True" or "False" strings and
                // were already converted by ConvertToType.
                value = propertyValue.Value;
                return true;
            }

            Device device = ServiceLocator.Current.GetInstance<ICatalogueService>().GetCatalogueItem(reference);

            if (device == null)
            {
                return false;
            }

            object obj = null;
            obj = CatalogHelper.GetCustomDatas(device.Custom, property ?? string.Empty, MemoryManagement).FirstOrDefault();
            if (obj != null && !string.IsNullOrEmpty(obj.ToString()))
            {
                // A non-empty entry that is not a boolean ends the search with false; the
                // Configuration node and the structure are not tried.
                return bool.TryParse(obj.ToString(), out value);
            }

            obj = CatalogHelper.GetCustomDatas(device.Custom, property ?? string.Empty, Configuration).FirstOrDefault();
            if (obj != null && !string.IsNullOrEmpty(obj.ToString()))
            {
                return bool.TryParse(obj.ToString(), out value);
            }

            string valueConf;
            // The && keeps the parse from running on a missing key, and it returns false both for
            // a missing key and for text that does not parse.
            return device.ConfigurationStructure.TryGetValue(property, out valueConf) && bool.TryParse(valueConf, out value);
        }

        /// <summary>
        /// Same source order and hex-or-decimal parsing as GetUshortProperty, into an int. A hex
        /// parse sets the full 32 bits, so "0xFFFFFFFF" gives -1 rather than failing.
        /// </summary>
        public bool GetIntProperty(string reference, string property, ref int value)
        {
            value = 0;
            // test specific property (structure or customdata)
            var propertyValue = GetSpecificProperties<int?>(reference, property, null);
            // For int, a derived mask such as the PLSPWM or reflex masks comes back here already
            // shifted into place.
            if (propertyValue != null)
            {
                value = propertyValue.Value;
                return true;
            }

            Device device = ServiceLocator.Current.GetInstance<ICatalogueService>().GetCatalogueItem(reference);

            if (device == null)
            {
                return false;
            }

            object obj = null;
            obj = CatalogHelper.GetCustomDatas(device.Custom, property ?? string.Empty, MemoryManagement).FirstOrDefault();
            if (obj != null && !string.IsNullOrEmpty(obj.ToString()))
            {
                // If value is HEXA prefix clean prefix and parse value
                if (obj.ToString().Contains(HexaPrefix))
                {
                    string withoutPrefix = obj.ToString().Replace(HexaPrefix, string.Empty);

                    return int.TryParse(withoutPrefix,
                                        System.Globalization.NumberStyles.HexNumber,
                                        System.Globalization.CultureInfo.InvariantCulture.NumberFormat,
                                        out value);
                }

                // Decimal text may carry a sign here, which the hex branch above does not accept.
                return int.TryParse(obj.ToString(), out value);
            }

            obj = CatalogHelper.GetCustomDatas(device.Custom, property ?? string.Empty, Configuration).FirstOrDefault();
            if (obj != null && !string.IsNullOrEmpty(obj.ToString()))
            {
                // If value is HEXA prefix clean prefix and parse value
                if (obj.ToString().Contains(HexaPrefix))
                {
                    string withoutPrefix = obj.ToString().Replace(HexaPrefix, string.Empty);

                    return int.TryParse(withoutPrefix,
                                           System.Globalization.NumberStyles.HexNumber,
                                           System.Globalization.CultureInfo.InvariantCulture.NumberFormat,
                                           out value);
                }

                return int.TryParse(obj.ToString(), out value);
            }

            string valueConf;
            // Last fallback, with the same hex detection as the custom data sources.
            if (device.ConfigurationStructure.TryGetValue(property, out valueConf))
            {
                // If value is HEXA prefix clean prefix and parse value
                if (valueConf.Contains(HexaPrefix))
                {
                    string withoutPrefix = valueConf.Replace(HexaPrefix, string.Empty);

                    return int.TryParse(withoutPrefix,
                                           System.Globalization.NumberStyles.HexNumber,
                                           System.Globalization.CultureInfo.InvariantCulture.NumberFormat,
                                           out value);
                }

                return int.TryParse(valueConf, out value);
            }

            return false;
        }

        /// <summary>
        /// Fills a uint. Besides the common sources it handles properties of the form
        /// PTO&lt;n&gt;_&lt;field&gt;, which are read from the PTO I/O mapping of the device.
        /// </summary>
        public bool GetUlongProperty(string reference, string property, ref uint value)
        {
            value = 0;
            // test specific property (structure or customdata)
            var propertyValue = GetSpecificProperties<uint?>(reference, property, null);
            // Derived values come first, so a name that GetSpecificProperties knows never reaches
            // the PTO branch.
            if (propertyValue != null)
            {
                value = propertyValue.Value;
                return true;
            }

            Device device = ServiceLocator.Current.GetInstance<ICatalogueService>().GetCatalogueItem(reference);

            if (device == null)
            {
                return false;
            }

            // Only names that start with "PTO" and have exactly one non-empty part after a single
            // "_" with a digit in the first part use the mapping. Other PTO names fall through to
            // the generic catalog lookup below.
            if (property.StartsWith("PTO"))
            {
                // The mapping collection is built fresh from the device on each call; nothing is
                // cached between calls.
                var mappingCollection = new Entities.PLCObjects.PtoIoMappingCollection();
                mappingCollection.Parse(device);

                // Empty parts are dropped, so "PTO1__RefInputMask" still splits into two parts.
                var parameters = property.Split(new string[] { "_" }, StringSplitOptions.RemoveEmptyEntries);

                // For example, "PTO1_RefInputMask" gives parts "PTO1" and "RefInputMask", with the
                // index digits found in "PTO1".
                if (parameters.Count() == 2 && System.Text.RegularExpressions.Regex.IsMatch(parameters[0], @"\d+"))
                {
                    int ptoIndex;
                    // Only the first run of digits counts: "PTO12" gives index 12. The regex check
                    // above ensures at least one digit exists.
                    if (!int.TryParse(System.Text.RegularExpressions.Regex.Match(parameters[0], @"\d+").Value, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out ptoIndex))
                    {
                        throw new InvalidOperationException("Imposible to get the pto index");
                    }
                    // A pattern that is well formed but names an index with no PTO mapping throws
                    // rather than returning false.
                    var mapping = mappingCollection.PtoMappings.FirstOrDefault(pto => pto.Type == PtoTypeEnum.PTO && pto.Index == ptoIndex);
                    if (mapping == null)
                    {
                        throw new InvalidOperationException("Imposible to get the pto mapping");
                    }
                    // The part after the underscore picks which mask of the mapping is returned.
                    var ptoMappingPropertyName = parameters[1];
                    switch(ptoMappingPropertyName)
                    {
                        case "RefInputMask" :
                            value = mapping.RefInputMapping.Mask;
                            break;
                        case "ProbeInputMask" :
                            value = mapping.ProbeInputMapping.Mask;
                            break;
                        case "ZPhaseInputMask" :
                            value = mapping.ZPhaseInputMapping.Mask;
                            break;
                        case "PulseDirOutputMask" :
                            //This control allow to know if the pulse output dir is activated
                            if (mapping.PulseDirectionSecondOutputMapping.Mask != Entities.PLCObjects.PtoIoMappingCollection.NotUsedMask)
                            {
                                // Both direction outputs are in use, so the two masks are added.
                                // For example, masks 1 and 2 give 3.
                                value = (uint)mapping.PulseDirectionFirstOutputMapping.Mask + (uint)mapping.PulseDirectionSecondOutputMapping.Mask;
                                break;
                            }
                            // The second direction output is marked with NotUsedMask, so only the
                            // first mask counts.
                            value = mapping.PulseDirectionFirstOutputMapping.Mask;
                            break;
                        case "CwCcwOutputMask" :
                            // Both clockwise/counter-clockwise masks are always summed, with no
                            // NotUsedMask check.
                            value = (uint)mapping.CwCcwFirstOutputMapping.Mask + (uint)mapping.CwCcwSecondOutputMapping.Mask;
                            break;
                        case "PulseDirFirstOutputMask" :
                            value = mapping.PulseDirectionFirstOutputMapping.Mask;
                            break;
                        case "CwCcwFirstOutputMask" :
                            value = mapping.CwCcwFirstOutputMapping.Mask;
                            break;
                        default:
                            // An unknown field after a valid PTO index throws instead of falling
                            // back to the catalog sources.
                            throw new InvalidOperationException(string.Format("The ptomapping property '{0}' does not exist", ptoMappingPropertyName));
                    }
                    
                    // Every case that does not throw has set value, so this success return is
                    // always right.
                    return true;
                }
                
            }

            // Generic lookup, the same as in GetIntProperty but parsed as uint, so signed text
            // such as "-1" fails.
            object obj = null;
            obj = CatalogHelper.GetCustomDatas(device.Custom, property ?? string.Empty, MemoryManagement).FirstOrDefault();
            if (obj != null && !string.IsNullOrEmpty(obj.ToString()))
            {
                // If value is HEXA prefix clean prefix and parse value
                if (obj.ToString().Contains(HexaPrefix))
                {
                    string withoutPrefix = obj.ToString().Replace(HexaPrefix, string.Empty);

                    return uint.TryParse(withoutPrefix,
                                        System.Globalization.NumberStyles.HexNumber,
                                        System.Globalization.CultureInfo.InvariantCulture.NumberFormat,
                                        out value);
                }

                return uint.TryParse(obj.ToString(), out value);
            }

            obj = CatalogHelper.GetCustomDatas(device.Custom, property ?? string.Empty, Configuration).FirstOrDefault();
            if (obj != null && !string.IsNullOrEmpty(obj.ToString()))
            {
                // If value is HEXA prefix clean prefix and parse value
                if (obj.ToString().Contains(HexaPrefix))
                {
                    string withoutPrefix = obj.ToString().Replace(HexaPrefix, string.Empty);

                    return uint.TryParse(withoutPrefix,
                                           System.Globalization.NumberStyles.HexNumber,
                                           System.Globalization.CultureInfo.InvariantCulture.NumberFormat,
                                           out value);
                }

                return uint.TryParse(obj.ToString(), out value);
            }

            string valueConf;
            if (device.ConfigurationStructure.TryGetValue(property, out valueConf))
            {
                // If value is HEXA prefix clean prefix and parse value
                if (valueConf.Contains(HexaPrefix))
                {
                    string withoutPrefix = valueConf.Replace(HexaPrefix, string.Empty);

                    return uint.TryParse(withoutPrefix,
                                           System.Globalization.NumberStyles.HexNumber,
                                           System.Globalization.CultureInfo.InvariantCulture.NumberFormat,
                                           out value);
                }

                return uint.TryParse(valueConf, out value);
            }

            return false;
        }

        /// <summary>
        /// Fills references with the default display names of all catalog items of the requested
        /// kind. It returns true for every known kind and throws for any other.
        /// </summary>
        public bool GetEquipIds(string equipType, ref string[] references)
        {
            switch (equipType)
            {
                case PlcString:
                {
                    // The array is built from the catalog's CPU list at call time. An empty
                    // catalog list gives an empty array, and the method still returns true.
                    references = (from d in ServiceLocator.Current.GetInstance<ICatalogueService>().GetCatalogueCPUItems()
                                  select d.Informations.Name.Default).ToArray();
                    break;
                }
                case OptionString:
                {
                    references = (from d in ServiceLocator.Current.GetInstance<ICatalogueService>().GetCatalogueOptionItems()
                                  select d.Informations.Name.Default).ToArray();
                    break;
                }
                case CartridgeString:
                {
                    references = (from d in ServiceLocator.Current.GetInstance<ICatalogueService>().GetCatalogueCartridgeItems()
                                  select d.Informations.Name.Default).ToArray();
                    break;
                }
                case ModuleString:
                {
                    references = (from d in ServiceLocator.Current.GetInstance<ICatalogueService>().GetCatalogueModuleItems()
                                  select d.Informations.Name.Default).ToArray();
                    break;
                }
                default :
                {
                    // Kind strings are matched exactly and with case, for example "PLC" but not
                    // "plc".
                    throw new ArgumentOutOfRangeException("equipType");
                }
            }
            return true;
        }

        /// <summary>
        /// Finds the first catalog device of the given kind whose type code equals typeValue and
        /// returns its default name through device. False means no device of that kind matched.
        /// </summary>
        public bool LookupDevice(string equipType, ushort typeValue, ref string device)
        {
            //select equipment type
            IEnumerable<Device> listDevice = null;
            string typeNodeName = string.Empty;
            
            switch (equipType)
            {
                case PlcString:
                {
                    listDevice = ServiceLocator.Current.GetInstance<ICatalogueService>().GetCatalogueCPUItems();
                    // For CPUs this node name has no effect on matching, because IsValidDeviceType
                    // reads the identification id instead.
                    typeNodeName = "PlcType";
                    break;
                }
                case OptionString:
                {
                    listDevice = ServiceLocator.Current.GetInstance<ICatalogueService>().GetCatalogueOptionItems();
                    typeNodeName = OptionTypeName;
                    break;
                }
                case CartridgeString:
                {
                    listDevice = ServiceLocator.Current.GetInstance<ICatalogueService>().GetCatalogueCartridgeItems();
                    typeNodeName = "CartridgeType";
                    break;
                }
                case ModuleString:
                {
                    listDevice = ServiceLocator.Current.GetInstance<ICatalogueService>().GetCatalogueModuleItems();
                    // Modules are matched on the value under the CatalogIdCode node.
                    typeNodeName = ModuleTypeName;
                    break;
                }
                default:
                {
                    throw new ArgumentOutOfRangeException("equipType");
                }
            }

            // select device from catalog
            device = (from d in listDevice
                      where IsValidDeviceType(typeValue, d, typeNodeName, PlcString == equipType || CartridgeString == equipType)
                      select d.Informations.Name.Default).FirstOrDefault();

            // FirstOrDefault yields null when nothing matched. That null is also what the caller
            // sees in device.
            if (device == null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Compares typeValue with the type code of one device. For CPUs and cartridges the code
        /// comes from the identification id; for other devices it comes from custom data or the
        /// configuration structure under typeNodeName.
        /// </summary>
        public bool IsValidDeviceType(ushort typeValue, Device device, string typeNodeName, bool isCpu = false)
        {
            bool isValid = false;

            if (isCpu)
            {
                // The id is expected to have the hex code in its second space-separated word. For
                // example, "XYZ 1F" gives "0x1F", which is 31.
                var refType = device.Identification.Id;
                var refHexa = HexaPrefix;

                if (refType != null && refType.Contains(" "))
                {
                    var splitString = refType.Split(new Char[] { ' ' });
                    if (splitString.Count() > 1)
                    {
                        // Words after the second are ignored. An id with no space leaves just
                        // "0x", which fails to parse below.
                        refHexa += splitString[1];
                    }
                }

                // A parse failure is logged inside ConvertToType and gives null, so the device is
                // treated as not matching.
                uint? typeHexa = ConvertToType<uint?>(refHexa, null);

                // The uint code is compared with the ushort argument by value; a null code never
                // matches.
                isValid = typeHexa.HasValue && typeHexa == typeValue;
            }
            else
            {
                // Configuration custom data is checked first. When it exists, the structure
                // dictionary is not consulted at all.
                var obj = CatalogHelper.GetCustomDatas(device.Custom, typeNodeName ?? string.Empty, Configuration).FirstOrDefault();
                if (obj != null)
                {
                    // Here the text is always parsed as hex, with or without a prefix, so "10"
                    // gives 16.
                    var objString = obj.ToString().Replace(HexaPrefix, string.Empty);
                    ushort optionType;
                    // The TryParse result is ignored. Text that fails leaves optionType at 0,
                    // which then matches a typeValue of 0.
                    ushort.TryParse(objString, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture.NumberFormat, out optionType);
                    isValid = optionType == typeValue;
                }
                else
                {
                    string typeConfigurationStructure;
                    // A missing key leaves isValid false.
                    if (device.ConfigurationStructure.TryGetValue(typeNodeName, out typeConfigurationStructure))
                    {
                        ushort optionType;

                        // If value is HEXA prefix clean prefix and parse value
                        if (typeConfigurationStructure.Contains(HexaPrefix))
                        {
                            string typeConfigurationStructureString = typeConfigurationStructure.Replace(HexaPrefix, string.Empty);
                            // As in the Get...Property methods, hex is used only when the text
                            // contains "0x".
                            ushort.TryParse(typeConfigurationStructureString, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture.NumberFormat, out optionType);
                        }
                        else
                        {
                            // Decimal text here uses the current culture, unlike the hex branch.
                            ushort.TryParse(typeConfigurationStructure, out optionType);
                        }

                        // As above, a failed parse leaves 0, which compares equal to a typeValue
                        // of 0.
                        isValid = optionType == typeValue;
                    }
                }
            }

            return isValid;

        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns the hard-coded or derived value for a property, converted to T, or
        /// nullAlterative when no rule applies. The catalog item is fetched by reference; when it
        /// is missing, only the fixed reference block below can give a result. Name matching works
        /// in two passes: first with digits removed, then with the full name.
        /// </summary>
        private static T GetSpecificProperties<T>(string reference, string propertyName, T nullAlterative)
        {
            T returnedValue = nullAlterative;
            // A null device is allowed here; it only skips the catalog-based switches below.
            Device device = ServiceLocator.Current.GetInstance<ICatalogueService>().GetCatalogueItem(reference);
            string propertyNameWithoutDigit = propertyName;
            // Removing every digit lets one case cover numbered families. For example,
            // "PLSPWM12OutputMask" becomes "PLSPWMOutputMask", and "HSC0Input1Mask" becomes
            // "HSCInputMask", which no case in the first switch matches.
            propertyNameWithoutDigit = propertyNameWithoutDigit.Replace("0", string.Empty);
            propertyNameWithoutDigit = propertyNameWithoutDigit.Replace("1", string.Empty);
            propertyNameWithoutDigit = propertyNameWithoutDigit.Replace("2", string.Empty);
            propertyNameWithoutDigit = propertyNameWithoutDigit.Replace("3", string.Empty);
            propertyNameWithoutDigit = propertyNameWithoutDigit.Replace("4", string.Empty);
            propertyNameWithoutDigit = propertyNameWithoutDigit.Replace("5", string.Empty);
            propertyNameWithoutDigit = propertyNameWithoutDigit.Replace("6", string.Empty);
            propertyNameWithoutDigit = propertyNameWithoutDigit.Replace("7", string.Empty);
            propertyNameWithoutDigit = propertyNameWithoutDigit.Replace("8", string.Empty);
            propertyNameWithoutDigit = propertyNameWithoutDigit.Replace("9", string.Empty);

            #region Special TWDXCPRTC managment

            // This reference gets fixed values even when the catalog has no such device. The
            // device switch below leaves its OptionMask and ConnectorsAvailable as set here.
            if (reference == "TWDXCPRTC")
            {
                // Matched on the name without digits, so numbered forms of these names get the
                // same fixed values.
                switch (propertyNameWithoutDigit)
                {
                    case OptionTypeName:
                        // Converted to the caller's type. For a bool caller the parse fails, is
                        // logged, and gives nullAlterative.
                        returnedValue = ConvertToType<T>("7", nullAlterative);
                        break;
                    case "OptionMask":
                        returnedValue = ConvertToType<T>("0x0004", nullAlterative);
                        break;
                    case "CompatibleConnectors":
                        returnedValue = ConvertToType<T>("0x0030", nullAlterative);
                        break;
                    case "NewPartNumber":
                        returnedValue = ConvertToType<T>(string.Empty, nullAlterative);
                        break;
                    case "ConnectorsAvailable":
                        returnedValue = ConvertToType<T>("0x0000", nullAlterative);
                        break;
                }
            }

            #endregion

            // If avalaible regrep data from structure (not CustomData)
            if (device != null)
            {
                // First pass, on the name without digits. Each case overwrites any value set above
                // for the same name.
                switch (propertyNameWithoutDigit)
                {
                    case "PlcType":

                        // Same id split as in IsValidDeviceType: the second word of the
                        // identification id becomes the hex type code.
                        var refType = device.Identification.Id;
                        var refHexa = HexaPrefix;

                        if (refType != null && refType.Contains(" "))
                        {
                            var splitString = refType.Split(new Char[] { ' ' });
                            if (splitString.Count() > 1)
                            {
                                refHexa += splitString[1];
                            }
                        }

                        // For a string caller the result keeps its "0x" prefix. For numeric
                        // callers it is parsed as hex.
                        returnedValue = ConvertToType<T>(refHexa, nullAlterative);

                        break;
                        
                    case "CartridgeType":
                        // Cartridges take their type code from the identification id in the same
                        // way as CPUs.
                        var refCTType = device.Identification.Id;
                        var refCTHexa = HexaPrefix;

                        if (refCTType != null && refCTType.Contains(" "))
                        {
                            var splitString = refCTType.Split(new Char[] { ' ' });
                            if (splitString.Count() > 1)
                            {
                                refCTHexa += splitString[1];
                            }
                        }

                        returnedValue = ConvertToType<T>(refCTHexa, nullAlterative);

                        break;

                    // A fixed value for every device found in the catalog.
                    case "AcceptedLeftModuleMax":
                        returnedValue = ConvertToType<T>("0", nullAlterative);
                        break;

                    // The when guard keeps the fixed value set earlier for the special reference
                    // instead of overwriting it.
                    case "ConnectorsAvailable" when reference != "TWDXCPRTC":
                        returnedValue = ConvertToType<T>("426", nullAlterative);
                        break;

                    // Same guard as ConnectorsAvailable, so the special reference keeps its
                    // earlier OptionMask.
                    case "OptionMask" when reference != "TWDXCPRTC":
                        returnedValue = ConvertToType<T>("0x0000", nullAlterative);
                        break;

                    // The detail field text is passed to ConvertToType unchanged. Text that does
                    // not parse as T is logged and yields nullAlterative.
                    case "PlsPwmMax":
                        returnedValue = ConvertToType<T>(CatalogHelper.GetDetailFieldValue(device, DetailFields.PulseTrainsOutput), nullAlterative);
                        break;

                    case "FreqGenMax":
                        returnedValue = ConvertToType<T>(CatalogHelper.GetDetailFieldValue(device, DetailFields.PulseTrainsOutputFrequency), nullAlterative);
                        break;

                    // The counts below come from CatalogHelper as ints and are turned back into
                    // invariant strings, so ConvertToType can parse them into whatever numeric or
                    // string type the caller asked for.
                    case "DigitalInputsMax":
                        int totalInput = CatalogHelper.GetDigitalInputsNumber(device);
                        returnedValue = ConvertToType<T>(totalInput.ToString(System.Globalization.CultureInfo.InvariantCulture), nullAlterative);
                        break;

                    case "SerialPortMax":
                        int totalSerialLine = CatalogHelper.GetSerialLineNumber(device);
                        returnedValue = ConvertToType<T>(totalSerialLine.ToString(System.Globalization.CultureInfo.InvariantCulture), nullAlterative);
                        break;

                    case "CartridgesMax":
                        int totalCartridge = CatalogHelper.GetCartridgeSlotNumber(device);
                        returnedValue = ConvertToType<T>(totalCartridge.ToString(System.Globalization.CultureInfo.InvariantCulture), nullAlterative);
                        break;

                    case "HasSecondSerialPort":

                        var serialLineNumber = CatalogHelper.GetSerialLineNumber(device);
                        // True only with two or more serial lines; one or none gives "False".
                        bool hasSerialLine = serialLineNumber > 1;

                        returnedValue = ConvertToType<T>(hasSerialLine.ToString(System.Globalization.CultureInfo.InvariantCulture), nullAlterative);
                        break;

                    case "HasEthernet":
                        // bool.ToString gives "True" or "False", which only the bool? and string
                        // branches of ConvertToType accept.
                        returnedValue = ConvertToType<T>(CatalogHelper.HasEthernet(device).ToString(System.Globalization.CultureInfo.InvariantCulture), nullAlterative);
                        break;

                    // Special inputs report the same number as analog inputs.
                    case "SpecialInputsMax" :
                    case "AnalogInputsMax":
                        var AINumber = CatalogHelper.GetAnalogInputsNumber(device);
                        returnedValue = ConvertToType<T>(AINumber.ToString(System.Globalization.CultureInfo.InvariantCulture), nullAlterative);
                        break;

                    case "DigitalOutputsMax":
                        var doNumber = CatalogHelper.GetDigitalOutputsNumber(device);
                        returnedValue = ConvertToType<T>(doNumber.ToString(System.Globalization.CultureInfo.InvariantCulture), nullAlterative);
                        break;

                    case "SpecialOutputsMax" :
                    // Special outputs likewise reuse the analog output count.
                    case "AnalogOutputsMax":
                        var aoNumber = CatalogHelper.GetAnalogOutputsNumber(device);
                        returnedValue = ConvertToType<T>(aoNumber.ToString(System.Globalization.CultureInfo.InvariantCulture), nullAlterative);
                        break;

                    case "HighSpeedCountersMax":
                        returnedValue = ConvertToType<T>(CatalogHelper.GetHscChannelNumber(device).ToString(System.Globalization.CultureInfo.InvariantCulture), nullAlterative);
                        break;

                    // Fixed at 0 for every device in the catalog, whatever digits the name had.
                    case "PLSPWMInputMask":
                        returnedValue = ConvertToType<T>("0", nullAlterative);
                        break;

                    #region Init value for property PLSPWM0OutputMask to PLSPWM31OutputMask

                    case "PLSPWMOutputMask":

                        // The index is taken from the full name. For example, "PLSPWM12OutputMask"
                        // becomes "12", which gives the mask 1 << 12 = 4096.
                        var pwmIndexString = propertyName.Replace("PLSPWM", string.Empty);
                        pwmIndexString = pwmIndexString.Replace("OutputMask", string.Empty);

                        int pwmIndex;
                        // The TryParse result is ignored. A name whose digits do not parse leaves
                        // the index at 0 and so gives mask 1.
                        int.TryParse(pwmIndexString, out pwmIndex);
                        // C# masks an int shift count to its low five bits, so index 32 would give
                        // 1 again.
                        int pwmMask = 1 << pwmIndex;

                        returnedValue = ConvertToType<T>(pwmMask.ToString(System.Globalization.CultureInfo.InvariantCulture), nullAlterative);

                        break;
                    #endregion
                }

                #region Init value for property HSC0Input1Mask to HSC0Input2Mask

                // Second pass, on the full name with digits. These names differ only in their
                // digits, so the first switch cannot tell them apart. Matches here overwrite the
                // first pass, and names not listed keep whatever the first pass or the fixed block
                // set.
                switch (propertyName)
                {
                    // Fixed masks are the same for every catalog device. For example, "0x0040"
                    // parses as 64 for a numeric caller.
                    case "HSC0Input1Mask" :
                        //Input = I0.0
                        returnedValue = ConvertToType<T>("0x0001", nullAlterative);
                        break;

                    case "HSC0Input2Mask" :
                        //Input = I0.1
                        returnedValue = ConvertToType<T>("0x0002", nullAlterative);
                        break;
                    case "HSC1Input1Mask" :
                        returnedValue = ConvertToType<T>("0x0040", nullAlterative);
                        break;

                    case "HSC1Input2Mask" :
                        returnedValue = ConvertToType<T>("0x0080", nullAlterative);
                        break;

                    case "HSC2Input1Mask" :
                        //Input = I0.1
                        returnedValue = ConvertToType<T>("0x0002", nullAlterative);
                        break;

                    case "HSC2Input2Mask" :
                        returnedValue = ConvertToType<T>("0x0000", nullAlterative);
                        break;

                    case "HSC3Input1Mask" :
                        returnedValue = ConvertToType<T>("0x0080", nullAlterative);
                        break;

                    case "HSC3Input2Mask" :
                        returnedValue = ConvertToType<T>("0x0000", nullAlterative);
                        break;
                    
                    case "HSC0OutputMask" :
                        returnedValue = ConvertToType<T>("0x0000", nullAlterative);
                        break;

                    case "HSC1OutputMask" :
                        returnedValue = ConvertToType<T>("0x0000", nullAlterative);
                        break;

                    case "HSC2OutputMask" :
                        returnedValue = ConvertToType<T>("0x0000", nullAlterative);
                        break;

                    case "HSC3OutputMask" :
                        returnedValue = ConvertToType<T>("0x0000", nullAlterative);
                        break;

                    #endregion

                    #region Init value for property HSC0PresetInputMask to HSC3CaptureInputMask

                    // Preset and capture masks are fixed per counter index. Counters 2 and 3 get 0
                    // for both.
                    case "HSC0PresetInputMask" :
                        returnedValue = ConvertToType<T>("0x0004", nullAlterative);
                        break;

                    case "HSC1PresetInputMask" :
                        returnedValue = ConvertToType<T>("0x0020", nullAlterative);
                        break;

                    case "HSC2PresetInputMask" :
                        returnedValue = ConvertToType<T>("0x0000", nullAlterative);
                        break;

                    case "HSC3PresetInputMask" :
                        returnedValue = ConvertToType<T>("0x0000", nullAlterative);
                        break;

                    case "HSC0CaptureInputMask" :
                        returnedValue = ConvertToType<T>("0x0008", nullAlterative);
                        break;

                    case "HSC1CaptureInputMask" :
                        returnedValue = ConvertToType<T>("0x0010", nullAlterative);
                        break;

                    case "HSC2CaptureInputMask" :
                        returnedValue = ConvertToType<T>("0x0000", nullAlterative);
                        break;

                    case "HSC3CaptureInputMask" :
                        returnedValue = ConvertToType<T>("0x0000", nullAlterative);
                        break;
                    #endregion

                    #region HSC reflex parameter init
                    // Reflex masks come from the device's HSC mapping rather than fixed values.
                    // The arguments are the counter index and the reflex output index taken from
                    // the name.
                    case "HSC0RFX0Mask" :
                        returnedValue = GetReflexOutputProperty<T>(device, 0, 0, nullAlterative);
                        break;

                    case "HSC0RFX1Mask" :
                        returnedValue = GetReflexOutputProperty<T>(device, 0, 1, nullAlterative);
                        break;
                    case "HSC1RFX0Mask" :
                        returnedValue = GetReflexOutputProperty<T>(device, 1, 0, nullAlterative);
                        break;

                    case "HSC1RFX1Mask" :
                        returnedValue = GetReflexOutputProperty<T>(device, 1, 1, nullAlterative);
                        break;

                    case "HSC2RFX0Mask" :
                        returnedValue = GetReflexOutputProperty<T>(device, 2, 0, nullAlterative);
                        break;

                    case "HSC2RFX1Mask" :
                        returnedValue = GetReflexOutputProperty<T>(device, 2, 1, nullAlterative);
                        break;
                        
                    case "HSC3RFX0Mask" :
                        returnedValue = GetReflexOutputProperty<T>(device, 3, 0, nullAlterative);
                        break;
                    case "HSC3RFX1Mask" :
                        returnedValue = GetReflexOutputProperty<T>(device, 3, 1, nullAlterative);
                        break;
                    #endregion

                    #region Init value for property FC0InputMask to FC3OutputMask
                    // Fixed input masks, one per index, for every device found in the catalog.
                    case "FC0InputMask" :
                        returnedValue = ConvertToType<T>("0x0004", nullAlterative);
                        break;
                    case "FC1InputMask" :
                        returnedValue = ConvertToType<T>("0x0008", nullAlterative);
                        break;
                    case "FC2InputMask" :
                        returnedValue = ConvertToType<T>("0x0010", nullAlterative);
                        break;
                    case "FC3InputMask" :
                        returnedValue = ConvertToType<T>("0x0020", nullAlterative);
                        break;
                    case "FC0OutputMask" :
                        returnedValue = ConvertToType<T>("0x0000", nullAlterative);
                        break;
                    
                    case "FC1OutputMask" :
                        returnedValue = ConvertToType<T>("0x0000", nullAlterative);
                        break;
                    
                    case "FC2OutputMask" :
                        returnedValue = ConvertToType<T>("0x0000", nullAlterative);
                        break;
                    
                    case "FC3OutputMask" :
                        returnedValue = ConvertToType<T>("0x0000", nullAlterative);
                        break;
                    #endregion

                    #region Communication Port
                        #region Serial Port
                        // Serial port connected to a TWD X 85
                        case "PortPartialPartNumber0x0001":
                            // These names contain "0x" and digits, so only this exact full-name
                            // switch can match them; a string caller receives the text as is.
                            returnedValue = ConvertToType<T>("TWDNOZ232D", nullAlterative);
                            break;
                        case "PortPartialPartNumber0x0003":
                            returnedValue = ConvertToType<T>("TWDNOZ485-", nullAlterative);
                            break;

                        // Serial port connected to a TWD NANO
                        case "PortPartialPartNumber0x0021":
                            returnedValue = ConvertToType<T>("TWDNAC232D", nullAlterative);
                            break;
                        case "PortPartialPartNumber0x0023":
                            returnedValue = ConvertToType<T>("TWDNAC485-", nullAlterative);
                            break;
                        #endregion

                        #region Ethernet Port
                        // Ethernet port
                        case "PortPartialPartNumber0x0101":
                            returnedValue = ConvertToType<T>("TWDNAC232D", nullAlterative);
                            break;
                        case "PortPartialPartNumber0x0103":
                            returnedValue = ConvertToType<T>("TWDNAC485-", nullAlterative);
                            break;
                        #endregion
                    #endregion
                }
            }
            // nullAlterative comes back when no case matched, when the device was missing and the
            // reference was not the special one, or when a conversion failed.
            return returnedValue;
        }

        /// <summary>
        /// Returns a one-bit mask for the output mapped to reflex output reflexOutputIndex of
        /// counter hscIndex. Returns 0x0000 when no mapping exists.
        /// </summary>
        private static T GetReflexOutputProperty<T>(Device device, int hscIndex, int reflexOutputIndex, T nullAlterative)
        {
            // A null result means the device has no output mapped to this counter and reflex
            // output.
            var outputIndex = CatalogHelper.GetHscReflexOutputMapping(device, hscIndex, reflexOutputIndex);
            
            if (!outputIndex.HasValue)
            {
                return ConvertToType<T>("0x0000", nullAlterative);
            }
            
            // For example, output index 5 gives mask 32.
            var mask = 1 << outputIndex.Value;

            // Going through ConvertToType lets one mask serve int, uint, ushort, ulong and string
            // callers; a bool caller gets nullAlterative.
            return ConvertToType<T>(mask.ToString(), nullAlterative);

        }

        /// <summary>
        /// Convert an entry string to an type ( type is given by nullAlterative type)
        /// </summary>
        /// <typeparam name="T">Different type possible : int, ushort, string, uint</typeparam>
        /// <param name="s">String to convert</param>
        /// <param name="nullAlterative">Return value if conversion impossible/null</param>
        /// <exception cref="ParseCustomException">Thow this custom exception if conversion impossbile</exception>
        /// <returns>Return the convertion del <param name="s">string</param> in <typeparamref name="T"></typeparamref></returns>
        private static T ConvertToType<T>(string s, T nullAlterative)
        {
            // Starts as the fallback, so any T not handled below, or any failed parse, returns
            // nullAlterative.
            T returnedValue = nullAlterative;
            // The log is fetched on each call and only written when a parse fails.
            ILogger logger = LoggerManager.Get("Gateway");

            try
            {
                // Branches on the exact nullable type the caller passed as T. For example, T =
                // int?, and not int, reaches this branch.
                if (typeof(T) == typeof(int?))
                {
                    int intVal;
                    var value = s;
                    var style = System.Globalization.NumberStyles.Integer;
                    // Hex is chosen when "0x" appears anywhere in the text; all occurrences are
                    // then removed.
                    if(s.Contains(HexaPrefix))
                    {
                        value = value.Replace(HexaPrefix,string.Empty);
                        style = System.Globalization.NumberStyles.HexNumber;
                    }

                    // Both branches parse with the invariant culture. For example, "0x0040"
                    // becomes 64 and "426" becomes 426.
                    if (Int32.TryParse(value, style, System.Globalization.CultureInfo.InvariantCulture.NumberFormat, out intVal))
                    {
                        // The boxed int unboxes directly to int? through the T cast.
                        returnedValue = (T)Convert.ChangeType(intVal, typeof(int), System.Globalization.CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        // Throwing here only sends control to the catch below, which logs and
                        // keeps nullAlterative.
                        throw new ParseCustomException();
                    }
                }
                else if (typeof(T) == typeof(uint?))
                {
                    uint uintVal;
                    var value = s;
                    var style = System.Globalization.NumberStyles.Integer;
                    if(s.Contains(HexaPrefix))
                    {
                        value = value.Replace(HexaPrefix,string.Empty);
                        style = System.Globalization.NumberStyles.HexNumber;
                    }

                    if (UInt32.TryParse(value, style, System.Globalization.CultureInfo.InvariantCulture.NumberFormat, out uintVal))
                    {
                        returnedValue = (T)Convert.ChangeType(uintVal, typeof(uint), System.Globalization.CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        throw new ParseCustomException(value);
                    }
                }
                else if (typeof(T) == typeof(string))
                {
                    // Strings pass through unchanged, including any "0x" prefix and the empty
                    // string.
                    returnedValue = (T)Convert.ChangeType(s, typeof(string), System.Globalization.CultureInfo.InvariantCulture);
                }
                else if (typeof(T) == typeof(ulong?))
                {
                    ulong longVal;
                    var value = s;
                    var style = System.Globalization.NumberStyles.Integer;
                    if(s.Contains(HexaPrefix))
                    {
                        value = value.Replace(HexaPrefix,string.Empty);
                        style = System.Globalization.NumberStyles.HexNumber;
                    }

                    // Same hex-or-decimal rule, with the ulong range.
                    if (UInt64.TryParse(value, style, System.Globalization.CultureInfo.InvariantCulture.NumberFormat, out longVal))
                    {
                        returnedValue = (T)Convert.ChangeType(longVal, typeof(ulong), System.Globalization.CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        throw new ParseCustomException(value);
                    }
                }
                else if (typeof(T) == typeof(bool?))
                {
                    bool boolVal;
                    if (Boolean.TryParse(s, out boolVal))
                    {
                        // The original text is converted again instead of using boolVal; this
                        // gives the same result, because the text already parsed.
                        returnedValue = (T)Convert.ChangeType(s, typeof(bool), System.Globalization.CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        throw new ParseCustomException(s);
                    }
                }
                else if (typeof(T) == typeof(ushort?))
                {
                    ushort shortVal;
                    var value = s;
                    var style = System.Globalization.NumberStyles.Integer;
                    if(s.Contains(HexaPrefix))
                    {
                        value = value.Replace(HexaPrefix,string.Empty);
                        style = System.Globalization.NumberStyles.HexNumber;
                    }

                    // Values above 65535 fail, for example "70000", and return nullAlterative
                    // after logging.
                    if (UInt16.TryParse(value, style, System.Globalization.CultureInfo.InvariantCulture.NumberFormat, out shortVal))
                    {
                        returnedValue = (T)Convert.ChangeType(shortVal, typeof(ushort), System.Globalization.CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        throw new ParseCustomException(value);
                    }
                }
            }
            catch (ParseCustomException pEx)
            {
                // Only ParseCustomException is handled here; any other exception from the code
                // above reaches the caller.
                logger.LogError("Unexpected parse exception encountered", pEx);
            }

            // Either the converted value or, after a logged failure or for an unhandled T,
            // nullAlterative.
            return returnedValue;
        }
        #endregion

    }
}
