// Stand-ins for the sync platform's CORE.Repositories: the items its core keeps. Only what the plug-in uses.
using System;
using System.Collections.Generic;

namespace CORE.Repositories
{
	// Key is what the core keeps an item under; ClientKeys are the item's keys in each client's system.
	public class RepositoryItem
	{
		public string Key { get; set; }
		public Dictionary<string, string> ClientKeys { get; set; } = new Dictionary<string, string>();

		public void UpsertClientKey(string clientId, string key)
		{
			ClientKeys[clientId] = key;
		}
	}

	public enum TestOrderStatus { Approved }

	public class TestOrderInfo : RepositoryItem
	{
		public string Outcome { get; set; }
		public string OutcomePending { get; set; }
		public string SpecimenId { get; set; }
		public TestOrderStatus? Status { get; set; }
		public DateTime? DateApproved { get; set; }
	}

	public class ReportInfo : RepositoryItem
	{
		public string AttachedToClientKey { get; set; }
		public string AttachedToEntity { get; set; }
		public string AttachedToKey { get; set; }
		public string AttachedToRepo { get; set; }
		public string TypeOfReport { get; set; }
		public string Outcome { get; set; }
		public DateTime DateReceived { get; set; }
		public byte[] AttachmentFileBytes { get; set; }
	}
}
