/*
 * Holds process-wide static state shared by DataSynchronizer and ClientAccess. The ClientAccess
 * instance and the settings are created lazily on first read. DataSynchronizer.Setup assigns the
 * core connection, sync settings, logger and ClientId. Settings come from a JSON file next to the
 * assembly, and a default file is written when none exists. The inbox and outbox paths sit under
 * AppPath/sFtp/ClientId and are created on first read, so ClientId must be set before either is
 * used.
 */
using System;
using System.IO;
using System.Reflection;
using CORE;
using CORE.Interfaces;
using CORE.Support;
using CORE.Synchronizing;
using Newtonsoft.Json;

namespace Velvirex.SyncSide
{
	public class Common
	{
		private static AppSettings _settings;
		private const string SettingsFileName = "Velvirex.Settings.Json";
		private static ClientAccess _clientAccess;
		public static ClientAccess ClientAccess
		{
			get
			{
				if (_clientAccess == null)
					_clientAccess = new ClientAccess();

				return _clientAccess;
			}
		}
		public static CoreConnectionV8 Core { get; set; }
		public static SynchronizerSettings SyncSettings { get; set; }
		public static ILogger Logger { get; set; }
		public static string InboxLocation
		{
			get
			{
				var inbox = Path.Combine(AppPath, "sFtp", ClientId, "Inbox");
				if (!Directory.Exists(inbox))
					Directory.CreateDirectory(inbox);
				return inbox;
			}
		}
		public static string OutboxLocation
		{
			get
			{
				var outbox = Path.Combine(AppPath, "sFtp", ClientId, "Outbox");
				if (!Directory.Exists(outbox))
					Directory.CreateDirectory(outbox);
				return outbox;
			}
		}
		public static string ClientId { get; set; }
		public static AppSettings Settings
		{
			get
			{
				if (_settings == null)
					_settings = LoadSettings();
				return _settings;
			}
		}
		public static string AppPath
		{
			get
			{
				// On Windows, CodeBase is a file URI, so GetDirectoryName returns text like
				// file:\C:\app\bin; stripping the six- or five-character prefix leaves C:\app\bin.
				var uriPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().CodeBase);
				if (uriPath.StartsWith("file:\\"))
					uriPath = uriPath.Substring(6);
				else if (uriPath.StartsWith("file:/"))
					uriPath = uriPath.Substring(5);
				return uriPath;
			}
		}
        private static AppSettings LoadSettings()
        {
            var filePath = Path.Combine(AppPath, SettingsFileName);
            AppSettings settings = new AppSettings();
            // A missing file yields an AppSettings with null strings and a zero timer, which is
            // saved to disk and returned.
            if (File.Exists(filePath))
            {
                settings = FileStorage.LoadFromFile<AppSettings>(filePath);
            }
            else
            {
                FileStorage.DumpToFile(filePath, settings);
            }
            return settings;
        }

        public static void SaveSettings()
        {
            var filePath = Path.Combine(AppPath, SettingsFileName);
            FileStorage.DumpToFile(filePath,Settings);
        }
    }
}
