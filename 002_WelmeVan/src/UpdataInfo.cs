/*
 * Settable record of an update entry: numeric type, version, description, url and md5, each
 * defaulting to zero or empty.
 */
using System.Timers;
using System.Collections.Concurrent;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

using RenvaNia;

namespace WelmeVan
{
	public class UpdataInfo
	{
		public int type { get; set; } = 0;
		public string version { get; set; } = "";
		public string desc { get; set; } = "";
		public string url { get; set; } = "";
		public string md5 { get; set; } = "";
	}
}
