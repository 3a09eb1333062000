/*
 * Wraps SSH.NET for the plug-in's exchanges with the Velvirex SFTP server. Each public method
 * opens a fresh connection through Connect, using the address, port, login and host key
 * fingerprint in AppSettings, and disposes it when done. SendFile turns failures into a
 * MessageResponse, IsOnline does so unless asked to throw, and GetFilesFromInbox lets them
 * propagate.
 */
using System;
using System.IO;
using CORE.RequestAndResponses;
using Renci.SshNet;

namespace Velvirex.SyncSide
{
	public class SFTPDataAccess
	{
		private readonly AppSettings _settings;

		public SFTPDataAccess(AppSettings settings)
		{
			_settings = settings;
		}

		private SftpClient Connect()
		{
			// Port is kept as text; a non-numeric value throws FormatException here, before any
			// network call.
			var client = new SftpClient(_settings.Address, int.Parse(_settings.Port), _settings.User, _settings.Pass);
			// Trust the server only by its host key's fingerprint in the settings, as ssh-keygen -l prints it.
			client.HostKeyReceived += (sender, e) => e.CanTrust = "SHA256:" + e.FingerPrintSHA256 == _settings.HostKeyFingerprint;
			client.Connect();
			return client;
		}

		public MessageResponse IsOnline(bool throwOnError)
		{
			try
			{
				// Connecting and disposing at once is the whole check: a refused login or host key
				// surfaces as an exception from Connect.
				using (Connect())
					return MessageResponse.IsSuccessful();
			}
			catch (Exception ex) when (!throwOnError)
			{
				return new MessageResponse { IsGood = false, Message = ex.Message };
			}
		}

		public void GetFilesFromInbox(string nameStartsWith, string localFolder)
		{
			using (var client = Connect())
			{
				foreach (var file in client.ListDirectory(_settings.Inbox))
				{
					// Only regular files whose name begins with the prefix are taken; others, such
					// as other clients' results, stay on the server.
					if (!file.IsRegularFile || !file.Name.StartsWith(nameStartsWith))
						continue;
					using (var local = File.Create(Path.Combine(localFolder, file.Name)))
						client.DownloadFile(file.FullName, local);
					// The server copy is deleted only after its download completes, so a failed
					// download throws and leaves it for the next run.
					client.DeleteFile(file.FullName);
				}
			}
		}

		public MessageResponse SendFile(string localPath)
		{
			try
			{
				using (var client = Connect())
				using (var local = File.OpenRead(localPath))
					client.UploadFile(local, _settings.Outbox + "/" + Path.GetFileName(localPath));
				return MessageResponse.IsSuccessful();
			}
			catch (Exception ex)
			{
				return new MessageResponse { IsGood = false, Message = ex.Message };
			}
		}
	}
}
