namespace Norvatec.FlowGate500.Infrastructure.StorageService
{
    using System;
    using System.IO;
    using System.Security.AccessControl;
    using System.Windows;
    using System.Xml;
    using System.Xml.Serialization;
    using System.Data;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Net;

    using Microsoft.Win32;
    using Ionic.Zip;

    using Norvatec.FlowGate500.Infrastructure.AppSettings;
    using Norvatec.FlowGate500.Infrastructure.Trace;
    using System.Security.Principal;
    using Norvatec.FlowGate500.Infrastructure.GlobalNames;

    public static class FileStorageService
    {
        #region Const

        /// <summary>
        /// Standards TAB-Separator-Char
        /// </summary>
        private const char ListSeparator = '\t';

        /// <summary>
        /// FL500
        /// </summary>
        private const string MeterTyp = @"FL500";

        #endregion

        #region Member

        /// <summary>
        /// Dictionary with all file names to store in the zip archiv.
        /// key: Source filepath and name    
        /// value: pathe and name to write on the zip
        /// </summary>
        private static Dictionary<string, string> ZipFileNameDictionary;
        private static bool ZipFileRemoveAllSources;
        private static string ZipOutputArchivName;

       #endregion

        #region public Enum

        public enum StorageFileType
        {
            Csv,
            Xml,
            Pdf,
            Xps
        }

        #endregion

        #region public Enum

        public enum FileStorageErr
        {
            CantFileLoad,
            CantFileStore,
            CantGetLoadFileName,
            CantGetStoreFileName,
            CantZipFiles,
            CantRemoveFiles
        }

        #endregion

        #region public Prop

