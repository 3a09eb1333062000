// Stand-ins for the sync platform's CORE.Synchronizing and PnP libraries: what it hands a plug-in,
// the journals it asks for, and the base class and interface of a plug-in. Only what the plug-in uses.
using System.Collections.Generic;
using CORE;
using CORE.Interfaces;
using CORE.RequestAndResponses;
using CORE.Synchronizing;
using Newtonsoft.Json.Linq;

namespace CORE.Synchronizing
{
	public class JournalIndex
	{
		public string CrudAction { get; set; }
		public string ItemKey { get; set; }
		public string ItemLocation { get; set; }
		public string JournalRecordKey { get; set; }
		public int Priority { get; set; }
		public string RepoName { get; set; }
	}

	public class SynchronizerSettings { }

	public class SynchronizeProcessInfo { }

	public class ClientSynchronizerSetup
	{
		public string AppId { get; set; }
		public SynchronizerSettings Settings { get; set; }
		public CoreConnectionV8 CoreConnection { get; set; }
		public ILogger Logger { get; set; }
	}
}

namespace PnP
{
	// What the platform calls on a plug-in's DataAccess.
	public interface IClientAccess
	{
		MessageResponse IsOnline();
		MessageResponse SubmitNewOrder(Dictionary<string, object> slimOrder, Dictionary<string, object> fullOrder);
		void SetProcessingJournalRecord(string journalKey);
		void SetArchiveJournalRecord(string journalKey);
	}
}

namespace PnP.SyncSide
{
	public abstract class DataSynchronizer
	{
		public abstract string SupportEmailAddress { get; }
		public abstract IClientAccess DataAccess { get; }
		public abstract List<JournalIndex> GetNextJournals();
		public abstract JObject UpdateCoreJournalItem(JournalIndex journal, JObject coreItem);

		public virtual void Setup(ClientSynchronizerSetup setupInfo)
		{
		}
	}
}
