/*
 * Client side of a sync with an SFTP exchange. Incoming result PDFs are pulled into the local
 * inbox and renamed to a dot-separated form that DataSynchronizer parses. New orders are turned
 * into XML under a tilde-separated name and uploaded. Most IClientAccess lookups return empty
 * tables or default rows. SendToFTP separately drains *.Order JSON files from the outbox, first
 * re-queuing leftover *.Pending files, and uses _isRunning to block overlapping runs.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Serialization;
using CORE;
using CORE.Interfaces;
using CORE.Repositories;
using CORE.RequestAndResponses;
using CORE.Synchronizing;
using CORE.Support;
using Newtonsoft.Json;
using PnP;
using PnP.SyncSide;

namespace Velvirex.SyncSide
{
	public class ClientAccess : IClientAccess
	{
		private AppSettings Settings => Common.Settings;
		private string ClientCode => Settings.ClientCode;
		private string InboxLocation => Common.InboxLocation;
		private ILogger Logger => Common.Logger;
		/// <summary>
		/// True while SendToFTP runs; a call that arrives meanwhile returns at once instead of
		/// processing the outbox twice.
		/// </summary>
		private bool _isRunning;

        public DataTable StaticDataTable;

		public ClientAccess()
		{
			// Reading Settings here loads the JSON settings file, or writes a default one, the
			// first time a ClientAccess is built.
			DataAccess = new SFTPDataAccess(Settings);
		}

		public TimeZoneInfo TimeZone => TimeZoneInfo.FindSystemTimeZoneById("Central Standard Time");
        public string ModelKey => "e8e47d05-ac9a-41e5-b907-e5f40d590d9e";
		public bool MustHaveContact => true;
		public bool SyncAllPatients => false;
		internal SFTPDataAccess DataAccess { get; }

        #region IClientAccess Required Methods

		public object GetNextHotStamp()
		{
			return Encoding.UTF8.GetBytes(DateTime.Now.ToString());
		}
		public void InformLabPersonal(SynchronizeProcessInfo info)
		{
			// This method is for sending any information back to the client in the event something failed.
		}
		public MessageResponse IsOnline()
		{
			return DataAccess.IsOnline(false);
		}
		/// <summary>
		/// All four parameters are ignored, and the returned table is always empty. The work is the
		/// side effect of leaving renamed *.Pending files in the inbox. Only names starting with
		/// the prefix, a tilde, the client code and a tilde are fetched, and of those only *.pdf
		/// files are renamed.
		/// </summary>
		public DataTable GetUpdatesFor(string tableName, string uniqueKeyField, object hotStamp, int pageNumber)
		{
			var baseFileName = FileNameStartsWith + "~" + Settings.ClientCode + "~";
			DataAccess.GetFilesFromInbox(baseFileName, InboxLocation);
			var resultFiles = Directory.GetFiles(InboxLocation, baseFileName + "*.pdf");
			foreach (var filePath in resultFiles)
			{
				var fileName = Path.GetFileName(filePath);
				try
				{
					// An empty name means the file had too few tilde-separated parts. It is parked
					// as .ISSUE, e.g. x.pdf becomes x.ISSUE, so later runs skip it.
					var newFileName = RenameFileFromClient(fileName);
					if (string.IsNullOrEmpty(newFileName))
					{
						var newErrorFileName = Path.ChangeExtension(filePath, ".ISSUE");
						File.Move(filePath, newErrorFileName);
						continue;
					}					
					var savePath = Path.Combine(InboxLocation, newFileName);
					// File.Move throws when the target exists, so an earlier pending file with the
					// same name is replaced by the newer download.
					if (File.Exists(savePath))
						File.Delete(savePath);
					File.Move(filePath, savePath);
				}
				catch (Exception ex)
				{
					// Any failure, including a result name with no dot, parks the file as .ISSUE.
					// An older .ISSUE of the same name is removed first, because File.Move would
					// throw on it.
					var newFileName = Path.ChangeExtension(filePath, ".ISSUE");
					if (File.Exists(newFileName))
						File.Delete(newFileName);
					File.Move(filePath, newFileName);
					Logger.LogError("There was an error with retrieving files from the FTP:\nError: " + ex.Message + "\nFile: " + fileName + "\nStack: ClientAccess.GetUpdatesFor");
				}
			}

			return new DataTable();
		}
		public void CleanUpIfNeeded()
		{
			return;
		}
		/// <summary>
		/// The journal key is the inbox file's full path, as GetNextJournals sets JournalRecordKey,
		/// so this removes the processed report.
		/// </summary>
		public void SetArchiveJournalRecord(string journalKey)
		{
			//walks like it doesn't do anything, but, does do the delete
			File.Delete(journalKey);
		}
		public void SetProcessingJournalRecord(string journalKey)
		{
			return;
		}
		public DataRow GetFacilityInfo(string uniqueKey)
		{
			return default;
		}
		public DataTable GetActiveFacilities(int pageNumber)
		{
			return new DataTable();
		}
		public DataTable GetTestsForOrder(string folderNo)
		{
			return new DataTable();
		}
		public DataRow GetTestInfo(string clientUniqueKey)
		{
			return default;
		}
		public DataTable GetAllTests(int pageNumber)
		{
			return new DataTable();
		}
		public DataTable GetUpdatesForTest(object hotStamp, int pageNumber)
		{
			return new DataTable();
		}
		public DataRow GetContactInfo(string clientUniqueKey)
		{
			return default;
		}
		public DataTable GetContactsForFacility(string rasClientID, int page)
		{
			return new DataTable();
		}
		public DataTable GetContactsForTestOrder(string folderNo)
		{
			return new DataTable();
		}
		public DataTable GetPatientsForFacility(string rasClientId, int pageNumber)
		{
			return new DataTable();
		}
		public DataTable GetPatientInsurance(string patientId)
		{
			return new DataTable();
		}
		public DataRow GetPatientInfo(string patientId)
		{
			return default;
		}
        public MessageResponse BeforeUpdateToTestOrder(string clientKey)
		{
			return MessageResponse.IsSuccessful();
		}
		public DataTable GetTestsForTestOrder(string folderNo)
		{
			return new DataTable();
		}
		public DataTable GetTestOrdersForFacility(string rasClientId, int pageNumber)
		{
			return new DataTable();
		}
		public DataRow GetTestOrder(string clientUniqueKey)
		{
			return default;
		}
		public DataRow GetReportInfo(string clientUniqueKey)
		{
			return default;
		}
		public DataTable GetReportsForTestOrder(string folderNo)
		{
			return new DataTable();
		}
        public string GetReport(string starDoc)
        {
            return string.Empty;
        }
		public DataRow GetStaticDataInfo(string clientUniqueKey)
		{
			return default;
		}
		/// <summary>
		/// The table is loaded first, so a missing StaticData.xml throws for any category. "Race"
		/// gets the whole cached table, not only rows whose Category column says Race. Every other
		/// category gets an empty table.
		/// </summary>
		public DataTable GetStaticDataFor(string category)
		{
			GetStaticDataTable();
			switch (category)
			{
				case "Race":
					return StaticDataTable;
				default:
					return new DataTable();
			}
		}
        public DataTable GetStaticDataTable()
        {
            if (StaticDataTable == null)
            {
                string file = Path.Combine(Common.AppPath, "StaticData.xml");
                if (!File.Exists(file))
                {
                    throw new Exception("Missing StaticData.xml!!!!");
                }

                // Columns are declared before ReadXml so the loaded values take these types. The
                // final AcceptChanges leaves the loaded rows Unchanged. If the file was absent,
                // the throw above leaves StaticDataTable null and the next call retries.
                StaticDataTable = new DataTable("StaticData");
                StaticDataTable.Columns.Add("ID", typeof(int));
                StaticDataTable.Columns.Add("Category", typeof(string));
                StaticDataTable.Columns.Add("Display", typeof(string));
                StaticDataTable.Columns.Add("Key", typeof(string));
                StaticDataTable.Columns.Add("Sorter", typeof(int));
                StaticDataTable.AcceptChanges();
                StaticDataTable.ReadXml(file);
                StaticDataTable.AcceptChanges();
            }
            return StaticDataTable;
        }
		public DataTable CreateResultsTable()
		{
			var tbl = new DataTable();
			tbl.Columns.Add("KeyField");
			tbl.Columns.Add("Source");
			tbl.AcceptChanges();
			return tbl;
		}

		/// <summary>
		/// Splitting on '~' also splits the prefix, so part 0 is InterPartner, part 1 is CV19_LWP
		/// and part 2 is the client code; at least 11 parts are needed. For example,
		/// A~B~C~3~4~5~TS~7~D1~RES~R9.pdf gives D1.R9.TS.RES.pdf.Pending, the dot layout
		/// DataSynchronizer parses back.
		/// </summary>
		private string RenameFileFromClient(string fileName)
		{
            var pieces = fileName.Split(new char[] { '~' });
            if (pieces.Length < 11)
            {
                Logger.LogError("The file " + fileName + " is not named in the correct format!  Please check on the file.");
                return string.Empty;
            }
            else
            {
                var timestamp = pieces[6];
                var deIdentifier = pieces[8];
                var orderResult = pieces[9];
                var resultFileName = pieces[10];

                // Only the text between the first and second dot becomes the extension, so
                // R9.a.pdf gives R9 and a. A name with no dot throws IndexOutOfRangeException,
                // which GetUpdatesFor catches.
                var resultID = resultFileName.Split(new char[] { '.' })[0];
                var extension = resultFileName.Split(new char[] { '.' })[1];
                
                var newFileName = deIdentifier + "." + resultID + "." + timestamp + "." + orderResult + "." + extension + ".Pending";
                return newFileName;
            }
		}

		/// <summary>
		/// The state parameter matches System.Threading.TimerCallback and is not used. The outbox
		/// is rescanned until no *.Order file remains. The loop ends because each file is either
		/// deleted after a good upload or renamed to .ERROR; an offline connection aborts the run
		/// instead.
		/// </summary>
		protected virtual void SendToFTP(Object state)
		{
			if (_isRunning)
				return;

			_isRunning = true;
			try
			{
				DataAccess.IsOnline(true);
				RedoPendingFiles();
				while (true)
				{
					var orderFiles = Directory.GetFiles(Common.OutboxLocation, "*.Order");
					if (orderFiles.Length == 0)
						break;
					var orderList = new List<Dictionary<string, object>>();
					foreach (var orderFilePath in orderFiles)
					{
						// Each order file must be a JSON object with a "key" entry. This lookup
						// sits outside the try, so a missing key ends the whole run through the
						// outer catch.
						var jsonObj = FileStorage.LoadFromFile<Dictionary<string, object>>(orderFilePath);
						var key = jsonObj["key"].ToString();
						var newOrderFilePath = CreateSendingFileName(key);

						try
						{
							StripNotNeeded(jsonObj);
							FileStorage.DumpToFile(newOrderFilePath, jsonObj);
							var response = DataAccess.SendFile(newOrderFilePath);
							// The tilde-named copy is removed whether or not the upload worked;
							// the source .Order file is deleted only after a good response.
							File.Delete(newOrderFilePath);
							if (response.IsGood)
								File.Delete(orderFilePath);
							else
								throw new Exception("Error: File Upload failed!\nError: " + response.Message + "\nStack: ClientAccess.SendToFtp");
						}
						catch (Exception ex)
						{
							// When the connection check also fails, the order stays as .Order for
							// a later run and the exception leaves the loop. Otherwise this file
							// alone is at fault, so it becomes .ERROR and the rest continue.
							var isFtpOnline = IsOnline();
							if (!isFtpOnline.IsGood)
							{
								File.Delete(newOrderFilePath);
								throw new Exception("FTP Offline with the following:\n\tError: " + isFtpOnline.Message + "\n\tStack:CientAccess.SendToFtp\n" + ex.ToString());
							}

							Common.Logger.LogError("ERROR: " + ex.Message + "\nFILE: " + Path.GetFileName(orderFilePath) + "\nSTACK: " + ex.StackTrace);
							var errorFilePath = Path.ChangeExtension(orderFilePath, ".ERROR");
							if (File.Exists(errorFilePath))
								File.Delete(errorFilePath);

							File.Move(orderFilePath, errorFilePath);
						}
					}
				}
			}
			catch (Exception ex) { Common.Logger.LogError(ex); throw; }
			finally
			{
				_isRunning = false;
			}
		}
		private void CleanPendingFiles()
		{
			var pendingFiles = Directory.GetFiles(Common.OutboxLocation, "*.Pending");
			foreach (var pendingFile in pendingFiles)
			{
				try { File.Delete(pendingFile); } catch { }
			}
		}
		/// <summary>
		/// A .Pending file whose .Order twin already exists is dropped; otherwise it is renamed
		/// back to .Order. Per-file errors are swallowed so one locked file does not stop the rest.
		/// </summary>
		private void RedoPendingFiles()
		{
			var pendingFiles = Directory.GetFiles(Common.OutboxLocation, "*.Pending");
			foreach (var pendingFile in pendingFiles)
			{
				try
				{
					var newFileName = Path.ChangeExtension(pendingFile, ".Order");
					if (File.Exists(newFileName))
						File.Delete(pendingFile);
					else
						File.Move(pendingFile, newFileName);

				}
				catch { }
			}
		}
		private DataTable jsonStringToTable(string jsonContent)
		{
			return JsonConvert.DeserializeObject<DataTable>(jsonContent);
		}
		public void ScheduleAction(Action action, DateTime executionTime)
		{
			// A time in the past gives a zero delay; a time 1.5 seconds ahead gives
			// Task.Delay(1500). The action runs in a continuation task that is not returned, so
			// its exceptions are not seen here.
			var targetTask = Task.Delay(Math.Max(0, (int)(executionTime - DateTime.Now).TotalMilliseconds));
			targetTask.ContinueWith(_ => action());
		}

		/// <summary>
		/// With ClientCode ABC, Environment Live, ExtensionType Order and key K1, this yields
		/// OutboxLocation/InterPartner~CV19_LWP~AIMSPlatform~ABC~Live~Live~yyyyMMddHHmmss~STOP~K1.order.
		/// The timestamp sits at tilde part 6, where RenameFileFromClient reads it on incoming
		/// names.
		/// </summary>
		private string CreateSendingFileName(string key)
		{
			var sendingJurisdiction = GetSendingJurisdiction();
			var receivingJurisdiction = GetReceivingJurisdiction();
			var sendingEnv = GetSendingEnvironment();
			var receivingEnv = GetReceivingEnvironment();
			var timestamp = DateTime.Now.ToString("yyyyMMddHHmmss");
            var filePath = FileNameStartsWith + "~" + //InterPartner~
				sendingJurisdiction + "~" + // AIMSPlatform~
				receivingJurisdiction + "~" +
				sendingEnv + "~" + // Live~
				receivingEnv + "~" + //Live~
				timestamp + "~" + //20201108210300~
				"STOP~" +//STOP~
				key + "." + Settings.ExtensionType.ToLower(); // BzVR000006.Order

			var outFile = Path.Combine(Common.OutboxLocation, filePath);
			return outFile;
		}

        /// <summary>
        /// The prefix itself contains a tilde, so it counts as two parts when a name is split on
        /// '~'.
        /// </summary>
        private string FileNameStartsWith { get{ return "InterPartner~CV19_LWP"; } }
		private string GetReceivingEnvironment()
		{
			return Settings.Environment;
		}
		
		private string GetSendingEnvironment()
		{
			return Settings.Environment;
		}
		
		private string GetReceivingJurisdiction()
		{
            return Settings.ClientCode;
		}
		
		private string GetSendingJurisdiction()
		{
			return "AIMSPlatform";
		}

		private string GetUseCase()
		{
			return "CV19_LWP";
		}

		/// <summary>
		/// Reshapes the order JSON in place before upload. testsSelected is copied from v9Tests
		/// only when absent, so an order lacking both throws KeyNotFoundException, which SendToFTP
		/// treats as a failed file.
		/// </summary>
		private void StripNotNeeded(Dictionary<string, object> jo)
		{
            var fieldsToRemove = new List<string>()
			{
			};
            foreach (var field in fieldsToRemove)
            {
                jo.Remove(field);
            }

            if (!jo.ContainsKey("testsSelected"))
                jo.Add("testsSelected", jo["v9Tests"].ToString());

            if (jo.ContainsKey("patientDrugs"))
                jo.Remove("patientDrugs");

			if (jo.ContainsKey("patientTests"))
                jo.Remove("patientTests");

			if (jo.ContainsKey("patientErrors"))
				jo.Remove("patientErrors");

			if (jo.ContainsKey("physicianErrors"))
				jo.Remove("physicianErrors");

			if (jo.ContainsKey("patientCommentListing"))
				jo.Remove("patientCommentListing");

			if (jo.ContainsKey("physicianCommentListing"))
				jo.Remove("physicianCommentListing");

			if (jo.ContainsKey("facilityClientKey"))
				jo.Remove("facilityClientKey");

			// Any existing facilityClientKey was removed above, so Add cannot hit a duplicate.
			// facilityLimsId must be present and non-null, and its text becomes the new
			// facilityClientKey.
			var facilityId = jo["facilityLimsId"];

			jo.Add("facilityClientKey", facilityId.ToString());
		}

		/// <summary>
		/// Maps the slim order dictionary onto the Models.order graph. Keys read directly must
		/// exist, or KeyNotFoundException is thrown; physician and specimen keys are optional and
		/// guarded. Convert.ToString turns null into an empty string. DateCollected is parsed with
		/// the current culture and supplies both the yyyy-MM-dd date and the HH:mm time.
		/// </summary>
		private object ConvertToVelvirexOrder(Dictionary<string, object> info)
		{
			var model = new Models.order();
			model.eorder_body = new Models.eorder_body();

			model.eorder.paper_order_validator = Convert.ToString(info["Key"]);
			model.eorder.description = Convert.ToString(info["Key"]);

			model.eorder_body.sample.collection_date = Convert.ToDateTime(info["DateCollected"]).ToString("yyyy-MM-dd");
			model.eorder_body.sample.collection_time = Convert.ToDateTime(info["DateCollected"]).ToString("HH:mm");
			model.eorder_body.sample.client_reference = Convert.ToString(info["ReferralId"]);

			model.eorder_body.patient.last_name = Convert.ToString(info["PatientLastName"]);
			model.eorder_body.patient.first_name = Convert.ToString(info["PatientFirstName"]);
			model.eorder_body.patient.middle_name = Convert.ToString(info["PatientMiddleName"]);
			model.eorder_body.patient.address.street_address = Convert.ToString(info["PatientAddress"]);
			model.eorder_body.patient.address.multiple_unit = Convert.ToString(info["PatientAddress2"]);
			model.eorder_body.patient.address.city = Convert.ToString(info["PatientCity"]);
			model.eorder_body.patient.address.state = Convert.ToString(info["PatientState"]);
			model.eorder_body.patient.address.zip_code = Convert.ToString(info["PatientZipCode"]);
			model.eorder_body.patient.address.email = Convert.ToString(info["PatientEmail"]);
			model.eorder_body.patient.address.home_phone = ConvertPhoneNumber(Convert.ToString(info["PatientPhoneMain"]));
			model.eorder_body.patient.address.cell_phone = ConvertPhoneNumber(Convert.ToString(info["PatientPhoneSecondary"]));
			model.eorder_body.patient.address.fax_phone = ConvertPhoneNumber(Convert.ToString(info["PatientPhoneFax"]));
			model.eorder_body.patient.birth_date = Convert.ToDateTime(info["PatientDateOfBirthString"]).ToString("yyyy-MM-dd");

			model.eorder_body.patient.ethnicity.term = Convert.ToString(info["PatientEthnicity"]);
			model.eorder_body.patient.ethnicity.description = Convert.ToString(info["PatientEthnicityDescription"]);
			model.eorder_body.patient.gender.term = Convert.ToString(info["PatientGender"]);
			model.eorder_body.patient.gender.description = Convert.ToString(info["PatientGenderDescription"]);
			model.eorder_body.patient.race.term = Convert.ToString(info["PatientRace"]);
			model.eorder_body.patient.race.description = Convert.ToString(info["PatientRaceDescription"]);

			model.eorder_body.organization.name = Convert.ToString(info["FacilityName"]).ToUpper();

			if (info.ContainsKey("PhysicianLastName"))
				model.eorder_body.provider.last_name = Convert.ToString(info["PhysicianLastName"]).ToUpper();
			if (info.ContainsKey("PhysicianFirstName"))
				model.eorder_body.provider.first_name = Convert.ToString(info["PhysicianFirstName"]).ToUpper();
			if (info.ContainsKey("PhysicianNpi"))
				model.eorder_body.provider.npi = Convert.ToString(info["PhysicianNpi"]);

			if (info.ContainsKey("PhysicianAddress"))
				model.eorder_body.provider.address.street_address = Convert.ToString(info["PhysicianAddress"]);
			if (info.ContainsKey("PhysicianAddress2"))
				model.eorder_body.provider.address.multiple_unit = Convert.ToString(info["PhysicianAddress2"]);
			if (info.ContainsKey("PhysicianCity"))
				model.eorder_body.provider.address.city = Convert.ToString(info["PhysicianCity"]);
			if (info.ContainsKey("PhysicianState"))
				model.eorder_body.provider.address.state = Convert.ToString(info["PhysicianState"]);
			if (info.ContainsKey("PhysicianZipCode"))
				model.eorder_body.provider.address.zip_code = Convert.ToString(info["PhysicianZipCode"]);
			if (info.ContainsKey("PhysicianPhoneMain"))
				model.eorder_body.provider.address.work_phone = ConvertPhoneNumber(Convert.ToString(info["PhysicianPhoneMain"]));
			if (info.ContainsKey("PhysicianPhoneSecondary"))
				model.eorder_body.provider.address.home_phone = ConvertPhoneNumber(Convert.ToString(info["PhysicianPhoneSecondary"]));
			if (info.ContainsKey("PhysicianPhoneFax"))
				model.eorder_body.provider.address.fax_phone = ConvertPhoneNumber(Convert.ToString(info["PhysicianPhoneFax"]));
			if (info.ContainsKey("PhysicianEmail"))
				model.eorder_body.provider.address.email = Convert.ToString(info["PhysicianEmail"]);
 
			var test = new Models.test();

			test.name = new Models.code_element()
			{
				description  = Convert.ToString(info["V9Tests"]), 
				term = Convert.ToString(info["V9TestCodes"]),
				coding_system = "OI"
			};

			test.placer_order_num = Convert.ToString(info["Key"]);
			if (info.ContainsKey("SpecimenType"))
				test.sample_type.term = Convert.ToString(info["SpecimenType"]);
			if (info.ContainsKey("SpecimenTypeDisplay"))
				test.sample_type.description  = Convert.ToString(info["SpecimenTypeDisplay"]);
			test.sample_type.coding_system = "OI";
			if (info.ContainsKey("SpecimenTypeOther"))
				test.sample_source_other = Convert.ToString(info["SpecimenTypeOther"]);
			model.eorder_body.test = new[] { test };

			model.eorder_link = new Models.eorder_link_item[] {};

			return model;
		}

        /// <summary>
        /// The first run of ten digits is reformatted: 5551234567 becomes 555/123-4567, while (555)
        /// 123-4567 is left as is. Longer runs are cut at the first ten, so 15551234567 becomes
        /// 155/512-34567.
        /// </summary>
        private string ConvertPhoneNumber(string phone)
        {
            return Regex.Replace(phone, @"(\d{3})(\d{3})(\d{4})", "$1/$2-$3");
        }

		/// <summary>
		/// Writing into a StringBuilder makes the XML declaration say utf-16 whatever Encoding is
		/// set to, which is why SubmitNewOrder strips that attribute.
		/// </summary>
		private string ConvertToXML(object model)
		{
			var serializer = new XmlSerializer(typeof(Models.order));

			var str = new StringBuilder();
            using (XmlWriter writer = XmlWriter.Create(str, new XmlWriterSettings
            {
                Encoding = Encoding.UTF8
            }))
            {
                serializer.Serialize(writer, model);
            }

			return str.ToString();
		}

        /// <summary>
        /// Reads the order key from "Key", while SendToFTP reads "key" from its JSON files. The
        /// outbox file exists only for the upload: finally deletes it after success or failure. A
        /// bad response is thrown to the caller rather than returned.
        /// </summary>
        public MessageResponse SubmitNewOrder(Dictionary<string, object> slimOrder, Dictionary<string, object> fullOrder)
        {
            var key = Convert.ToString(slimOrder["Key"]);
            var sendingFileName = CreateSendingFileName(key);

            try
            {
                var order = ConvertToVelvirexOrder(slimOrder);
                var xml = ConvertToXML(order);
                // Turns <?xml version="1.0" encoding="utf-16"?> into <?xml version="1.0"?>.
                // File.WriteAllText then writes UTF-8 without a byte order mark.
                var cleanXml = xml.Replace(" encoding=\"utf-16\"?>", "?>");
                File.WriteAllText(sendingFileName, cleanXml);
                var response = DataAccess.SendFile(sendingFileName);
                if (!response.IsGood)
                    throw new Exception("Error sending order to the FTP!\n\tOrder: " + key + "\n\tError: " + response.Message + "\n\tStack: ClientAccess.SubmitNewOrder");

                return response;
            }
            finally
            {
                if (File.Exists(sendingFileName)) File.Delete(sendingFileName);
            }
        }

        /// <summary>
        /// Reports success without changing anything.
        /// </summary>
        public MessageResponse ModifyRecords(string repoName, Dictionary<string, object> slimModel, Dictionary<string, object> fullModel)
        {
            return MessageResponse.IsSuccessful();
        }
		#endregion
	}
}