        public static bool IsMetersRootDirectoryExists
        {
            get
            {
                try
                {
                    // Any exception from reading the setting or building the path counts as "does
                    // not exist".
                    string path = GetSettingsMetersRootDirectoryPath();
                    DirectoryInfo info = new DirectoryInfo(path);
                    return info.Exists;
                }
                catch
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// When set, it is asked for the file name in place of the open and save file dialogs:
        /// initial folder, proposed file name (null when opening) and extensions in, the chosen
        /// file name or string.Empty out.
        /// </summary>
        public static Func<string, string, IEnumerable<string>, string> FileNameDialog { get; set; }

        public static string StatusRecommendationsFilePath
        {
            get 
            {
                // Shipped beside the program, whatever the current working directory is.
                return Path.Combine(AppContext.BaseDirectory, "StatusRecommendations.xml");
            }
        }

        #endregion

        #region private Prop

        private static string AppSetMeterExportRootDirectory
        {
            get { return (string)AppSettingsService.AppSettings[Names.MeterExportRootPath].Value; }
            set { AppSettingsService.AppSettings[Names.MeterExportRootPath].Value = value; }
        }

        #endregion

        /// <summary>
        /// Creates the default directory for the file-management.
        /// </summary>
        /// <returns>
        /// Path to the default Directory != string.Empty, when it is put correctly to the file-system.
        /// </returns>
        public static string CreateMetersRootDirectory(string path)
        {
            if (!Directory.Exists(path))
            {
                // Try to create
                Directory.CreateDirectory(path);
            }
            SetSettingsMetersRootDirectoryPath(path);
            if (!IsMetersRootDirectoryExists)
            {
                return string.Empty;
            }
            return GetSettingsMetersRootDirectoryPath();
        }
        /// <summary>
        /// Creates the default directory for the file-management.
        /// </summary>
        /// <returns>
        /// Path to the default Directory != string.Empty, when it is put correctly to the file-system.
        /// </returns>
        public static string CreatedDefaultMetersRootDirectory()
        {
            // Uses the path from the settings; if creation fails, an empty string is returned
            // instead of the path.
            if (!IsMetersRootDirectoryExists)
            {
                // Try to create
                Directory.CreateDirectory(GetSettingsMetersRootDirectoryPath());
            }
            if (!IsMetersRootDirectoryExists)
            {
                return string.Empty;
            }
            return GetSettingsMetersRootDirectoryPath();
        }

        /// <summary>
        /// Deserializes the specified file path.
        /// </summary>
        /// <typeparam name="T">The type of the serialized data.</typeparam>
        /// <param name="filePath">The full path to the xml-file.</param>
        /// <returns>The type of the serialized data.</returns>
        public static T Deserialize<T>(string filePath) where T : class
        {
            // Any read or parse error is traced and null is returned, so callers must test for
            // null.
            T data = null;
            try
            {
                using (Stream sr = File.Open(filePath, FileMode.Open, FileAccess.Read))
                {
                    XmlSerializer xs = new XmlSerializer(typeof(T));
                    XmlTextReader xmlTextReader = new XmlTextReader(sr);
                    // Turning off the resolver stops the reader from loading external DTDs or
                    // entities named in the file.
                    xmlTextReader.XmlResolver = null;
                    data = xs.Deserialize(xmlTextReader) as T;
                    xmlTextReader.Close();
                    return data;
                }
            }
            catch (Exception ex)
            {
                Tracer.Trace(1,
                    System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.Name,
                    System.Reflection.MethodBase.GetCurrentMethod().Name,
                    ex.ToString());
            }
            return data;
        }

        /// <summary>
        /// Deserializes the specified file path.
        /// </summary>
        /// <typeparam name="T">The type of the serialized data.</typeparam>
        /// <param name="filePath">The full path to the xml-file.</param>
        /// <returns>The type of the serialized data.</returns>
        public static IList<T> DeserializeList<T>(string filePath)
        {
            // Returns null on any error or when the root does not deserialize to a list.
            IList<T> data = null;
            try
            {
                using (Stream sr = File.Open(filePath, FileMode.Open, FileAccess.Read))
                {
                    XmlSerializer xs = new XmlSerializer(typeof(List<T>));
                    XmlTextReader xmlTextReader = new XmlTextReader(sr);
                    xmlTextReader.XmlResolver = null;
                    data = xs.Deserialize(xmlTextReader) as IList<T>;
                    xmlTextReader.Close();
                    return data;
                }
            }
            catch (Exception ex)
            {
                Tracer.Trace(1,
                    System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.Name,
                    System.Reflection.MethodBase.GetCurrentMethod().Name,
                    ex.ToString());
            }
            return data;
        }
        
        /// <summary>
        /// Deserializes the specified file path.
        /// </summary>
        /// <typeparam name="T">The type of the serialized data.</typeparam>
        /// <param name="filePath">The full path to the xml-file.</param>
        /// <returns>The type of the serialized data.</returns>
        public static IList<T> DeserializeList<T>(string filePath, string language)
        {
            string newFilePath = filePath;
            if (!string.IsNullOrEmpty(language))
            {
                // With no dot in the path the whole path counts as the extension.
                string[] split = filePath.Split(new char[] { '.' });
                string extension = split[split.Length - 1];
                string defaultLanguageFile = filePath;
                // Inserts the language before the extension, e.g. "Status.xml" with "de" becomes
                // "Status.de.xml". Replace acts on every occurrence of the extension text, so a
                // path that contains that text elsewhere is changed there too. Falls back to the
                // plain file when no language file exists.
                string languageFile = filePath.Replace(extension, string.Format("{0}{1}{2}", language, ".", extension));
                newFilePath = File.Exists(languageFile) ? languageFile : defaultLanguageFile;
            }
            return DeserializeList<T>(newFilePath);
        }

        /// <summary>
        /// Gets the name of the load file path and file.
        /// </summary>
        /// <param name="serialNumber">
        /// The device serialnumber as 8 digit string. e.g SerialNumber = "40011661" (b'cause in 'META.ini' file must be entry (SERIALNUMBER=40011661)
        /// </param>
        /// <param name="extensions">List of file-extensions, e.g. ("zip", "xml", "pdf", "xps").</param>
        /// <returns>The name of the load file path and file. or string.Empty</returns>
        public static string GetLoadFileName(int serialNumber, string[] extensions)
        {
            try
            {
                string metersRootPath = GetSettingsMetersRootDirectoryPath();
                string fileName = GetFileNameFromOpenFileDialog(metersRootPath, serialNumber, extensions);
                return fileName;
            }

            catch (Exception ex)
            {
                Tracer.Trace(2, "FileStorage", "GetLoadFileName", ex.Message);
            }
            return string.Empty;
        }
        /// <summary>
        /// Gets the meter folder exsits.
        /// </summary>
        /// <param name="serialNumber">The serial number.</param>
        /// <param name="meterFullPath">The meterFullPath.</param>
        /// <returns>true when the folder exists, otherwise: false</returns>
        public static bool GetMeterFolderExsits(int serialNumber, out string meterFullPath)
        {
            return GetMeterFolderExists(MeterTyp, serialNumber, out meterFullPath);
        }
        /// <summary>
        /// Gets the meter folder exsits.
        /// </summary>
        /// <param name="serialNumber">The serial number.</param>
        /// <returns>true when the folder exists, otherwise: false</returns>
        public static bool GetMeterFolderExsits(int serialNumber)
        {
            string meterFullPath;
            return GetMeterFolderExists(MeterTyp, serialNumber, out meterFullPath);
        }

        /// <summary>
        /// Gets the file name for save.
        /// </summary>
        /// <param name="serialNumber">
        /// The device serialnumber as 8 digit string. e.g SerialNumber = "40011661" (b'cause in 'META.ini' file must be entry (SERIALNUMBER=40011661)
        /// </param>
        /// <param name="proposalFileName">
        /// A default, proposal Filename, only for init the name of save-file.
        /// </param>
        /// <param name="extensions">List of file-extensions, e.g. ("zip", "xml", "pdf", "xps").</param>
        /// <returns>The filename when the operation succesfull completed. or string.Empty</returns>
        public static string GetStoreFileName(int serialNumber, string proposalFileName , string[] extensions)
        {
            try
            {
                string metersRootPath = GetSettingsMetersRootDirectoryPath();
                string fileName = GetFileNameFromSaveFileDialog(metersRootPath, serialNumber, proposalFileName, extensions);
                return fileName;
            }
            catch (Exception ex)
            {
                Tracer.Trace(3, "FileStorage", "GetStoreFileName", ex.Message);
            }

            return string.Empty;
        }

        /// <summary>
        /// Used to initialise FileStorageService
        /// </summary>
        /// <remarks>
        /// If the export root path is not initialized yet, the default path in the common application data folder is set and saved in the user settings.
        /// </remarks>
        public static void Init()
        {
            string path = (string)AppSettingsService.AppSettings[Names.MeterExportRootPath].Value;

            // Only the marker value triggers setup; any other stored path, even one that no longer
            // exists, is left as it is.
            if (path == "UNINITIALIZED_EXPORT_ROOT_PATH")
            {
                string defaultPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData) + "\\" + "FLOWgate500";

                DirectoryInfo info = new DirectoryInfo(defaultPath);
                if (!info.Exists)
                {
                    // Checks the common application data folder, the parent of the export folder,
                    // and creates the export folder only if that folder exists and is writable.
                    if (CheckAndModifyPathSecurity(defaultPath))
                    {
                        // Try to create
                        info.Create();
                    }
                    info = new DirectoryInfo(defaultPath);
                    if (info.Exists)
                    {
                        path = defaultPath;
                    }
                    else
                    {
                        path = "";
                    }
                }
                // The default path is stored and saved whatever the outcome of the creation above,
                // so the empty-path result is overwritten.
                path = defaultPath;
                AppSettingsService.AppSettings[Names.MeterExportRootPath].Value = path;
                AppSettingsService.SaveCurrentUserSettings();
            }
        }

        /// <summary>
        /// Loads data from XML file.
        /// </summary>
        /// <param name="serialNumber">Serialnumber of device. Used for FileExplorer to set folder</param>
        /// <param name="extensions">List of extensions to load. Needed for FileExplorer.</param>
        /// <returns>DataSet, populated with data loaded from XML file</returns>
        public static DataSet Load(int serialNumber, string[] extensions)
        {
            try
            {
                string metersRootPath = GetSettingsMetersRootDirectoryPath();
                string fileName = GetFileNameFromOpenFileDialog(metersRootPath, serialNumber, extensions);
                // Returns null both when the dialog is cancelled and when reading fails.
                if (fileName != string.Empty)
                {
                    DataSet dataset = new DataSet();
                    using (XmlTextReader xmlTextReader = new XmlTextReader(fileName))
                    {
                        xmlTextReader.XmlResolver = null;
                        // Auto mode uses an inline schema or DiffGram if present, otherwise infers
                        // the table structure from the data.
                        dataset.ReadXml(xmlTextReader, XmlReadMode.Auto);
                    }
                    return dataset;
                }
            }

            catch (Exception ex)
            {
                Tracer.Trace(0, "FileStorage", "Load", ex.Message);
            }

            return null;
        }

        /// <summary>
        /// Serializes the data to an XML file.
        /// </summary>
        /// <typeparam name="T">The type of the data.</typeparam>
        /// <param name="data">The data to serialize.</param>
        /// <param name="filePath">The full path to the xml-file.</param>
        public static void Serialize<T>(T data, string filePath) where T : class
        {
            try
            {
                // FileMode.Create truncates an existing file before serialization, so a failure
                // part-way leaves a partial or empty file.
                using (Stream sw = File.Open(filePath, FileMode.Create, FileAccess.ReadWrite))
                {
                    XmlSerializer xs = new XmlSerializer(typeof(T));
                    XmlTextWriter textWriter = new XmlTextWriter(sw, System.Text.Encoding.UTF8);
                    textWriter.Formatting = Formatting.Indented;
                    xs.Serialize(textWriter, data);
                    textWriter.Close();
                }
            }
            catch (Exception ex)
            {
                Tracer.Trace(1,
                    System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.Name,
                    System.Reflection.MethodBase.GetCurrentMethod().Name,
                    ex.ToString());
            }
        }

        /// <summary>
        /// Serializes the list to an XML file. Only lists of type List&lt;T&gt; are written.
        /// </summary>
        /// <typeparam name="T">The type of the list items.</typeparam>
        /// <param name="data">The list to serialize.</param>
        /// <param name="filePath">The full path to the xml-file.</param>
        public static void SerializeList<T>(IList<T> data, string filePath)
        {
            try
            {
                using (Stream sw = File.Open(filePath, FileMode.Create, FileAccess.ReadWrite))
                {
                    XmlSerializer xs = new XmlSerializer(typeof(List<T>));
                    XmlTextWriter textWriter = new XmlTextWriter(sw, System.Text.Encoding.UTF8);
                    textWriter.Formatting = Formatting.Indented;
                    // Only a List<T> is written; other IList<T> types leave an empty file, because
                    // the file has already been created and truncated.
                    data = data as List<T>;
                    if (data != null)
                    {
                        xs.Serialize(textWriter, data);
                    }
                    textWriter.Close();
                }
            }
            catch (Exception ex)
            {
                Tracer.Trace(1,
                    System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.Name,
                    System.Reflection.MethodBase.GetCurrentMethod().Name,
                    ex.ToString());
            }
        }

        /// <summary>
        /// Stores data to XML file.
        /// </summary>
        /// <param name="serialNumber">
        /// The device serialnumber as 8 digit string. e.g SerialNumber = "40011661" (b'cause in 'META.ini' file must be entry (SERIALNUMBER=40011661)
        /// </param>
        /// <param name="dataSet">Dataset to store in Xml file</param>
        /// <returns>True, if succesfull completed</returns>
        public static bool Store(int serialNumber, string proposalFileName, string extension, DataSet dataSet)
        {
            try
            {
                string metersRootPath = GetSettingsMetersRootDirectoryPath();
                string fileName = GetFileNameFromSaveFileDialog(metersRootPath, serialNumber, proposalFileName, new List<string>() { extension });
                if (fileName != string.Empty && dataSet != null)
                {
                    dataSet.WriteXml(fileName, XmlWriteMode.IgnoreSchema);
                    return true;
                }
            }
            catch (Exception ex)
            {
                Tracer.Trace(1, " FileStorage", "Store", ex.Message);
            }
            return false;
        }

        /// <summary>
        /// Stores a datatabel to a csv file.
        /// </summary>
        /// <param name="serialNumber"></param>
        /// <param name="proposalFileName"></param>
        /// <param name="extension"></param>
        /// <param name="dataTable"></param>
        /// <returns></returns>
        public static bool StoreCsv(int serialNumber, string proposalFileName, string extension, DataTable dataTable)
        {
            // Always the tab separator, whatever extension the caller passes.
            char seperator = ListSeparator;
            try
            {
                string metersRootPath = GetSettingsMetersRootDirectoryPath();
                string fileName = GetFileNameFromSaveFileDialog(metersRootPath, serialNumber, proposalFileName, new List<string>() { extension });
                if (fileName != string.Empty && dataTable != null)
                {
                    using (StreamWriter sw = new StreamWriter(fileName, false, System.Text.Encoding.UTF8))
                    {
                        int iColCount = dataTable.Columns.Count;
                        for (int i = 0; i < iColCount; i++)
                        {
                            sw.Write(dataTable.Columns[i]);
                            if (i < iColCount - 1)
                            {
                                sw.Write(seperator);
                            }
                        }
                        // Writing the column objects gives their names here; values are written
                        // with ToString and no quoting, so a tab or line break inside a value
                        // breaks the column layout.
                        sw.Write(sw.NewLine);
                        // Write rows to file
                        foreach (DataRow dr in dataTable.Rows)
                        {
                            for (int i = 0; i < iColCount; i++)
                            {
                                sw.Write(dr[i].ToString());
                                if (i < iColCount - 1)
                                {
                                    sw.Write(seperator);
                                }
                            }
                            sw.Write(sw.NewLine);
                        }
                        sw.Close();
                    }
                    return true;
                }
            }
            catch (Exception ex)
            {
                Tracer.Trace(1, " FileStorage", "StoreCsv", ex.Message);
            }
            return false;
        }

        /// <summary>
        /// Stores a datatabel to a selected file with the given extension per table.
        /// </summary>
        /// <param name="serialNumber"></param>
        /// <param name="proposalFileName"></param>
        /// <param name="removeSources"></param>
        /// <param name="dataSet"></param>
        /// <param name="listStoreInstruction"></param>
        /// <returns></returns>
        public static bool StoreDataSetByExtension(int serialNumber, string proposalFileName, bool removeSources, DataSet dataSet, Dictionary<string, TableStoreInstruction> listStoreInstruction)
        {
            bool rValue = false;
            char seperator = ListSeparator;
            try
            {
                string metersRootPath = GetSettingsMetersRootDirectoryPath();
                string fileName = GetFileNameFromSaveFileDialog(metersRootPath, serialNumber, proposalFileName, new List<string>() { "zip", "xml" });
                if (fileName != string.Empty && dataSet != null)
                {
                    // The choice between zip and xml output is made only from the chosen file name
                    // containing ".ZIP", case-insensitive.
                    if (fileName.ToUpper().Contains(".ZIP"))
                    {
                        // if zip selectes we have to create the files before we can zip it
                        Dictionary<string, string> fileNames = new Dictionary<string, string>();
                        string outputpath = new FileInfo(fileName).DirectoryName + Path.DirectorySeparatorChar;
                        foreach (DataTable dataTable in dataSet.Tables)
                        {
                            TableStoreInstruction inst = new TableStoreInstruction();
                            // Tables without an instruction use the defaults: tab separator, "txt"
                            // extension, headers on, no quoting. A null instruction dictionary
                            // throws here and the method returns false.
                            if (listStoreInstruction.ContainsKey(dataTable.TableName))
                            {
                                inst = listStoreInstruction[dataTable.TableName];
                            }
                            // Preferred file name per table, e.g. table "Data", serial 40011661,
                            // extension "txt" gives "Data_SN40011661.txt". The serial is not
                            // zero-padded here, unlike the folder and dialog names.
                            string file = outputpath + dataTable.TableName + @"_SN" + serialNumber.ToString() + "." + inst.FileExtension;       
                            // If the preferred name already exists in the folder, a numbered
                            // variant is written instead so existing files are not overwritten;
                            // the dictionary maps preferred name to the name actually written.
                            string zipfile = outputpath + GetUniqueFilename(new DirectoryInfo(outputpath), new FileInfo(file).Name);
                            // Two tables with the same name produce the same key, and
                            // Dictionary.Add then throws, which aborts the whole export through
                            // the catch below.
                            fileNames.Add(file, zipfile);
                            seperator = inst.ListSeperator;
                            using (StreamWriter sw = new StreamWriter(zipfile, false, System.Text.Encoding.UTF8))
                            {
                                int iColCount = dataTable.Columns.Count;
                                if (inst.ColumnHeaders)
                                {
                                    for (int i = 0; i < iColCount; i++)
                                    {
                                        string str = dataTable.Columns[i].ColumnName;
                                        // Cuts the column name at the first occurrence of the
                                        // marker, dropping the marker and everything after it;
                                        // e.g. marker "_SN" turns "Flow_SN40011661" into "Flow".
                                        if (inst.ColumnNameRemoveStringAt != string.Empty && str.Contains(inst.ColumnNameRemoveStringAt))
                                        {
                                            // this is the serialnumber replacement. the index string is used!
                                            str = str.Remove(str.IndexOf(inst.ColumnNameRemoveStringAt));
                                        }
                                        sw.Write(inst.SpezialValueSeperatorLeft + str + inst.SpezialValueSeperatorRight);
                                        if (i < iColCount - 1)
                                        {
                                            sw.Write(seperator);
                                        }
                                    }
                                    sw.Write(sw.NewLine);
                                }
                                foreach (DataRow dr in dataTable.Rows)
                                {
                                    for (int i = 0; i < iColCount; i++)                                   
                                    {
                                        sw.Write(inst.SpezialValueSeperatorLeft + dr[i] + inst.SpezialValueSeperatorRight);
                                        if (i < iColCount - 1)
                                        {
                                            sw.Write(seperator);
                                        }
                                    }
                                    sw.Write(sw.NewLine);
                                }
                                sw.Flush();
                                sw.Close();
                            }
                        }
                        // True here only means the zip worker was started; the table files are
                        // created beside the archive and removed once it has been saved.
                        rValue = ZipFiles(fileName, fileNames, true);
                        return rValue;
                    }
                    else
                    {
                        dataSet.WriteXml(fileName, XmlWriteMode.IgnoreSchema);
                    }
                    // Reached only on the xml branch; the zip branch has already returned.
                    return true;
                }
            }
            catch (Exception ex)
            {
                Tracer.Trace(1, " FileStorage", "StoreDataSetAsCsvCollection", ex.Message);
            }
            return rValue;
        }

        /// <summary>
        /// Check access on directory
        /// </summary>
        /// <param name="sPath">Path of directory</param>
        /// <returns>true: if directory exists and is writeable; otherwise: false</returns>
        /// <remarks>When read-only file-flag :write-access is false</remarks>
        private static bool CheckAndModifyPathSecurity(string sPath)
        {
            // Write access is assumed once the directory exists and is then cleared only by an
            // explicit Deny rule for the current user that matches one of the listed rights
            // exactly; combined rights go to the default branch and leave it unchanged.
            bool CanWrite = false;
            string domain = System.Environment.UserDomainName;
            string login = System.Environment.UserName;
            string sLogin = domain + "\\" + login;

            FileInfo file = null;
            DirectoryInfo directory = null;

 	        try   
	        {	
                file = new FileInfo(sPath);
                // The parent directory of the given path is the one checked, not the path itself.
                // Its access list and attributes are left as they are.
                directory = new DirectoryInfo(file.DirectoryName);
	        }
	        catch	{}
            try
            {
                if (file != null)
                {
                    if (file.Exists)
                    {
                        FileSecurity sec = file.GetAccessControl(AccessControlSections.Owner);

                        sec.AddAccessRule(new FileSystemAccessRule(sLogin, FileSystemRights.FullControl, AccessControlType.Allow));

                        file.SetAccessControl(sec);
                        file.Attributes = FileAttributes.Archive;
                    }
                }
            }
            catch	{}

            if (directory != null)
            {
                if (directory.Exists)
                {
                    CanWrite = true;
                }
            }

	     try
	        {	
                if (directory != null)
                {
                    if (directory.Exists)
                    {
                        DirectorySecurity sec = directory.GetAccessControl();
                        AuthorizationRuleCollection col = sec.GetAccessRules(true, true, typeof(NTAccount));

                        foreach (FileSystemAccessRule accessRule in col)
                        {
                            if (accessRule.IdentityReference.Value.ToLower() == sLogin.ToLower())
                            {
                                if (accessRule.AccessControlType != AccessControlType.Allow)
                                {
                                    switch (accessRule.FileSystemRights)
                                    {
                                        case FileSystemRights.WriteData     : CanWrite = false; break;
                                        case FileSystemRights.ReadAndExecute: CanWrite = false; break;
                                        case FileSystemRights.Modify        : CanWrite = false; break;
                                        case FileSystemRights.AppendData    : CanWrite = false; break;

                                        case FileSystemRights.ReadData          : CanWrite = false; break;
                                        case FileSystemRights.ReadAttributes    : CanWrite = false; break;
                                        case FileSystemRights.ReadExtendedAttributes: CanWrite = false; break;
                                        case FileSystemRights.Read              : CanWrite = false; break;

                                        case FileSystemRights.Write              : CanWrite = false; break;
                                        case FileSystemRights.WriteAttributes    : CanWrite = false; break;
                                        case FileSystemRights.WriteExtendedAttributes: CanWrite = false; break;
                                        default: break;
                                    }                           
                                }
                            }
                        }
                    }
                }
	        }
	        catch	{}


        try
            {	
                if (file != null)
                {
                    if (file.Exists)
                    {
                        FileSecurity sec = file.GetAccessControl(AccessControlSections.Owner);
                        AuthorizationRuleCollection col = sec.GetAccessRules(true, true, typeof(NTAccount));

                        foreach (FileSystemAccessRule accessRule in col)
                        {
                            if (accessRule.IdentityReference.Value.ToLower() == sLogin.ToLower())
                            {
                                if (accessRule.AccessControlType != AccessControlType.Allow)
                                {
                                    switch (accessRule.FileSystemRights)
                                    {
                                        case FileSystemRights.WriteData     : CanWrite = false; break;
                                        case FileSystemRights.ReadAndExecute: CanWrite = false; break;
                                        case FileSystemRights.Modify        : CanWrite = false; break;
                                        case FileSystemRights.AppendData    : CanWrite = false; break;

                                        case FileSystemRights.ReadData          : CanWrite = false; break;
                                        case FileSystemRights.ReadAttributes    : CanWrite = false; break;
                                        case FileSystemRights.ReadExtendedAttributes: CanWrite = false; break;
                                        case FileSystemRights.Read              : CanWrite = false; break;

                                        case FileSystemRights.Write              : CanWrite = false; break;
                                        case FileSystemRights.WriteAttributes    : CanWrite = false; break;
                                        case FileSystemRights.WriteExtendedAttributes: CanWrite = false; break;
                                        default: break;
                                    }                 
                                }
                            }
                        }
                        // A read-only file always means no write access, whatever the rules say.
                        if (file.IsReadOnly)
                        {
                            CanWrite = false;
                        }
                    }
                }
            }
	        catch	{}
            return CanWrite;
        }

        /// <summary>
        /// Build extensionfilter for SaveFileDialog or OpenFileDialog
        /// </summary>
        /// <param name="extensions">List of file-extensions, e.g. ("zip", "xml", "pdf", "xps").</param>
        /// <returns>Returns the build string for Dialogs.</returns>
        /// <remarks>The use:<code>mDlg.Filter = CreateExtensionFilter(extensions), e.g.: dlgSave.Filter = "XML Document (*.xml) |*.xml|PDF Document (*.pdf) |*.pdf";</code></remarks>
        private static string CreateExtensionFilter(IEnumerable<string> extensions)
        {
            string filter = "";
            foreach (string ext in extensions)
            {
                filter = filter + ext.ToUpper() + " Document (*." + ext.ToLower() + ") |*." + ext.ToLower() + "|"; 
            }
            // Removes the trailing "|"; e.g. {"zip","xml"} gives "ZIP Document (*.zip) |*.zip|XML
            // Document (*.xml) |*.xml". An empty list throws, since Remove gets index -1.
            return filter.Remove(filter.Length - 1);
        }

        /// <summary>
        /// Initial path for file-dialog set from the settings configuration.
        /// </summary>
        /// <param name="metersRootPath">Gets the file dialog initial path.</param>
        /// <param name="meterFolder">The meter folder.</param>
        /// <returns>
        /// String with initial path, to use for file-dialogs
        /// </returns>
        /// <remarks>
        /// Fallback: metersRootPath and personal folder are given as default when directory isn't found.
        /// </remarks>
        private static string GetFileDialogInitialPath(string metersRootPath, string meterFolder)
        {
            string initalPath = string.Empty;
            if (metersRootPath != string.Empty)
            {
                initalPath = metersRootPath;
            }
            // The meter folder is appended even when the root is empty, giving a path that starts
            // with "\".
            if (meterFolder != string.Empty)
            {
                initalPath = initalPath + "\\" + meterFolder;
            }

            DirectoryInfo info = new DirectoryInfo(initalPath);
            // Fallback order: meter folder, the given root, the root from the settings, then the
            // user's Documents folder.
            if (!info.Exists)
            {
                info = new DirectoryInfo(metersRootPath);
                initalPath = metersRootPath;
                if (!info.Exists)
                {
                    initalPath = GetSettingsMetersRootDirectoryPath();
                    info = new DirectoryInfo(initalPath);
                    if (!info.Exists)
                    {
                        initalPath = System.Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                    }
                }
            }
            return initalPath;
        }

        /// <summary>
        /// Gets the name of the open file.
        /// </summary>
        /// <param name="metersRootPath">The meters root path.</param>
        /// <param name="serialNumber">The serial number.</param>
        /// <param name="extensions"> Extensions to filter by</param>
        /// <returns>the selected filename when a file selected otherwise string.Empty.</returns>
        private static string GetFileNameFromOpenFileDialog(string metersRootPath, int serialNumber, IList<string> extensions)
        {
            string initalPath = GetFileDialogInitialPath(metersRootPath, GetMeterFolderName(serialNumber));
            if (FileNameDialog != null)
            {
                return FileNameDialog(initalPath, null, extensions);
            }
            return ShowOpenFileDialog(initalPath, extensions);
        }

        /// <summary>
        /// Shows the open file dialog; a method of its own, so that no WPF type is loaded while
        /// FileNameDialog is set.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static string ShowOpenFileDialog(string initalPath, IList<string> extensions)
        {
            OpenFileDialog dlgLoad = new OpenFileDialog();

            // Throws for an empty extension list; the first extension becomes the default.
            dlgLoad.DefaultExt = extensions[0];
            dlgLoad.Filter = CreateExtensionFilter(extensions);
            dlgLoad.CheckPathExists = true;
            dlgLoad.InitialDirectory = initalPath;
          
            // Show open file dialog box
            bool? result = dlgLoad.ShowDialog();

            // Process open file dialog box results
            if (result.GetValueOrDefault() && result.HasValue)
            {
                return dlgLoad.FileName;
            }
            return string.Empty;
        }

        /// <summary>
        /// Gets the name of the store file.
        /// </summary>
        /// <param name="metersRootPath">The meters root path.</param>
        /// <param name="serialNumber">The serial number.</param>
        /// <param name="proposalFileName">a proposal file name</param>
        /// <param name="extensions">Extensions to filter by</param>
        /// <returns>The Filename when a is selected otherwise string.Empty.</returns>
        private static string GetFileNameFromSaveFileDialog(string metersRootPath, int serialNumber, string proposalFileName, IEnumerable<string> extensions)
        {
            string initalPath = GetFileDialogInitialPath(metersRootPath, GetMeterFolderName(serialNumber));
            if (FileNameDialog != null)
            {
                return FileNameDialog(initalPath, proposalFileName, extensions);
            }
            return ShowSaveFileDialog(initalPath, serialNumber, proposalFileName, extensions);
        }

        /// <summary>
        /// Shows the save file dialog; a method of its own, so that no WPF type is loaded while
        /// FileNameDialog is set.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static string ShowSaveFileDialog(string initalPath, int serialNumber, string proposalFileName, IEnumerable<string> extensions)
        {
            SaveFileDialog dlgSave = new SaveFileDialog();

            dlgSave.Filter = CreateExtensionFilter(extensions);
            dlgSave.CheckPathExists = true;
            dlgSave.InitialDirectory = initalPath;
            // Proposed name gets the zero-padded serial and a timestamp, e.g. "Export" with serial
            // 1234 gives "Export_00001234_20240131_142500". The dialog adds the extension of the
            // selected filter.
            dlgSave.FileName = proposalFileName
                + "_"
                + string.Format("{0:D08}", serialNumber)
                + "_"
                + DateTime.Now.ToString("yyyyMMdd_HHmmss");
            dlgSave.OverwritePrompt = true;

            // Show save file dialog box
            bool? result = dlgSave.ShowDialog();

            // Process save file dialog box results
            if (result.GetValueOrDefault() && result.HasValue)
            {
                return dlgSave.FileName;
            }
            return string.Empty;
        }

        /// <summary>
        /// Get the meter folder exsits.
        /// </summary>
        /// <param name="meterType">The meter type.</param>
        /// <param name="serialNumber">The serial number.</param>
        /// <param name="meterFullPath">The meter full path.</param>
        /// <returns>true when exists, otherwise: false.</returns>
        private static bool GetMeterFolderExists(string meterType, int serialNumber, out string meterFullPath)
        {
            try
            {
                string fDir = GetSettingsMetersRootDirectoryPath() + "\\" + GetMeterFolderName(meterType, serialNumber);
                meterFullPath = fDir;
                DirectoryInfo dir = new DirectoryInfo(fDir);
                return dir.Exists;
            }
            catch
            {
                meterFullPath = null;
                return false;
            }
        }

        /// <summary>
        /// Gets the name of the meter folder.
        /// </summary>
        /// <param name="serialNumber">The serial number.</param>
        /// <returns>The name of the meter folder.</returns>
        private static string GetMeterFolderName(int serialNumber)
        {
            return GetMeterFolderName(MeterTyp, serialNumber);
        }
        /// <summary>
        /// Gets the name of the meter folder.
        /// </summary>
        /// <param name="meterTyp">The meter type.</param>
        /// <param name="serialNumber">The serial number.</param>
        /// <returns>The name of the meter folder.</returns>
        private static string GetMeterFolderName(string meterTyp, int serialNumber)
        {
            // Serial is padded to eight digits, e.g. "FL500_SN00001234"; longer serials are kept
            // in full.
            return meterTyp + "_SN" + string.Format("{0:D08}", serialNumber);
        }

        /// <summary>
        /// Gets the meters root directory.
        /// </summary>
        /// <returns>
        /// Path to the default Directory != string.Empty, as init, when it is put correctly to the file-system. (see appSettings.xml)
        /// </returns>
        private static string GetSettingsMetersRootDirectoryPath()
        {
            return AppSetMeterExportRootDirectory;
        }

        /// <summary>
        /// Gets an file name unique to the specified directory.
        /// </summary>
        /// <param name="directory">Path of the directory to check against.</param>
        /// <param name="filename">The preferred filename to use.</param>
        /// <returns>
        /// string - Unique filename.
        /// </returns>
        private static string GetUniqueFilename(DirectoryInfo directory, string filename)
        {
            // Joins the DirectoryInfo text directly with the name, so the directory must end with
            // a separator, as the caller's path does.
            if (!File.Exists(directory + filename))
            {
                return filename;
            }

            int index = 0;

            var file = new FileInfo(filename);

            while (File.Exists(directory + filename))
            {
                index++;
                // Numbers are appended to the original base name each time, e.g. "Data.txt"
                // becomes "Data1.txt", then "Data2.txt". Replace removes every occurrence of the
                // extension text in the name.
                filename = file.Name.Replace(file.Extension, string.Empty) + index + file.Extension;
            }

            return filename;
        }

        /// <summary>
        /// Removes the files in the fileNames array.
        /// </summary>
        /// <param name="fileNames">The file names with path to to removed.</param>
        private static void RemoveFiles(string[] fileNames)
        {
            try
            {
                if (fileNames != null)
                {
                    // The first failing delete stops the loop, so the files after it are left in
                    // place.
                    foreach (string fileName in fileNames)
                    {
                        FileInfo fi = new FileInfo(fileName);
                        fi.Delete();
                    }
                }
            }
            catch (Exception ex)
            {
                Tracer.Trace(5, " FileStorage", "RemoveFiles", ex.Message);
            }
        }

        /// <summary>
        /// Sets the name of the meters root directory.
        /// </summary>
        /// <param name="path">The path for the default Directory. (see appSettings.xml)</param>
        private static void SetSettingsMetersRootDirectoryPath(string path)
        {
            AppSetMeterExportRootDirectory = path;
        }

        /// <summary>
        /// Zip files; each file is stored under its own name.
        /// Removes all source if "removeSouceFile" is true, otherwise not.
        /// </summary>
        /// <param name="outPutArchivName">Archiv name with path.</param>
        /// <param name="fileNames">File-names to store in zip file. </param>
        /// <param name="removeSourceFile">
        /// No sourcefile is removed after zip if this parameter is false, otherwise: "removeSouceFile" is true.
        /// </param>
        /// <returns></returns>
        private static bool ZipFiles(string outPutArchivName, List<string> fileNames, bool removeSourceFile)
        {
            Dictionary<string, string> pairList = new Dictionary<string, string>();
            foreach (string file in fileNames)
            {
                // Key and value are the same, so each entry keeps the file's own name and that
                // same file is deleted.
                pairList.Add(file, file);
            }
            return ZipFiles(outPutArchivName, pairList, removeSourceFile);
        }

        /// <summary>
        /// Zip files with BackgroundWorker task; first .Net 4.0 Library implementation
        /// Removes all source if "removeSouceFile" is true, otherwise not.
        /// </summary>
        /// <param name="outPutArchivName">Archiv name with path.</param>
        /// <param name="fileNames">File-names to store in zip file. </param>
        /// <param name="removeSourceFile">
        /// No sourcefile is removed after zip if this parameter is false, otherwise: "removeSouceFile" is true.
        /// </param>
        /// <returns></returns>
        private static bool ZipFiles(string outPutArchivName, Dictionary<string, string> fileNames, bool removeSourceFile)
        {
            bool result = false;
            try
            {
                // Returns true as soon as the worker is started, before the archive exists; a
                // failure inside the worker is only traced and never reaches the caller. The file
                // list, flag and archive name are kept in static fields, so a second call before
                // the first worker finishes replaces what the first worker reads.
                if (outPutArchivName != string.Empty && fileNames != null && fileNames.Count > 0)
                {
                    ZipFileNameDictionary = fileNames;
                    ZipFileRemoveAllSources = removeSourceFile;
                    ZipOutputArchivName = outPutArchivName;

                    BackgroundWorker zipWorker = new BackgroundWorker();
                    zipWorker.DoWork += new DoWorkEventHandler(ZipFilesDoWork);
                    zipWorker.WorkerSupportsCancellation = false;
                    zipWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(ZipFilesRunWorkerCompleted);
                    zipWorker.RunWorkerAsync();
                    return true;
                }
            }
            catch (Exception ex)
            {
                Tracer.Trace(4, " FileStorage", "ZipFiles", ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Zips the files do work.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.ComponentModel.DoWorkEventArgs"/> instance containing the event data.</param>
        private static void ZipFilesDoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                using (ZipFile zip = new ZipFile())
                {
                    zip.SaveProgress += new EventHandler<SaveProgressEventArgs>(ZipSaveProgress);

                    // create a ZipEntry for each file:
                    foreach (KeyValuePair<string, string> file in ZipFileNameDictionary)
                    {
                        // The value is the file on disk (possibly renamed by GetUniqueFilename);
                        // the entry name is taken from the key, so the archive always shows the
                        // preferred name, e.g. "Data_SN40011661.txt" even if
                        // "Data_SN400116611.txt" was written.
                        ZipEntry entry = zip.AddFile(file.Value, "");
                        entry.FileName = new FileInfo(file.Key).Name;
                        entry.Comment = "Added by " + GlobalNames.HmiProductVersion.HmiName + " " + GlobalNames.HmiProductVersion.HmiVersionNumber;

                    }
                    // The host name comes from DNS; a failure there ends the save without an
                    // archive and is only traced.
                    zip.Comment = string.Format("This zip archive was created by the FLOWgate500 '{0}'", Dns.GetHostName());
                    zip.Save(ZipOutputArchivName);
                    e.Result = true;
                }
            }
            catch (Exception ex)
            {
                Tracer.Trace(4, " FileStorage", "ZipFiles", ex.Message);
            }
        }

        /// <summary>
        /// Handles the RunWorkerCompleted event of the zipWorker control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.ComponentModel.RunWorkerCompletedEventArgs"/> instance containing the event data.</param>
        private static void ZipFilesRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Deletes the dictionary values, which are the files actually written to disk, not the
            // keys, and only once the archive has been saved, so a failed zip keeps its sources.
            if (ZipFileRemoveAllSources && e.Result != null)
            {
                if (ZipFileNameDictionary.Keys.Count > 0)
                {
                    string[] rmFilesZip = new string[ZipFileNameDictionary.Values.Count];
                    ZipFileNameDictionary.Values.CopyTo(rmFilesZip, 0);
                    RemoveFiles(rmFilesZip);
                }
            }
        }

        /// <summary>
        /// Zips the save progress.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="Ionic.Zip.SaveProgressEventArgs"/> instance containing the event data.</param>
        private static void ZipSaveProgress(object sender, Ionic.Zip.SaveProgressEventArgs e)
        {
            // Progress values are read but not yet reported anywhere.
            int filesize = e.EntriesSaved;
            int totalSource = ZipFileNameDictionary.Count;
        }
    }

    /// <summary>
    /// Per-table options for the delimited export; the defaults give tab-separated "txt" files with
    /// headers and no quoting.
    /// </summary>
    public class TableStoreInstruction
    {
        public TableStoreInstruction()
        {
            TableName = "";
            
            FileExtension = "txt";
            ListSeperator = '\t';
            
            SpezialValueSeperatorLeft = "";
            SpezialValueSeperatorRight = "";

            // An empty string means no column names are shortened.
            ColumnNameRemoveStringAt = "";
            ColumnHeaders = true;
        }

        public bool ColumnHeaders 
        { get; set; }
        public string ColumnNameRemoveStringAt 
        { get; set; }
        public string FileExtension 
        { get; set; }
        public char ListSeperator 
        { get; set; }
        public string SpezialValueSeperatorLeft 
        { get; set; }
        public string SpezialValueSeperatorRight
        { get; set; }
        public string TableName
        { get; set; }
    }
}
