/*
 * File helpers for custom equipment. They return the custom equipment directory from the
 * application's registry settings, creating it if absent, and build ".inverter" and ".module"
 * paths inside it. They also wrap the WinForms save and open dialogs with their own checks,
 * returning false with an empty file name when the user cancels.
 */
using System;
using System.IO;
using ManagedLocale;
using System.Windows.Forms;
using PVA.Windows;
using MessageBox = PVA.Windows.MessageBox;


namespace PVA.Utils
{
    class FilePaths
    {
        public static string GetCustomEquipmentDirectory()
        {
            string equipmentDir = App.Current.RegistrySettings.CustomEquipmentDir ;

            // The directory is created if it is missing, so callers always receive a path that
            // exists at return.
            if (!Directory.Exists(equipmentDir))
            {
                Directory.CreateDirectory(equipmentDir);
            }

            return equipmentDir;
        }

        public static string GetCustomInverterFilePath(string fileNameWithoutExtension)
        {
            // For example, "Inv1" becomes "<dir>\Inv1.inverter". Each call goes through
            // GetCustomEquipmentDirectory, so it can create the directory as a side effect.
            return Path.Combine(GetCustomEquipmentDirectory(),string.Format("{0}.{1}",fileNameWithoutExtension,"inverter"));
        }

        public static string GetCustomModuleFilePath(string fileNameWithoutExtension)
        {
            return Path.Combine(GetCustomEquipmentDirectory(), string.Format("{0}.{1}", fileNameWithoutExtension, "module"));
        }

        /// <summary>
        /// Returns true with the chosen path only after any existing file at that path has been
        /// deleted.
        /// </summary>
        public static bool GetSaveFilename(string title, string fileFilter, out string filename, string defaultFileName, string initialDirectory)
        {
            SaveFileDialog dlgOpenFile = new SaveFileDialog();
            if (!string.IsNullOrEmpty(initialDirectory))
            {
                dlgOpenFile.InitialDirectory = initialDirectory;
            }

            dlgOpenFile.Filter = fileFilter;
            dlgOpenFile.FilterIndex = 1;
            dlgOpenFile.CheckFileExists = false;
            dlgOpenFile.Title = title;
            dlgOpenFile.FileName = defaultFileName;
            if (dlgOpenFile.ShowDialog() == DialogResult.OK)
            {
                filename = dlgOpenFile.FileName;
            }
            else
            {
                filename = string.Empty;
                return false;
            }

            // An existing target is deleted here, before the caller writes. If the delete throws,
            // for example while the file is open elsewhere, an error box is shown and false is
            // returned, so the caller writes nothing.
            if (File.Exists(filename))
            {
                try
                {
                    File.Delete(filename);
                }
                catch (Exception)
                {
                    MessageBox.Show(Locale.FormatString("PVA:Resources:IDS_CannotOverwriteFileItMayBeOpen", new object[] { Environment.NewLine, filename }), Locale.LoadString("PVA:Resources:IDS_Error"), MessageBox.MessageBoxIcon.Error);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// The dialog's own existence check is turned off, so the check runs after the dialog
        /// closes and reports a missing file with only its name.
        /// </summary>
        public static bool GetOpenFilename(string title, string fileFilter, out string filename, string defaultFileName, string initialDirectory)
        {
            OpenFileDialog dlgOpenFile = new OpenFileDialog();
            if (!string.IsNullOrEmpty(initialDirectory))
            {
                dlgOpenFile.InitialDirectory = initialDirectory;
            }

            dlgOpenFile.Filter = fileFilter;
            dlgOpenFile.FilterIndex = 1;
            dlgOpenFile.CheckFileExists = false;
            dlgOpenFile.Title = title;
            dlgOpenFile.FileName = defaultFileName;
            if (dlgOpenFile.ShowDialog() == DialogResult.OK)
            {
                filename = dlgOpenFile.FileName;
            }
            else
            {
                filename = string.Empty;
                return false;
            }

            if (!File.Exists(filename))
            {
                // The name is taken after the last backslash, so "C:\a\b.module" gives start 5,
                // length 8 and the name "b.module". With no backslash, LastIndexOf returns -1 and
                // the whole string is used.
                int start = (filename.LastIndexOf("\\") + 1);
                int length = (filename.Length - start);
                string name = filename.Substring(start, length);
                string body = Locale.FormatString("PVA:Resources:IDS_TheFileDoesNotExistPleaseSelectAnotherFile", new object[] { name });
                MessageBox.Show(body,
                                Locale.LoadString("PVA:Resources:IDS_SelectAnotherFile"),
                                MessageBox.ButtonStyle.Ok,
                                MessageBox.MessageBoxIcon.Information);
                return false;
            }

            return true;
        }
    }
}
