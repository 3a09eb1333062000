// A short host that does the sync platform's part, and no more: it sets the plug-in up with a core
// stand-in and a console logger, submits the orders named on the command line, then fetches, applies
// and archives the results that Velvirex has put into its server's Inbox.
using System;
using System.Collections.Generic;
using CORE;
using CORE.Interfaces;
using CORE.Repositories;
using CORE.Support;
using CORE.Synchronizing;

namespace Velvirex.SyncSide.Host
{
	public class ConsoleLogger : ILogger
	{
		public void LogError(string message) => Console.WriteLine("ERROR: " + message);
		public void LogError(Exception ex) => Console.WriteLine("ERROR: " + ex);
	}

	public static class Program
	{
		public static void Main(string[] args)
		{
			var core = new CoreConnectionV8();
			var synchronizer = new DataSynchronizer();
			synchronizer.Setup(new ClientSynchronizerSetup { AppId = "Host", Settings = new SynchronizerSettings(), CoreConnection = core, Logger = new ConsoleLogger() });

			var online = synchronizer.DataAccess.IsOnline();
			Console.WriteLine("Online: " + (online.IsGood ? "good" : online.Message));

			foreach (var orderFile in args)
			{
				var order = FileStorage.LoadFromFile<Dictionary<string, object>>(orderFile);
				// The order goes into the core before it is submitted, because
				// UpdateCoreJournalItem answers null for a result whose order the core lacks.
				core.Upsert("TestOrder", order, false);
				var response = synchronizer.DataAccess.SubmitNewOrder(order, order);
				// The order file must hold a Key, or the dictionary indexer throws
				// KeyNotFoundException.
				Console.WriteLine("Order " + order["Key"] + " submitted: " + (response.IsGood ? "good" : response.Message));
			}

			foreach (var journal in synchronizer.GetNextJournals())
			{
				var report = synchronizer.UpdateCoreJournalItem(journal, null);
				if (report == null)
				{
					Console.WriteLine("No order in the core for the result " + journal.JournalRecordKey);
					continue;
				}
				var reportInfo = report.ToObject<ReportInfo>();
				var order = core.Get<TestOrderInfo>("TestOrder", reportInfo.AttachedToKey);
				Console.WriteLine("Order " + reportInfo.AttachedToKey + ": result " + reportInfo.Outcome + ", report " + reportInfo.AttachmentFileBytes.Length + " bytes, status " + order.Status);
				// Archiving deletes the pending report, so a later run does not fetch this result
				// again.
				synchronizer.DataAccess.SetArchiveJournalRecord(journal.JournalRecordKey);
			}
		}
	}
}
