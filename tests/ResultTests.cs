/*
 * Tests the result path. A PDF put into the server's Inbox under a result name is fetched by
 * GetNextJournals as a local .Pending file with a Report journal. UpdateCoreJournalItem applies it
 * to the core's order and answers a final report, and archiving deletes the pending file. Misnamed
 * results are set aside, and other clients' results are left alone.
 */
using System;
using System.IO;
using System.Text;
using CORE;
using CORE.Repositories;
using CORE.Synchronizing;
using Xunit;

namespace Velvirex.SyncSide.Tests
{
	public class ResultTests
	{
		private static readonly byte[] Pdf = Encoding.ASCII.GetBytes("%PDF-1.4 result");

		private static string ResultName(string clientCode, string orderKey, string specimen)
		{
			// The parts after ~STOP~ are order key, outcome and specimen; UpdateCoreJournalItem
			// turns the timestamp 20261201093000 into 2026-12-01 09:30:00.
			return "InterPartner~CV19_LWP~" + clientCode + "~AIMSPlatform~Test~Test~20261201093000~STOP~" + orderKey + "~Detected~" + specimen + ".pdf";
		}

		private static JournalIndex FetchOne(DataSynchronizer synchronizer, string orderKey, string specimen)
		{
			var name = ResultName(Common.Settings.ClientCode, orderKey, specimen);
			Plugin.Put("Inbox", name, Pdf);
			// Expects exactly one journal, and the result gone from the server's Inbox.
			var journal = Assert.Single(synchronizer.GetNextJournals());
			Assert.DoesNotContain(name, Plugin.List("Inbox"));
			return journal;
		}

		[Fact]
		public void GetNextJournalsTakesAResultOffTheServerAsAPendingReport()
		{
			var synchronizer = Plugin.Start(new CoreConnectionV8(), new RecordingLogger());

			var journal = FetchOne(synchronizer, "ORD1", "SP1");

			Assert.Equal("Report", journal.RepoName);
			Assert.Equal("SP1", journal.ItemKey);
			// The pending file's name rearranges the result name's parts: order key, specimen,
			// timestamp, outcome, then .pdf.Pending; the journal's ItemKey is the specimen.
			Assert.Equal(Path.Combine(Common.InboxLocation, "ORD1.SP1.20261201093000.Detected.pdf.Pending"), journal.JournalRecordKey);
			Assert.Equal(Pdf, File.ReadAllBytes(journal.JournalRecordKey));
		}

		[Fact]
		public void GetNextJournalsSetsAsideAMisnamedResultAndLeavesOtherClientsResults()
		{
			var logger = new RecordingLogger();
			var synchronizer = Plugin.Start(new CoreConnectionV8(), logger);
			var otherClients = ResultName("OTHER", "ORD2", "SP2");
			// This name lacks the timestamp, outcome and specimen parts.
			Plugin.Put("Inbox", "InterPartner~CV19_LWP~" + Common.Settings.ClientCode + "~STOP~ORD3.pdf", Pdf);
			Plugin.Put("Inbox", otherClients, Pdf);
			try
			{
				Assert.Empty(synchronizer.GetNextJournals());
				// The misnamed file is taken off the server and kept locally with .pdf replaced by
				// .ISSUE, and exactly one error is logged.
				Assert.True(File.Exists(Path.Combine(Common.InboxLocation, "InterPartner~CV19_LWP~" + Common.Settings.ClientCode + "~STOP~ORD3.ISSUE")));
				Assert.Contains("not named in the correct format", Assert.Single(logger.Errors));
				Assert.Equal(new[] { otherClients }, Plugin.List("Inbox"));
			}
			finally
			{
				// Removes the other client's file so later tests find the Inbox empty.
				Plugin.Take("Inbox", otherClients);
			}
		}

		[Fact]
		public void UpdateCoreJournalItemApprovesTheOrderAndAnswersItsFinalReport()
		{
			var core = new CoreConnectionV8();
			core.Upsert("TestOrder", new TestOrderInfo { Key = "ORD4" }, false);
			var synchronizer = Plugin.Start(core, new RecordingLogger());

			// The core item argument is null; the order is found in the core by the key in the
			// result name.
			var report = synchronizer.UpdateCoreJournalItem(FetchOne(synchronizer, "ORD4", "SP4"), null).ToObject<ReportInfo>();

			var order = core.Get<TestOrderInfo>("TestOrder", "ORD4");
			Assert.Equal(TestOrderStatus.Approved, order.Status);
			Assert.Equal(new DateTime(2026, 12, 1, 9, 30, 0), order.DateApproved);
			Assert.Equal("Detected", order.OutcomePending);
			Assert.Equal("SP4", order.SpecimenId);
			// The specimen becomes both SpecimenId and the order's client key under
			// Common.ClientId.
			Assert.Equal("SP4", order.ClientKeys[Common.ClientId]);
			Assert.Equal("ORD4", report.AttachedToKey);
			Assert.Equal("TestOrder", report.AttachedToRepo);
			Assert.Equal("Final", report.TypeOfReport);
			Assert.Equal("Detected", report.Outcome);
			Assert.Equal(Pdf, report.AttachmentFileBytes);
		}

		[Fact]
		public void UpdateCoreJournalItemAnswersNullForAnOrderTheCoreLacks()
		{
			var core = new CoreConnectionV8();
			var synchronizer = Plugin.Start(core, new RecordingLogger());

			// With no order in the core, the answer is null and no order is created.
			Assert.Null(synchronizer.UpdateCoreJournalItem(FetchOne(synchronizer, "ORD5", "SP5"), null));
			Assert.Null(core.Get<TestOrderInfo>("TestOrder", "ORD5"));
		}

		[Fact]
		public void SetArchiveJournalRecordDeletesThePendingReport()
		{
			var synchronizer = Plugin.Start(new CoreConnectionV8(), new RecordingLogger());
			var journal = FetchOne(synchronizer, "ORD6", "SP6");

			synchronizer.DataAccess.SetArchiveJournalRecord(journal.JournalRecordKey);

			Assert.False(File.Exists(journal.JournalRecordKey));
			// FetchOne already emptied the server's Inbox, so with the pending file gone there is
			// nothing left to fetch.
			Assert.Empty(synchronizer.GetNextJournals());
		}
	}
}
