using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using CORE;
using CORE.Interfaces;
using CORE.Synchronizing;
using Renci.SshNet;
using Xunit;

// Common is static: the tests that go through it run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Velvirex.SyncSide.Tests
{
	public class RecordingLogger : ILogger
	{
		public List<string> Errors { get; } = new List<string>();
		public void LogError(string message) => Errors.Add(message);
		public void LogError(Exception ex) => Errors.Add(ex.Message);
	}

	// The plug-in as the platform joins it, and the SFTP server's folders as Velvirex sees them.
	public static class Plugin
	{
		public static DataSynchronizer Start(CoreConnectionV8 core, ILogger logger)
		{
			var synchronizer = new DataSynchronizer();
			// A new AppId a test keeps its local sFtp folders apart from the others'.
			synchronizer.Setup(new ClientSynchronizerSetup { AppId = "Tests" + Guid.NewGuid().ToString("N"), Settings = new SynchronizerSettings(), CoreConnection = core, Logger = logger });
			// The plug-in trusts the server's own host key alone, as its script made it.
			var hostKey = Convert.FromBase64String(File.ReadAllText("/etc/ssh/velvirex/host_ed25519_key.pub").Split(' ')[1]);
			// The .pub line holds the type, the base64 key and a comment; the SHA-256 of that key
			// in base64 without padding is what ssh-keygen -l prints after SHA256:. Every Start
			// writes it into the static settings.
			Common.Settings.HostKeyFingerprint = "SHA256:" + Convert.ToBase64String(SHA256.HashData(hostKey)).TrimEnd('=');
			return synchronizer;
		}

		private static SftpClient Connect()
		{
			var settings = Common.Settings;
			// There is no HostKeyReceived handler here, so SSH.NET accepts any host key and these
			// helpers still work while a test sets a wrong fingerprint.
			var client = new SftpClient(settings.Address, int.Parse(settings.Port), settings.User, settings.Pass);
			client.Connect();
			return client;
		}

		public static void Put(string folder, string name, byte[] bytes)
		{
			using (var client = Connect())
				client.WriteAllBytes(folder + "/" + name, bytes);
		}

		public static List<string> List(string folder)
		{
			using (var client = Connect())
				return client.ListDirectory(folder).Where(f => f.IsRegularFile).Select(f => f.Name).ToList();
		}

		/// <summary>
		/// It reads the file and then deletes it, so each file can be taken only once.
		/// </summary>
		public static string Take(string folder, string name)
		{
			using (var client = Connect())
			{
				var text = client.ReadAllText(folder + "/" + name);
				client.DeleteFile(folder + "/" + name);
				return text;
			}
		}
	}
}
