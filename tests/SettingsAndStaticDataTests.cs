using System.Data;
using System.IO;
using System.Linq;
using CORE;
using CORE.Support;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Velvirex.SyncSide.Tests
{
	public class SettingsAndStaticDataTests
	{
		[Fact]
		public void GetStaticDataForAnswersTheRaceRowsAndNothingForAnotherCategory()
		{
			var access = (ClientAccess)Plugin.Start(new CoreConnectionV8(), new RecordingLogger()).DataAccess;

			var race = access.GetStaticDataFor("Race").Rows.Cast<DataRow>();

			Assert.Equal(new[] { "1002-5", "2028-9", "2054-5", "2076-8", "2106-3", "2131-1" }, race.Select(row => (string)row["Key"]));
			Assert.All(race, row => Assert.Equal("Race", row["Category"]));
			Assert.Empty(access.GetStaticDataFor("Gender").Rows);
		}

		[Fact]
		public void SettingsComeFromTheShippedFileAndASavedChangeLandsInIt()
		{
			var synchronizer = Plugin.Start(new CoreConnectionV8(), new RecordingLogger());
			var file = Path.Combine(Common.AppPath, "Velvirex.Settings.Json");
			var shipped = File.ReadAllText(file);
			Assert.Equal((string)JObject.Parse(shipped)["SupportEmailAddress"], synchronizer.SupportEmailAddress);
			try
			{
				Common.Settings.UploadTimerInMinutes = 15;
				Common.SaveSettings();
				Assert.Equal(15, FileStorage.LoadFromFile<AppSettings>(file).UploadTimerInMinutes);
			}
			finally
			{
				Common.Settings.UploadTimerInMinutes = 0;
				File.WriteAllText(file, shipped);
			}
		}
	}
}
