/*
 * Holds fixed names, limits, SQL templates and paths as static properties, and instance helpers
 * for persistence. Typed settings and per-run parameters are read and written through
 * AutomationDataContext. Settings rows are keyed by set, record ID and name, with the value
 * serialized either as an XML string or as binary. The class also saves and loads whole objects as
 * XML files named after their type, and keeps read-once text files in a Cache folder. It also
 * edits option dictionaries stored as XML or JSON strings. Each database method opens and disposes
 * its own data context; the only instance field is the JSON serializer.
 */
using Automation.Foundation.Common;
using Automation.Foundation.Data;
using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.IO;
using System.Linq;
using System.Web.Script.Serialization;
using System.Xml.Serialization;

namespace Automation.Foundation {
	public class SettingsService {
		public static string Manufacturer {
			get { return ("NAS"); }
		}
		public static string LocalDBFolder {
			get { return ("Data"); }
		}
		public static string LocalDBName {
			get { return ("Automation.mdf"); }
		}
		public static int PollingFrequencyMS {
			get { return (5000); }
		}
		public static int MaxProcesses {
			get { return (10); }
		}
		public static int MaxLogStringSize {
			get { return (50000); }
		}
		public static int MaxInputStringSize {
			get { return (50000); }
		}
		public static int TrialPeriod {
			get { return (60); }
		}
		public static int WarningPeriod {
			get { return (15); }
		}
		public static string KeyKey {
			get { return ("InstallValue"); }
		}
		public static string InstallLocation {
			get { return ("InstallLocation"); }
		}
		public static string UniqueID {
			get { return ("UniqueID"); }
		}
		public static string SubjectTaskName {
			get { return ("[TaskName]"); }
		}
		public static string AutmationExecutableName {
			get { return ("Task"); }
		}
		public static string EmailPasswordSalt {
			get { return "Task Automation"; }
		}
		public static string RunExecOrScriptContractName {
			get { return ("Automation.Foundation.AdminTasks.RunExecOrScript"); }
		}
		public static string CallApiUrlContractName {
			get { return ("Automation.Foundation.AdminTasks.CallApiUrl"); }
		}
		public static string LoadTaskFilesContractName {
			get { return ("Automation.Foundation.AdminTasks.LoadTaskFiles"); }
		}
		public static string ProductSubscriptionContractName {
			get { return ("Automation.Foundation.AdminTasks.ProductSubscription"); }
		}
		public static string KillRunningTaskContractName {
			get { return ("Automation.Foundation.AdminTasks.KillRunningTask"); }
		}
		/// <summary>
		/// Composite-format template: going by its WHERE clause, {0} takes a run ID and {1} a
		/// schedule task ID. It copies ParameterXml and ParameterBinary from the schedule's task
		/// parameters onto that run's parameters, matched on ParameterID.
		/// </summary>
		public static string UpdateParametersCommand {
			get { return ("UPDATE nas_RunParameters SET ParameterXml = d.ParameterXml, ParameterBinary = d.ParameterBinary " +
				"FROM nas_RunParameters a " +
				"INNER JOIN nas_RunLog b ON a.RunID = b.RunID " +
				"INNER JOIN nas_ScheduleTasks c ON b.TaskID = c.TaskID " +
				"INNER JOIN nas_ScheduleTaskParameters d ON c.ScheduleTaskID = d.ScheduleTaskID AND a.ParameterID = d.ParameterID " +
				"WHERE a.RunID = {0} AND c.ScheduleTaskID = {1}"); }
		}
		/// <summary>
		/// Keeps the newest {0} runs of each task: ROW_NUMBER numbers each task's runs by RunID
		/// descending, and rows numbered above {0} are deleted. With {0} = 5, a task with 8 runs
		/// loses its 3 lowest RunIDs.
		/// </summary>
		public static string CleanUpRunLogCommand {
			get { return ("delete from  rl " +
				"from [dbo].[nas_RunLog] rl " +
				"join ( " +
				"select " +
				"RunID " +
				",ROW_NUMBER() over (Partition by [TaskID] order by [RunID] desc) as rcount " +
				"from [dbo].[nas_RunLog] " +
				") r on rl.RunID = r.RunID where rcount > {0}"); }
		}
		/// <summary>
		/// Save and Load both put their XML files in this folder, under the common application data
		/// path.
		/// </summary>
		public static string CommonDataForlder {
			get { return (Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), Manufacturer)); }
		}
		public static string ActivationServiceAddress {
			get {
				return ("https://activation.example/ActivationService/ActivationService.svc");
			}
		}
		/// <summary>
		/// Relative name; the cache methods combine it with the process's current directory, so the
		/// cache location follows the working directory.
		/// </summary>
		public static string RunCashPath {
			get {
				return ("Cache");
			}
		}
		public static string InputFilePathVariableName {
			get { return ("INPUT_FILE_PATH"); }
		}
		public static string OutputFilePathVariableName {
			get { return ("OUTPUT_FILE_PATH"); }
		}
		public static string OutputFlag {
			get { return ("OUTPUT_FLAG"); }
		}

		/// <summary>
		/// Shared by every JSON option method below.
		/// </summary>
		private JavaScriptSerializer serializer = new JavaScriptSerializer();

		/// <summary>
		/// The file is named key + ".txt" and the full path is returned. File.WriteAllText does not
		/// create folders, so the Cache folder must already exist.
		/// </summary>
		public string WriteCache(string key, string value) {
			String fp = Path.Combine(Directory.GetCurrentDirectory(), SettingsService.RunCashPath, key + ".txt");
			WriteCacheFile(fp, value);
			return (fp);
		}

		public string ReadCache(string key) {
			return ReadCacheFile(Path.Combine(Directory.GetCurrentDirectory(), SettingsService.RunCashPath, key + ".txt"));
		}

		public void WriteCacheFile(string path, string value) {
			File.WriteAllText(path, value);
		}

		/// <summary>
		/// Read-once: the file is deleted after reading, so a second read of the same key returns
		/// null.
		/// </summary>
		public string ReadCacheFile(string path) {
			if (File.Exists(path)) {
				string returnStr = File.ReadAllText(path);
				File.Delete(path);
				return (returnStr);
			}
			else {
				return (null);
			}
		}

		public void DeleteCacheFile(string path) {
			if (!string.IsNullOrEmpty(path) && File.Exists(path)) {
				File.Delete(path);
			}
		}
		/// <summary>
		/// Unlike WriteCache and ReadCache, no ".txt" is appended; fileName is used as given.
		/// </summary>
		public string CacheFilePath(string fileName) {
			return Path.Combine(Directory.GetCurrentDirectory(), SettingsService.RunCashPath, fileName);
		}
		/// <summary>
		/// Get parameter by setting key, run and specified type.
		/// </summary>
		/// <typeparam name="T">Type of the value to retrieve.</typeparam>
		/// <param name="name">Setting key value.</param>
		/// <param name="run_id">Current RUN_ID</param>
		/// <returns>Value of specified type, or defaul value, or default value of the specified type.</returns>
		public T GetParameter<T>(string name, long run_id, T defaultValue) {
			// Matches rows by run ID and by the task parameter's ObjectMemberName. Single throws
			// if more than one row matches, and Any followed by Single runs the query twice.
			T returnValue;
			using (AutomationDataContext data = new AutomationDataContext(ConnString.Automation)) {
				IQueryable<RunParameter> runParameters = from m in data.RunParameters where m.RunID == run_id && m.TaskParameter.ObjectMemberName == name select m;
				if (runParameters.Any()) {
					returnValue = Serialization.DeserializeFromString<T>(runParameters.Single().ParameterXml);
				}
				else {
					returnValue = defaultValue;
					// typeof(T).Name gives "String" or "Byte[]", lowered here for the test. A
					// missing string parameter with a null default therefore comes back as a
					// deserialized empty string, and a byte[] as an empty array.
					if (returnValue == null && typeof(T).Name.ToLower() == "string") {
						returnValue = Serialization.DeserializeFromString<T>(Serialization.SerializeToString(string.Empty));
					}
					if (returnValue == null && typeof(T).Name.ToLower() == "byte[]") {
						returnValue = Serialization.DeserializeFromString<T>(Serialization.SerializeToString(new byte[0]));
					}
				}
			}
			return (returnValue);
		}

		public T GetParameter<T>(string name, long run_id) {
			return (GetParameter<T>(name, run_id, default(T)));
		}


		/// <summary>
		/// Determine if a setting value exists.
		/// </summary>
		/// <param name="settingID"></param>
		/// <param name="recordID">Either 1 for Application or ID from another table.</param>
		/// <param name="columnName"></param>
		/// <returns>T/F If exists.</returns>
		public bool Exists(SettingSet settingID, int recordID, string columnName) {
			using (AutomationDataContext data = new AutomationDataContext(ConnString.Automation)) {
				// The set, record and name triple is the same key used by GetSetting and
				// SetSetting.
				return data.Settings.Where(m => m.SetID == (int)settingID && m.KeyID == recordID && m.Name == columnName).Any();
			}
		}

		/// <summary>
		/// Gets a setting from the database, if it's not there, user default value.
		/// </summary>
		/// <typeparam name="T">Type of the value that we're retrieving.</typeparam>
		/// <param name="settingID">Enumerated list of SettingSet, Parent of the KeyID property.</param>
		/// <param name="recordID">Either 1 for Application or ID from another table.</param>
		/// <param name="columnName">Name of the setting to retrieve.</param>
		/// <param name="defaultValue">Default value that is returned if the setting doesn't exist.</param>
		/// <returns>Setting value that is in the database or the default if it's not there.</returns>
		public T GetSetting<T>(SettingSet settingID, int recordID, string columnName, T defaultValue, bool binary) {
			T returnValue;
			using (AutomationDataContext data = new AutomationDataContext(ConnString.Automation)) {
				IQueryable<Setting> settings = data.Settings.Where(m => m.SetID == (int)settingID && m.KeyID == recordID && m.Name == columnName);
				// The binary flag picks the column: ValueBinary when true, ValueXml otherwise. It
				// must match the flag used when the value was written by SetSetting.
				if (binary) {
					if (settings.Any()) {
						Binary binaryStore = settings.First().ValueBinary;
						// First tolerates duplicate rows here; a row whose binary column is null
						// gives defaultValue.
						returnValue = (binaryStore == null) ? defaultValue : (T)Serialization.DeserializeFromBinary(binaryStore.ToArray());
					}
					else {
						returnValue = defaultValue;
						Serialization.SerializeToBinary(defaultValue);
					}
				}
				else {
					if (settings.Any()) {
						// Single here throws if the set, record and name triple matches more than
						// one row.
						returnValue = Serialization.DeserializeFromString<T>(settings.Single().ValueXml);
					}
					else {
						returnValue = defaultValue;
						// The same string and byte[] fallbacks as GetParameter apply; other types
						// return defaultValue unchanged.
						if (returnValue == null && typeof(T).Name.ToLower() == "string") {
							returnValue = Serialization.DeserializeFromString<T>(Serialization.SerializeToString(string.Empty));
						}
						else if (returnValue == null && typeof(T).Name.ToLower() == "byte[]") {
							returnValue = Serialization.DeserializeFromString<T>(Serialization.SerializeToString(new byte[0]));
						}
						else {
							Serialization.SerializeToString(returnValue);
						}
					}
				}
			}
			return (returnValue);
		}

		/// <summary>
		/// Gets a setting from the database, if it's not there, returns the default or default of the type value.
		/// </summary>
		/// <typeparam name="T">Type of the value to retrieve.</typeparam>
		/// <param name="settingID"></param>
		/// <param name="recordID">Either 1 for Application or ID from another table.</param>
		/// <param name="columnName">Setting name.</param>
		/// <returns>Setting value that is in the database or the default if it's not there.</returns>
		public T GetSetting<T>(SettingSet settingID, int recordID, string columnName, T defaultValue) {
			return (GetSetting<T>(settingID, recordID, columnName, defaultValue, false));
		}

		public T GetSetting<T>(SettingSet settingID, int recordID, string columnName) {
			return (GetSetting<T>(settingID, recordID, columnName, default(T), false));
		}

		/// <summary>
		/// Application-level shortcuts always use SettingSet.Application with record ID 1, as the
		/// documented convention for application settings.
		/// </summary>
		public T GetSetting<T>(string columnName) {
			return (GetSetting<T>(SettingSet.Application, 1, columnName, default(T), false));
		}

		public T GetSetting<T>(string columnName, T defaultValue) {
			return (GetSetting<T>(SettingSet.Application, 1, columnName, defaultValue, false));
		}

		public T GetSetting<T>(SettingSet stuctureID, int recordID, string columnName, bool binary) {
			return (GetSetting<T>(stuctureID, recordID, columnName, default(T), binary));
		}
		public T GetSetting<T>(string columnName, bool binary) {
			return (GetSetting<T>(SettingSet.Application, 1, columnName, default(T), binary));
		}

		public T GetSetting<T>(string columnName, T defaultValue, bool binary) {
			return (GetSetting<T>(SettingSet.Application, 1, columnName, defaultValue, binary));
		}

		/// <summary>
		/// Works as an upsert: it updates the first matching row or inserts a new one, and a single
		/// SubmitChanges saves either. Writing one value column nulls the other, so a setting
		/// switched between binary and XML keeps only the latest form. KeyTypeID is overwritten on
		/// update.
		/// </summary>
		public void SetSetting(SettingSet settingID, int recordID, string columnName, object value, SettingKeyType keyType, bool binary) {
			using (AutomationDataContext data = new AutomationDataContext(ConnString.Automation)) {
				IQueryable<Setting> settings = data.Settings.Where(m => m.SetID == (int)settingID && m.KeyID == recordID && m.Name == columnName);
				if (binary) {
					byte[] bytes = Serialization.SerializeToBinary(value);
					if (settings.Any()) {
						Setting settingRow = settings.First();
						settingRow.Binary = binary;
						settingRow.KeyTypeID = (int)keyType;
						settingRow.ValueBinary = bytes;
						settingRow.ValueXml = null;
					}
					else {
						Setting settingRow = new Setting {
							SetID = (int)settingID,
							KeyID = recordID,
							Name = columnName,
							ValueBinary = bytes,
							Binary = binary,
							KeyTypeID = (int)keyType,
							ValueXml = null
						};
						data.Settings.InsertOnSubmit(settingRow);
					}
				}
				else {
					string valueString = Serialization.SerializeToString(value);
					if (settings.Any()) {
						Setting settingRow = settings.First();
						settingRow.Binary = binary;
						settingRow.ValueXml = valueString;
						settingRow.KeyTypeID = (int)keyType;
						settingRow.ValueBinary = null;
					} else {
						Setting settingRow = new Setting {
							SetID = (int)settingID,
							KeyID = recordID,
							Name = columnName,
							ValueXml = valueString,
							KeyTypeID = (int)keyType,
							Binary = binary,
							ValueBinary = null
						};
						data.Settings.InsertOnSubmit(settingRow);
					}
				}
				data.SubmitChanges();
			}
		}
		public void SetSetting(SettingSet settingID, int recordID, string columnName, object value, SettingKeyType keyType) {
			SetSetting(settingID, recordID, columnName, value, keyType, false);
		}
		public void SetSetting(SettingSet settingID, int recordID, string columnName, object value) {
			SetSetting(settingID, recordID, columnName, value, SettingKeyType.General, false);
		}
		public void SetSetting(string columnName, object value, SettingKeyType keyType) {
			SetSetting(SettingSet.Application, 1, columnName, value, keyType, false);
		}
		public void SetSetting(string columnName, object value) {
			// Goes through the four-argument overload, which ends with SettingKeyType.General and
			// XML storage.
			SetSetting(SettingSet.Application, 1, columnName, value);
		}
		public void SetSetting(SettingSet settingID, int recordID, string columnName, object value, bool binary) {
			SetSetting(settingID, recordID, columnName, value, SettingKeyType.General, binary);
		}
		public void SetSetting(string columnName, object value, SettingKeyType keyType, bool binary) {
			SetSetting(SettingSet.Application, 1, columnName, value, keyType, binary);
		}


		/// <summary>
		/// Removes every named setting under the set and record in one submit, e.g. all settings
		/// stored for one task ID.
		/// </summary>
		public void DeleteSettingSet(SettingSet settingID, int recordID) {
			using (AutomationDataContext data = new AutomationDataContext(ConnString.Automation)) {
				data.Settings.DeleteAllOnSubmit(data.Settings.Where(m => m.SetID == (int)settingID && m.KeyID == recordID));
				data.SubmitChanges();
			}
		}

		public void DeleteSettingColumn(SettingSet settingID, int recordID, string columnName) {
			using (AutomationDataContext data = new AutomationDataContext(ConnString.Automation)) {
				data.Settings.DeleteAllOnSubmit(data.Settings.Where(m => m.SetID == (int)settingID && m.KeyID == recordID && m.Name == columnName));
				data.SubmitChanges();
			}
		}

		/// <summary>
		/// The file is named type.Name + ".xml" and overwritten each time, so two types sharing a
		/// simple name in different namespaces share a file. The method returns true or throws;
		/// failures are rethrown as a plain Exception carrying only the original message.
		/// </summary>
		public bool Save(Object settings) {
			StreamWriter writer = null;
			bool success = false;
			Type type = settings.GetType();
			try {
				XmlSerializer xmlWrite = new XmlSerializer(type);

				String dataFolder = SettingsService.CommonDataForlder;
				if (!Directory.Exists(dataFolder)) {
					Directory.CreateDirectory(dataFolder);
				}
				// The data folder is created above first because StreamWriter does not create
				// missing folders.
				writer = new StreamWriter(Path.Combine(dataFolder, type.Name + ".xml"), false);
				xmlWrite.Serialize(writer, settings);
				writer.Close();
				success = true;
			}
			catch (Exception ex) {
				if (writer != null) writer.Close();
				throw (new Exception(ex.Message));
			}

			return (success);
		}

		/// <summary>
		/// A missing file and any read or deserialization error both return default(T), so callers
		/// get null for reference types and cannot tell the two cases apart.
		/// </summary>
		public T Load<T>() {
			XmlSerializer xmlRead = null;
			FileStream readStream = null;
			String dataFolder = SettingsService.CommonDataForlder;
			Type type = typeof(T);
			String fileName = Path.Combine(dataFolder, type.Name + ".xml");
			try {
				xmlRead = new XmlSerializer(type);
				if (File.Exists(fileName)) {
					readStream = File.OpenRead(fileName);
					T toReturn = (T)xmlRead.Deserialize(readStream);
					readStream.Close();
					return (toReturn);
				}
				else {
					return (default(T));
				}
			}
			catch (Exception) {
				if (readStream != null) readStream.Close();
				return (default(T));
			}
		}

		#region Xml to support option record
		/// <summary>
		/// Get an Options Xml field, with specified options data
		/// </summary>
		/// <typeparam name="T">Type of the value to retrieve.</typeparam>
		/// <param name="key">Option data key.</param>
		/// <param name="optionsXml">Xml value of the option record.</param>
		/// <returns>Option value if exists, else default value.</returns>
		public T GetOptionXML<T>(string key, string optionsXml) {
			// The stored object is cast straight to T; a value boxed as a different type, such as
			// an int read as long, throws InvalidCastException.
			T option = default(T);
			if (optionsXml != null && optionsXml.Trim() != string.Empty) {
				SerializableDictionary<string, object> options = Serialization.DeserializeFromString<SerializableDictionary<string, object>>(optionsXml);
				if (options.TryGetValue(key, out object result)) {
					option = (T)result;
				}
			}
			return (option);
		}
		/// <summary>
		/// Set an option key, value pair in the specified Xml options data.
		/// </summary>
		/// <param name="key">Option data key.</param>
		/// <param name="value">Option data value.</param>
		/// <param name="optionsXml">Xml to apply change to.</param>
		/// <returns>Xml option record with the set value.</returns>
		public string SetOptionXML(string key, object value, string optionsXml) {
			// A null or blank input starts a new dictionary, so the result always holds at least
			// the key just set.
			SerializableDictionary<string, object> options;
			if (optionsXml != null && optionsXml.Trim() != string.Empty) {
				options = Serialization.DeserializeFromString<SerializableDictionary<string, object>>(optionsXml);
			}
			else {
				options = new SerializableDictionary<string, object>();
			}
			// Has the field already been set? Then it's in the records
			if (options.Keys.Any(m => m == key)) {
				options[key] = value;
			}
			else {
				options.Add(key, value);
			}
			return Serialization.SerializeToString(options);
		}

		public bool ExistsOptionXML(string key, string optionsXml) {
			if (optionsXml != null && optionsXml.Trim() != string.Empty) {
				SerializableDictionary<string, object> options = Serialization.DeserializeFromString<SerializableDictionary<string, object>>(optionsXml);
				if (options.ContainsKey(key)) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Returns null both for blank input and when removing the key leaves the dictionary empty,
		/// e.g. deleting the only key yields null rather than an empty dictionary.
		/// </summary>
		public string DeleteOptionXML(string key, string optionsXml) {
			if (optionsXml != null && optionsXml.Trim() != string.Empty) {
				SerializableDictionary<string, object> options = Serialization.DeserializeFromString<SerializableDictionary<string, object>>(optionsXml);
				if (options.ContainsKey(key)) {
					options.Remove(key);
				}
				if (options.Count == 0) {
					return null;
				}
				return Serialization.SerializeToString(options);
			}
			return null;
		}
		#endregion // Xml
		#region Json to support option record
		/// <summary>
		/// Parse an Options Json field, with specified options data
		/// </summary>
		/// <typeparam name="T">Type of the value to retrieve.</typeparam>
		/// <param name="key">Option data key.</param>
		/// <param name="optionsJson">Json value of the option record.</param>
		/// <returns>Option value if exists, else default value, else default of the specified type.</returns>
		public T GetOptionJson<T>(string key, string optionsJson, T defaultValue) {
			// JavaScriptSerializer returns a whole number that fits in int as a boxed int and
			// nested objects as dictionaries, so GetOptionJson<long> on a stored 5 throws
			// InvalidCastException.
			T option = defaultValue;
			if (optionsJson != null && optionsJson.Trim() != string.Empty) {
				Dictionary<string, object> options = serializer.Deserialize<Dictionary<string, object>>(optionsJson);
				if (options.TryGetValue(key, out object result)) {
					option = (T)result;
				}
			}
			return (option);
		}
		public T GetOptionJson<T>(string key, string optionsJson) {
			return (GetOptionJson<T>(key, optionsJson, default(T)));
		}

		/// <summary>
		/// Blank or null JSON counts as having no keys.
		/// </summary>
		public bool ExistsOptionJson(string key, string optionsJson) {
			if (optionsJson != null && optionsJson.Trim() != string.Empty) {
				Dictionary<string, object> options = serializer.Deserialize<Dictionary<string, object>>(optionsJson);
				if (options.ContainsKey(key)) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Follows the same null rules as DeleteOptionXML: blank input or an emptied dictionary
		/// gives null.
		/// </summary>
		public string DeleteOptionJson(string key, string optionsJson) {
			if (optionsJson != null && optionsJson.Trim() != string.Empty) {
				Dictionary<string, object> options = serializer.Deserialize<Dictionary<string, object>>(optionsJson);
				if (options.ContainsKey(key)) {
					options.Remove(key);
				}
				if (options.Count == 0) {
					return null;
				}
				return serializer.Serialize(options);
			}
			return null;
		}

		/// <summary>
		/// Blank input starts an empty dictionary; an existing key is overwritten and a new one is
		/// added, and the result is always a JSON object string.
		/// </summary>
		public string SetOptionJson(string key, object value, string optionsJson) {
			Dictionary<string, object> options;
			if (optionsJson != null && optionsJson.Trim() != string.Empty) {
				options = serializer.Deserialize<Dictionary<string, object>>(optionsJson);
			}
			else {
				options = new Dictionary<string, object>();
			}
			// Has the field already been set? Then it's in the records
			if (options.Keys.Any(m => m == key)) {
				options[key] = value;
			}
			else {
				options.Add(key, value);
			}
			return serializer.Serialize(options);
		}
		#endregion // Json
	}
}
