/*
 * Plugs this client into the PnP sync framework. Setup copies the app id, settings, core
 * connection and logger into Common, and this must happen before the inbox path or logger are
 * used. GetNextJournals pulls and renames result files through ClientAccess, then turns each inbox
 * *.Pending file into an Upsert journal for the Report repo keyed by its full path.
 * UpdateCoreJournalItem later parses that file's dot-separated name, marks the matching TestOrder
 * approved with the result, and returns the PDF bytes wrapped in a ReportInfo.
 */
using System;
using System.IO;
using System.Collections.Generic;
using CORE;
using CORE.Repositories;
using CORE.Support;
using CORE.Synchronizing;
using PnP;
using PnP.SyncSide;
using Newtonsoft.Json;
using Velvirex.SyncSide.Models;
using Newtonsoft.Json.Linq;

namespace Velvirex.SyncSide
{
    public class DataSynchronizer : PnP.SyncSide.DataSynchronizer
    {
        public override string SupportEmailAddress => Common.Settings.SupportEmailAddress;

        public override IClientAccess DataAccess => Common.ClientAccess;

        public override List<JournalIndex> GetNextJournals()
        {
            // The arguments are ignored by GetUpdatesFor; the call only downloads and renames
            // files into the inbox.
            Common.ClientAccess.GetUpdatesFor("RR_REPORT_DELIVERY_QUEUE", "", "", 0);
            var queuedFiles = Directory.EnumerateFiles(Common.InboxLocation, "*.Pending");
            var journalsDone = new List<JournalIndex>();
            foreach (var queuedFile in queuedFiles)
            {
                var fileName = Path.GetFileNameWithoutExtension(queuedFile);
                // Without .Pending, D1.R9.TS.RES.pdf splits into D1, R9, TS, RES and pdf. R9
                // becomes the journal's ItemKey.
                var nameParts = fileName.Split(new char[] { '.' });
                var primaryResultId = nameParts[0];
                var specimenId = nameParts[1];
                var resultedDate = nameParts[2];
                journalsDone.Add(new JournalIndex()
                {
                    CrudAction = "Upsert",
                    ItemKey = specimenId,
                    ItemLocation = queuedFile,
                    JournalRecordKey = queuedFile,
                    Priority = 100,
                    RepoName = "Report"
                });
            }

            return journalsDone;
        }

        public override void Setup(ClientSynchronizerSetup setupInfo)
        {
            base.Setup(setupInfo);
            Common.ClientId = setupInfo.AppId;
            Common.SyncSettings = setupInfo.Settings;
            Common.Core = setupInfo.CoreConnection;
            Common.Logger = setupInfo.Logger;
        }

        public override JObject UpdateCoreJournalItem(JournalIndex journal, JObject coreItem)
        {
            var reportLocation = journal.JournalRecordKey;
            var fileName = Path.GetFileNameWithoutExtension(reportLocation);
            var nameParts = fileName.Split(new char[] { '.' });
            var primaryResultId = nameParts[0];
            var specimenId = nameParts[1];
            var resultedDate = nameParts[2];
            var orderResult = nameParts[3];
            // Part 4 is always present because RenameFileFromClient appends the result file's
            // extension, e.g. pdf. Part 0 is looked up as the TestOrder key, and a miss returns
            // null.
            var localId = nameParts[4];

            var order = Common.Core.Get<TestOrderInfo>("TestOrder",primaryResultId);
            if (order == null)
                return null;

            order.Outcome = "Pending";
            order.OutcomePending = orderResult;
            order.UpsertClientKey(Common.ClientId, specimenId);
            order.SpecimenId = specimenId;

            order.Status = TestOrderStatus.Approved;
            // DateApproved is set only when the timestamp is exactly yyyyMMddHHmmss; otherwise the
            // order's existing value stays.
            if (DateTime.TryParseExact(resultedDate, "yyyyMMddHHmmss", null, System.Globalization.DateTimeStyles.None, out DateTime parsed))
                order.DateApproved = parsed;

            Common.Core.Upsert<TestOrderInfo>("TestOrder", order, false);

            var reportInfo = new ReportInfo();
            reportInfo.AttachedToClientKey = specimenId;
            reportInfo.AttachedToEntity =  "TestOrder";
            reportInfo.AttachedToKey = primaryResultId;
            reportInfo.AttachedToRepo= "TestOrder";
            // The report's client key is the whole name without .Pending, e.g. D1.R9.TS.RES.pdf.
            reportInfo.UpsertClientKey(Common.ClientId, fileName);
            reportInfo.TypeOfReport = "Final";
            reportInfo.Outcome = orderResult;
            reportInfo.DateReceived = DateTime.Now;
            // The whole PDF is read into memory; SetArchiveJournalRecord deletes this same path
            // when given the journal key.
            reportInfo.AttachmentFileBytes = File.ReadAllBytes(reportLocation);
            return JObject.FromObject(reportInfo);
        }

    }
}
