/*
 * Reads a serial numbers XML file into product objects, keeping only the products that list at
 * least one serial number. Each failure (missing file, deserialization error, null result or no
 * usable products) lands in one catch, which shows an error box when asked and then returns the
 * list built so far.
 */
#region Using

using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using LicenseWizard.Model.XmlPattern.SerialNumbers;
using LicenseWizard.Properties;
using System.Windows;
using System.Linq;
#endregion

namespace LicenseWizard.Model.Engine
{
#region SerialNumbersFileEngine

    static class SerialNumbersFileEngine
    {
        #region Members
        #endregion

        #region Methods

		public static IEnumerable<GVDProduct> LoadFromFile(string snFileRoute, bool showMessage)
		{
			List<GVDProduct> returnProducts = new List<GVDProduct>();
			try
			{
				if (!File.Exists(snFileRoute))
				{
					throw new Exception();
				}
				XmlReader reader = XmlReader.Create(snFileRoute);
				XmlSerializer spin = new XmlSerializer(typeof(XmlSerialNumbersFile));
				XmlSerialNumbersFile file = spin.Deserialize(reader) as XmlSerialNumbersFile;
				reader.Close();

				if (file == null)
				{
					throw new Exception();
				}
				// Products with no serial numbers are dropped here, so a file whose products all
				// lack them leaves the list empty and hits the throw below.
				returnProducts.AddRange((from xmlProd in file.Products
										where xmlProd.SerialNumbers.Any()
				select new GVDProduct(xmlProd.Name, xmlProd.Number, xmlProd.SerialNumbers, xmlProd.IsDemo)));
				if (!returnProducts.Any())
				{
					throw new Exception();
				}

			}
			catch (Exception)
			{
				if (showMessage)
				{
					// The file path is the format argument of the resource message.
					MessageBox.Show(string.Format(Resources.IDS_VIEW_PAGE_DONGLE_GENERAL_FIELDS_GVD_WRONG_GSP, snFileRoute), Resources.IDS_ER_ERROR, MessageBoxButton.OK, MessageBoxImage.Hand);
				}
			}
			return returnProducts;
		}

		#endregion
	}

    #endregion
}
