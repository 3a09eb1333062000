/*
 * Plain property bag that Common reads from, and writes to, a JSON settings file beside the
 * assembly. ClientAccess hands the whole object to its SFTP data access and reads ClientCode,
 * Environment and ExtensionType to build file names.
 */
namespace Velvirex.SyncSide
{
	public class AppSettings
	{        
        public string Address { get; set; }
        public string Port { get; set; }
        public string Inbox { get; set; }
        public string Outbox { get; set; }
        public string User { get; set; }
        public string Pass { get; set; }
        public string HostKeyFingerprint { get; set; }
        public string ClientCode { get; set; }
        public string Environment { get; set; }
        public string SupportEmailAddress { get; set; }
        public string TempLocation { get; set; }
        public string ReceiveFileName { get; set; }
        public string ExtensionType { get; set; }
        public int UploadTimerInMinutes { get; set; }
	}
}
