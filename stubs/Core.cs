// Stand-ins for the sync platform's CORE library: the connection to its core server, the logger
// it hands in, its JSON file storage and its message answers. Only what the plug-in calls.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CORE
{
	// Stands in for the platform's core server: keeps each item as JSON by repository and Key, in memory.
	public class CoreConnectionV8
	{
		private readonly Dictionary<string, JObject> _items = new Dictionary<string, JObject>();

		public T Get<T>(string repoName, string key)
		{
			return _items.TryGetValue(repoName + "/" + key, out var item) ? item.ToObject<T>() : default(T);
		}

		public void Upsert<T>(string repoName, T item, bool notify)
		{
			var json = JObject.FromObject(item);
			_items[repoName + "/" + json["Key"]] = json;
		}
	}
}

namespace CORE.Interfaces
{
	public interface ILogger
	{
		void LogError(string message);
		void LogError(Exception ex);
	}
}

namespace CORE.Support
{
	public static class FileStorage
	{
		public static T LoadFromFile<T>(string path)
		{
			return JsonConvert.DeserializeObject<T>(File.ReadAllText(path));
		}

		public static void DumpToFile(string path, object obj)
		{
			File.WriteAllText(path, JsonConvert.SerializeObject(obj, Formatting.Indented));
		}
	}
}

namespace CORE.RequestAndResponses
{
	public class MessageResponse
	{
		public bool IsGood { get; set; }
		public string Message { get; set; }

		public static MessageResponse IsSuccessful()
		{
			return new MessageResponse { IsGood = true };
		}
	}
}
