/*
 * Tests order submission end to end against the SFTP server. SubmitNewOrder turns a slim order
 * dictionary into order XML in the server's Outbox, and a failed upload throws. An upload pass
 * sends an order that was queued as a file in the local outbox. Each test reads and deletes its
 * own file from the Outbox and checks that nothing stays queued locally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Xml.Linq;
using CORE;
using Xunit;

namespace Velvirex.SyncSide.Tests
{
	public class OrderTests
	{
		/// <summary>
		/// A subclass lets the test run one upload pass through SendToFTP itself.
		/// </summary>
		private class UploadingClientAccess : ClientAccess
		{
			public void Upload() => SendToFTP(null);
		}

		/// <summary>
		/// Every Patient field is blank except last name, main phone and birth date; V9TestCodes
		/// and V9Tests become the test's term and description.
		/// </summary>
		private static Dictionary<string, object> SlimOrder(string key)
		{
			var order = new Dictionary<string, object> { ["Key"] = key, ["DateCollected"] = "2026-12-01T08:15:00", ["ReferralId"] = "REF-1", ["FacilityName"] = "Springfield Clinic" };
			foreach (var name in new[] { "LastName", "FirstName", "MiddleName", "Address", "Address2", "City", "State", "ZipCode", "Email", "PhoneSecondary", "PhoneFax", "Ethnicity", "EthnicityDescription", "Gender", "GenderDescription", "Race", "RaceDescription" })
				order["Patient" + name] = "";
			order["PatientLastName"] = "Doe";
			order["PatientPhoneMain"] = "5551234567";
			order["PatientDateOfBirthString"] = "1980-02-03";
			order["V9Tests"] = "SARS-CoV-2 PCR";
			order["V9TestCodes"] = "CV19";
			return order;
		}

		private static string TakeFromOutbox(string key)
		{
			var name = Assert.Single(Plugin.List("Outbox"), n => n.EndsWith("~STOP~" + key + ".xml"));
			// Sent names carry the client code, the environment twice and a 14-digit timestamp,
			// then ~STOP~ before the order key.
			Assert.Matches(@"^InterPartner~CV19_LWP~AIMSPlatform~" + Common.Settings.ClientCode + "~" + Common.Settings.Environment + "~" + Common.Settings.Environment + @"~\d{14}~STOP~", name);
			// Take deletes the file, so a later test's Assert.Single sees only its own.
			return Plugin.Take("Outbox", name);
		}

		[Fact]
		public void SubmitNewOrderPutsTheOrderXmlIntoTheServersOutbox()
		{
			var synchronizer = Plugin.Start(new CoreConnectionV8(), new RecordingLogger());
			var order = SlimOrder("ORD10");
			order["PhysicianLastName"] = "House";

			Assert.True(synchronizer.DataAccess.SubmitNewOrder(order, order).IsGood);

			var body = XElement.Parse(TakeFromOutbox("ORD10")).Element("eorder_body");
			Assert.Equal("Doe", body.Element("patient").Element("last_name").Value);
			// The ten-digit main phone 5551234567 becomes home_phone 555/123-4567.
			Assert.Equal("555/123-4567", body.Element("patient").Element("address").Element("home_phone").Value);
			Assert.Equal("1980-02-03", body.Element("patient").Element("birth_date").Value);
			// Facility and physician names are upper-cased.
			Assert.Equal("SPRINGFIELD CLINIC", body.Element("organization").Element("name").Value);
			Assert.Equal("HOUSE", body.Element("provider").Element("last_name").Value);
			var test = body.Element("test").Element("test");
			Assert.Equal("CV19", test.Element("name").Element("term").Value);
			Assert.Equal("SARS-CoV-2 PCR", test.Element("name").Element("description").Value);
			Assert.Empty(Directory.GetFiles(Common.OutboxLocation));
		}

		[Fact]
		public void SubmitNewOrderSendsWithoutPhysicianAndThrowsWhenTheServerRefuses()
		{
			var synchronizer = Plugin.Start(new CoreConnectionV8(), new RecordingLogger());

			Assert.True(synchronizer.DataAccess.SubmitNewOrder(SlimOrder("ORD11"), null).IsGood);
			// With no PhysicianLastName, the provider element is still written but has no
			// last_name.
			Assert.Null(XElement.Parse(TakeFromOutbox("ORD11")).Element("eorder_body").Element("provider").Element("last_name"));

			var outbox = Common.Settings.Outbox;
			// Pointing Outbox at a folder the server lacks makes the upload fail. SubmitNewOrder
			// then throws, with the order key in the message, instead of answering; finally
			// restores the setting.
			Common.Settings.Outbox = "Missing";
			try
			{
				Assert.Contains("ORD12", Assert.Throws<Exception>(() => synchronizer.DataAccess.SubmitNewOrder(SlimOrder("ORD12"), null)).Message);
			}
			finally
			{
				Common.Settings.Outbox = outbox;
			}
			Assert.Empty(Directory.GetFiles(Common.OutboxLocation));
		}

		[Fact]
		public async Task AnUploadRunSendsTheQueuedOrdersAndEnds()
		{
			Plugin.Start(new CoreConnectionV8(), new RecordingLogger());
			// A queued order is a JSON file in the local outbox, named by its key with the .Order
			// extension.
			File.WriteAllText(Path.Combine(Common.OutboxLocation, "ORD13.Order"), "{\"key\": \"ORD13\", \"v9Tests\": \"CV19\", \"facilityLimsId\": \"F13\"}");

			// WaitAsync fails the test with a TimeoutException if the pass hasn't ended after 30
			// seconds.
			await Task.Run(() => new UploadingClientAccess().Upload()).WaitAsync(TimeSpan.FromSeconds(30));

			// facilityLimsId reaches the uploaded file as facilityClientKey.
			Assert.Contains("\"facilityClientKey\": \"F13\"", TakeFromOutbox("ORD13"));
			Assert.Empty(Directory.GetFiles(Common.OutboxLocation));
		}
	}
}
