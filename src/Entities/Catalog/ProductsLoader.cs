/*
 * Turns a device description XML document into a Device after its xi:include elements have been
 * expanded in place, as CatalogueService does by calling ReplaceXIncludes before LoadDevice. Both
 * steps apply the same MinVersion rule: a device root above the catalog version is rejected with
 * LoadFailedException, while an include above it is dropped. Only Details attributes named like a
 * DetailFields member are kept.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using JaldeMex.Automation.SoMachineBasic.Catalog.BusinessCatalog.Exceptions;
using JaldeMex.Automation.SoMachineBasic.Catalog.EntitiesCatalog;
using JaldeMex.Automation.SoMachineBasic.Entities.Common;
using JaldeMex.Automation.SoMachineBasic.Services.ProductVersionProviderService;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Catalog
{
    /// <summary>
    /// Builds catalog devices from their description documents.
    /// </summary>
    public static class ProductsLoader
    {
        /// <summary>
        /// Includes are matched by this namespace URI, not by the xi prefix, so an unqualified
        /// include element is left as it is.
        /// </summary>
        private static readonly XNamespace XInclude = "http://www.w3.org/2001/XInclude";

        /// <summary>
        /// Builds the device that the document describes.
        /// </summary>
        /// <exception cref="LoadFailedException">The root is not a Device, or it needs a newer catalog version.</exception>
        public static Device LoadDevice(XDocument document, Version catalogVersion)
        {
            XElement root = document.Root;

            if (root == null || root.Name.LocalName != "Device")
            {
                throw new LoadFailedException("The document is not a device description");
            }

            if (IsAboveVersion(root, catalogVersion))
            {
                throw new LoadFailedException(string.Format(CultureInfo.InvariantCulture, "The device needs catalog version {0}", root.Attribute("MinVersion").Value));
            }

            // A missing Kind, Id or Name reads as null through the string casts. Custom falls back
            // to an empty element so readers can query it. A repeated child name under
            // ConfigurationStructure makes ToDictionary throw ArgumentException.
            var device = new Device
            {
                Kind = (string)root.Attribute("Kind"),
                Identification = new DeviceIdentification { Id = (string)root.Elements("Identification").Elements("Id").FirstOrDefault() },
                Informations = new DeviceInformations { Name = new LocalizedString { Default = (string)root.Elements("Informations").Elements("Name").FirstOrDefault() } },
                Details = new Dictionary<DetailFields, string>(),
                Custom = root.Element("Custom") ?? new XElement("Custom"),
                ConfigurationStructure = root.Elements("ConfigurationStructure").Elements().ToDictionary(e => e.Name.LocalName, e => e.Value)
            };

            // Attributes of every Details element are merged, so a later one overwrites an earlier
            // field of the same name.
            foreach (XAttribute attribute in root.Elements("Details").Attributes())
            {
                DetailFields field;
                if (Enum.TryParse(attribute.Name.LocalName, out field))
                {
                    device.Details[field] = attribute.Value;
                }
            }

            return device;
        }

        /// <summary>
        /// Replaces each xi:include element by the root of the file that its href names, relative to
        /// the application folder, expanding that file's own includes in turn. An include for another
        /// build type, or above the catalog version, is removed instead.
        /// </summary>
        /// <exception cref="LoadFailedException">An include is nested deeper than maxSubIncludeCount.</exception>
        public static void ReplaceXIncludes(this XDocument document, BuildType buildType, Version catalogVersion, int maxSubIncludeCount)
        {
            ReplaceXIncludes(document.Root, buildType, catalogVersion, maxSubIncludeCount);
        }

        private static void ReplaceXIncludes(XElement element, BuildType buildType, Version catalogVersion, int maxSubIncludeCount)
        {
            // The list is a snapshot because the loop removes and replaces nodes; content inserted
            // by an include was already expanded and is not visited again.
            foreach (XElement include in element.Descendants(XInclude + "include").ToList())
            {
                var includeBuildType = (string)include.Attribute("BuildType");
                // An include without BuildType applies to every build; with catalog 1.0,
                // BuildType='Other' or MinVersion='2.0' removes it.
                if ((includeBuildType != null && includeBuildType != buildType.ToString()) || IsAboveVersion(include, catalogVersion))
                {
                    include.Remove();
                    continue;
                }

                var href = (string)include.Attribute("href");
                // Checked only for kept includes, so dropped ones never count; a file that
                // includes itself recurses until the count reaches 0 and throws.
                if (maxSubIncludeCount <= 0)
                {
                    throw new LoadFailedException(string.Format(CultureInfo.InvariantCulture, "The include of {0} is nested too deep", href));
                }

                // href is resolved against the application folder, not against the including
                // file's folder.
                XElement included = XDocument.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, href)).Root;
                ReplaceXIncludes(included, buildType, catalogVersion, maxSubIncludeCount - 1);
                include.ReplaceWith(included);
            }
        }

        private static bool IsAboveVersion(XElement element, Version catalogVersion)
        {
            var minVersion = (string)element.Attribute("MinVersion");

            // Version treats missing parts as lower, so MinVersion "1.0.0" is above catalog 1.0
            // while "1.0" is not; a malformed value makes Version.Parse throw.
            return minVersion != null && Version.Parse(minVersion) > catalogVersion;
        }
    }
}
