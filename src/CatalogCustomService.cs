using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml.Linq;
using JaldeMex.Automation.SoMachineBasic.Catalog.EntitiesCatalog;
using JaldeMex.Automation.SoMachineBasic.Catalog.ServicesCatalog;
using JaldeMex.Automation.SoMachineBasic.Catalog.BusinessCatalog.Exceptions;
using JaldeMex.Automation.SoMachineBasic.Entities.Catalog;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.Log;
using JaldeMex.Automation.SoMachineBasic.Services.ProductVersionProviderService;

namespace JaldeMex.Automation.SoMachineBasic.Catalog.BusinessCatalog
{
    /// <summary>
    /// Class responsible for loading custom devices from the catalog.
    /// </summary>
    public class CatalogCustomService : ICatalogCustomService
    {
        #region properties
        /// <summary>
        /// Interface object to send log
        /// </summary>
        private static readonly ILogger Logger = LoggerManager.Get<CatalogCustomService>();
           
        #endregion

                /// <summary>
        /// Load Custom Device corresponding to Input reference
        /// </summary>
        /// <param name="catalogVersion"></param>
        /// <param name="referencePlc"></param>
        /// <returns>Devices</returns>
        public Device LoadCustomDevice(Version catalogVersion, string referencePlc)
        {
            // Stays empty until the path is resolved, so a load failure raised before that reports
            // an empty path.
            string filePath = string.Empty;

            try
            {
                filePath = ReferenceCatalogPath(referencePlc);
                var xmlDoc = XDocument.Load(filePath);

                // Includes must be expanded before the device is built, since the loader reads the
                // merged document.
                xmlDoc.ReplaceXIncludes(BuildType.SoMB, catalogVersion, 25);
                return ProductsLoader.LoadDevice(xmlDoc, catalogVersion);
            }
            catch (Exception exception)
            {
                // A missing catalog folder or a null argument is logged with its message and
                // turned into a null result; a load failure is rethrown with the file path, and
                // every other exception (no matching file, malformed XML) is logged with the
                // reference, also giving null.
                if ((exception is DirectoryNotFoundException) || (exception is ArgumentNullException))
                {
                    Logger.LogError(exception.Message);
                }
                else if (exception is LoadFailedException)
                {
                    // The new exception carries only the file path; the inner exception and its
                    // stack trace are dropped.
                    throw new LoadFailedException(filePath);
                }
                else
                {
                    Logger.LogError(string.Format(CultureInfo.InvariantCulture, "The device {0} could not be loaded", referencePlc), exception);
                }
            }

            return null;
        }

        /// <summary>
        /// Load Value of the property of the plc.
        /// </summary>
        /// <param name="catalogVersion"></param>
        /// <param name="referencePlc"></param>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        public string LoadValue(Version catalogVersion, string referencePlc, DetailFields propertyName)
        {
            // Stays empty when the lookup fails; the failure is logged, since the result alone
            // does not tell it from an empty value.
            string propertyValue = string.Empty;
            string filePath = string.Empty;

            try
            {
                filePath = ReferenceCatalogPath(referencePlc);

                var xmlDoc = XDocument.Load(filePath);
                xmlDoc.ReplaceXIncludes(BuildType.SoMB, catalogVersion, 25);
                Device device = ProductsLoader.LoadDevice(xmlDoc, catalogVersion);
                propertyValue = CatalogHelper.GetDetailFieldValue(device, propertyName);
            }
            catch (Exception exception)
            {
                // Same exception policy as LoadCustomDevice, except that a logged error yields
                // an empty string instead of null.
                if ((exception is DirectoryNotFoundException) || (exception is ArgumentNullException))
                {
                    Logger.LogError(exception.Message);
                }
                else if (exception is LoadFailedException)
                {
                    throw new LoadFailedException(filePath);
                }
                else
                {
                    Logger.LogError(string.Format(CultureInfo.InvariantCulture, "The {0} value of the device {1} could not be loaded", propertyName, referencePlc), exception);
                }
            }

            return propertyValue;
        }

        /// <summary>
        /// Return PLC Reference path
        /// </summary>
        /// <param name="referencePlc"></param>
        /// <returns></returns>
        private static string ReferenceCatalogPath(string referencePlc)
        {
            // Returned unchanged when no file matches, so XDocument.Load then receives an empty
            // path.
            string fileNameWithPath = string.Empty;

            string applicationRootPath = AppDomain.CurrentDomain.BaseDirectory;

            #region reference PLC file
            ICatalogueService catalogueService = CommonServiceLocator.ServiceLocator.Current.GetInstance<ICatalogueService>();

            var devicedescriptions = Path.Combine(applicationRootPath, catalogueService.CatalogResourcesPath, catalogueService.DeviceDescriptionFilePath);

            // Holds one folder today; the loop throws on the first folder that does not exist.
            List<string> dirCustomeDevice = new List<string> { devicedescriptions };

            foreach (string directory in dirCustomeDevice)
            {
                if (Directory.Exists(directory))
                {
                    string referencePlctofind = referencePlc;
                    // Only the part before the first slash is matched, so "A/B" searches for "A";
                    // a null reference throws ArgumentNullException.
                    if (referencePlc.Contains("/"))
                    {
                        referencePlctofind = referencePlc.Split('/')[0];
                    }
                    var files = Directory.EnumerateFiles(directory);
                    foreach (var file in files)
                    {
                        // The file name without extension is the reference, or the reference
                        // followed by "_devdesc" (module and cartridge files).
                        string name = Path.GetFileNameWithoutExtension(file);
                        if (name == referencePlctofind || name == referencePlctofind + "_devdesc")
                        {
                            return file;
                        }
                    }
                }
                else
                {
                    throw new DirectoryNotFoundException(string.Format(CultureInfo.InvariantCulture, "The directory {0} does not exist", directory));
                }
            }

            #endregion

            return fileNameWithPath;
        }
    }
}
