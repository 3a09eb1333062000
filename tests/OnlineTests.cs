/*
 * Checks that IsOnline answers good with the real settings, and answers a failed MessageResponse
 * with a message for a wrong password or host key.
 */
using CORE;
using Xunit;

namespace Velvirex.SyncSide.Tests
{
	public class OnlineTests
	{
		[Fact]
		public void IsOnlineAnswersGoodAndAWrongPasswordOrHostKeyAnswersItsError()
		{
			var access = Plugin.Start(new CoreConnectionV8(), new RecordingLogger()).DataAccess;
			Assert.True(access.IsOnline().IsGood);

			var pass = Common.Settings.Pass;
			var hostKey = Common.Settings.HostKeyFingerprint;
			try
			{
				Common.Settings.Pass = "wrong";
				var response = access.IsOnline();
				Assert.False(response.IsGood);
				Assert.False(string.IsNullOrEmpty(response.Message));

				Common.Settings.Pass = pass;
				// 43 characters is the length of an unpadded base64 SHA-256 hash, so this
				// fingerprint is well formed but matches no key.
				Common.Settings.HostKeyFingerprint = "SHA256:" + new string('A', 43);
				Assert.False(access.IsOnline().IsGood);
			}
			finally
			{
				Common.Settings.Pass = pass;
				Common.Settings.HostKeyFingerprint = hostKey;
			}
		}
	}
}
