// Stand-in for the analytics, crash report, audience and rate-us plug-ins: they keep or log what
// they are given and send nothing. An analytics event is written with Debug.Log as
// "Analytics event <name> {k=v, ...}".
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TabTale.Plugins.PSDK;
using UnityEngine;

namespace TabTale.Analytics
{
	public interface IAnalyticsService
	{
		int Targets { get; set; }
		void LogEvent(string eventName, IDictionary<string, object> eventParams, bool timed);
	}

	public class AnalyticsService : IAnalyticsService
	{
		public int Targets { get; set; }

		public void LogEvent(string eventName, IDictionary<string, object> eventParams, bool timed)
		{
			Debug.Log("Analytics event " + eventName + " " + Format(eventParams));
		}

		static string Format(object value)
		{
			if (value == null) return "null";
			if (value is string s) return s;
			if (value is IDictionary dict)
				return "{" + string.Join(", ", dict.Keys.Cast<object>().Select(k => k + "=" + Format(dict[k]))) + "}";
			if (value is IEnumerable items)
				return "[" + string.Join(", ", items.Cast<object>().Select(Format)) + "]";
			return Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
		}
	}
}

namespace TabTale.Plugins.PSDK
{
	public enum PSDKAudienceMode { Children, Mixed, NonChildren }

	public interface IPsdkAudience
	{
		void SetBirthYear(int birthYear);
		int GetAge();
		PSDKAudienceMode GetAudienceMode();
	}

	/// <summary>The plug-in kit's entry point.</summary>
	public class PSDKMgr
	{
		public static readonly PSDKMgr Instance = new PSDKMgr();

		readonly PsdkAudience _audience = new PsdkAudience();

		public IPsdkAudience GetAudience() { return _audience; }
	}

	/// <summary>Keeps the birth year it is given; the age and mode follow from it (mixed while unknown).</summary>
	public class PsdkAudience : IPsdkAudience
	{
		int _birthYear;

		public void SetBirthYear(int birthYear)
		{
			_birthYear = birthYear;
			Debug.Log("Audience birth year " + birthYear);
		}

		public int GetAge() { return _birthYear > 0 ? DateTime.Now.Year - _birthYear : 0; }

		public PSDKAudienceMode GetAudienceMode()
		{
			if (_birthYear <= 0) return PSDKAudienceMode.Mixed;
			return GetAge() < 13 ? PSDKAudienceMode.Children : PSDKAudienceMode.NonChildren;
		}
	}
}

namespace TabTale
{
	/// <summary>The player's audience (age), as the game reads it.</summary>
	public interface IAudience
	{
		void SetBirthYear(int birthYear);
		int GetAge();
		PSDKAudienceMode GetAudienceMode();
	}

	public interface ICrashTools
	{
		void AddBreadCrumb(string crumb);
	}

	/// <summary>Keeps the breadcrumbs a crash report would carry; no report is ever sent.</summary>
	public class PSdkCrashTools : ICrashTools
	{
		readonly List<string> _breadCrumbs = new List<string>();

		public void AddBreadCrumb(string crumb)
		{
			_breadCrumbs.Add(crumb);
			Debug.Log("Crash breadcrumb: " + crumb);
		}
	}

	public enum RateUsDialogResult { Close, Later, Rate }

	public interface IRateUsService
	{
		void DialogResultEvent(RateUsDialogResult result, bool neverShowAgain);
	}

	/// <summary>Records the rate-us answer; no store page is opened.</summary>
	public class RateUsService : IRateUsService
	{
		public RateUsDialogResult? lastResult;
		public bool neverShowAgain;

		public void DialogResultEvent(RateUsDialogResult result, bool neverShow)
		{
			lastResult = result;
			neverShowAgain = neverShow;
			Debug.Log("Rate us: " + result + (neverShow ? ", never show again" : ""));
		}
	}
}
