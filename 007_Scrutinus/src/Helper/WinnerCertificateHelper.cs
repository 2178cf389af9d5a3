/*
 * Loads the stored winner certificate definitions. A Certificates.bin file in the TPS.net folder
 * under the user's documents folder is used when it exists; otherwise the Base64 application
 * setting is used. The bytes are deserialized into a collection of definitions, and their element
 * fonts are rebuilt.
 */
using Scrutinus.Properties;
using Scrutinus.Dialogs.DialogViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace Scrutinus.Helper
{
    public static class WinnerCertificateHelper
    {
        public static IEnumerable<WinnerCertificateDefinition> GetWinnerCertificates()
        {
            byte[] appSettingByteArray;


            if (File.Exists(Environment.GetFolderPath(Environment.SpecialFolder.Personal) +
                            "\\TPS.net\\Certificates.bin"))
            {
                appSettingByteArray =
                    File.ReadAllBytes(Environment.GetFolderPath(Environment.SpecialFolder.Personal) +
                                      "\\TPS.net\\Certificates.bin");
            }
            else
            {

                appSettingByteArray = Convert.FromBase64String(Settings.Default.WinnerCertificateDefinitions);
            }


            IEnumerable<WinnerCertificateDefinition> certificates;

            // An empty file or an empty setting yields an empty list instead of being
            // deserialized.
            if (appSettingByteArray.Length == 0)
            {
                certificates = new List<WinnerCertificateDefinition>();
                return certificates;
            }

            var ms = new MemoryStream(appSettingByteArray);
            var objectForm = new BinaryFormatter();
            // The bytes must hold a serialized ObservableCollection of definitions, or this cast
            // throws.
            certificates = (ObservableCollection<WinnerCertificateDefinition>)objectForm.Deserialize(ms);

            // After loading, each element's FontFamily is rebuilt from its stored
            // FontFamilyString, so every element has a font object again.
            foreach (var cert in certificates)
            {
                foreach (var certificateElement in cert.Elements)
                {
                    certificateElement.FontFamily = new System.Windows.Media.FontFamily(
                        certificateElement.FontFamilyString);
                }
            }


            return certificates;
        }
    }
}
