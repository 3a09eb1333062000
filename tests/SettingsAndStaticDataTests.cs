/*
 * Tests static lookup data and the settings file. GetStaticDataFor answers rows by category.
 * Common's cached settings reload from the shipped Velvirex.Settings.Json and read back a saved
 * change.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using CORE;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Velvirex.SyncSide.Tests
{
	public class SettingsAndStaticDataTests
	{
		[Fact]
		public void GetStaticDataForAnswersTheRaceRowsAndNothingForAnotherCategory()
		{
			// GetStaticDataFor is reached through ClientAccess, not through the IClientAccess
			// interface.
			var access = (ClientAccess)Plugin.Start(new CoreConnectionV8(), new RecordingLogger()).DataAccess;

			var race = access.GetStaticDataFor("Race").Rows.Cast<DataRow>();

			Assert.Equal(new[] { "1002-5", "2028-9", "2054-5", "2076-8", "2106-3", "2131-1" }, race.Select(row => (string)row["Key"]));
			Assert.All(race, row => Assert.Equal("Race", row["Category"]));
			// A category without rows answers an empty table, not null.
			Assert.Empty(access.GetStaticDataFor("Gender").Rows);
		}

		[Fact]
		public void SettingsComeFromTheShippedFileAndASavedChangeIsReadBack()
		{
			var synchronizer = Plugin.Start(new CoreConnectionV8(), new RecordingLogger());
			var file = Path.Combine(Common.AppPath, "Velvirex.Settings.Json");
			var shipped = File.ReadAllText(file);
			var settingsField = typeof(Common).GetField("_settings", BindingFlags.NonPublic | BindingFlags.Static);
			var loaded = settingsField.GetValue(null);
			var baseDirectory = AppContext.BaseDirectory;
			// The platform that loads the plug-in runs from a folder of its own.
			AppContext.SetData("APP_CONTEXT_BASE_DIRECTORY", Directory.CreateTempSubdirectory().FullName);
			try
			{
				// Clearing the private cached _settings makes the next Common.Settings read load
				// them again.
				settingsField.SetValue(null, null);
				Assert.Equal((string)JObject.Parse(shipped)["SupportEmailAddress"], synchronizer.SupportEmailAddress);
				Common.Settings.UploadTimerInMinutes = 15;
				Common.SaveSettings();
				settingsField.SetValue(null, null);
				// The change saved with UploadTimerInMinutes 15 survives another reload.
				Assert.Equal(15, Common.Settings.UploadTimerInMinutes);
			}
			finally
			{
				// Restores the base directory, the cached settings object and the shipped file's
				// text, so later tests see them unchanged.
				AppContext.SetData("APP_CONTEXT_BASE_DIRECTORY", baseDirectory);
				settingsField.SetValue(null, loaded);
				File.WriteAllText(file, shipped);
			}
		}
	}
}
