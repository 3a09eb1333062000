using Xunit;

namespace Velvirex.SyncSide.Tests
{
	public class OnlineTests
	{
		[Fact]
		public void IsOnlineAnswersGoodAndAWrongPasswordAnswersItsError()
		{
			Assert.True(Common.ClientAccess.IsOnline().IsGood);

			var pass = Common.Settings.Pass;
			Common.Settings.Pass = "wrong";
			try
			{
				var response = Common.ClientAccess.IsOnline();
				Assert.False(response.IsGood);
				Assert.False(string.IsNullOrEmpty(response.Message));
			}
			finally
			{
				Common.Settings.Pass = pass;
			}
		}
	}
}
