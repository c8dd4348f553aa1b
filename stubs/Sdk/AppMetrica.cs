// Stand-in for the AppMetrica analytics SDK: records and logs the events, errors and revenue it is given.
using System.Collections.Generic;
using UnityEngine;

public interface IYandexAppMetrica
{
	void ReportEvent(string message);
	void ReportEvent(string message, Dictionary<string, object> parameters);
	void ReportError(string condition, string stackTrace);
	void ReportRevenue(YandexAppMetricaRevenue revenue);
}

public class YandexAppMetricaRevenue
{
	public double Price;
	public string Currency;

	public YandexAppMetricaRevenue(double price, string currency)
	{
		Price = price;
		Currency = currency;
	}
}

public class AppMetrica : IYandexAppMetrica
{
	public static IYandexAppMetrica Instance { get; } = new AppMetrica();

	// Everything reported in this run, one line each, oldest first.
	public static readonly List<string> reports = new List<string>();

	public void ReportEvent(string message)
	{
		Record("event " + message);
	}

	public void ReportEvent(string message, Dictionary<string, object> parameters)
	{
		List<string> pairs = new List<string>();
		foreach (KeyValuePair<string, object> pair in parameters)
		{
			pairs.Add(pair.Key + "=" + pair.Value);
		}
		Record("event " + message + " {" + string.Join(", ", pairs) + "}");
	}

	public void ReportError(string condition, string stackTrace)
	{
		Record("error " + condition + ": " + stackTrace);
	}

	public void ReportRevenue(YandexAppMetricaRevenue revenue)
	{
		Record("revenue " + revenue.Price + " " + revenue.Currency);
	}

	/// <summary>
	/// Nothing leaves the process here, whereas the real SDK queues reports and sends them to
	/// AppMetrica's servers.
	/// </summary>
	private static void Record(string report)
	{
		lock (reports)
		{
			reports.Add(report);
		}
		Debug.Log("AppMetrica: " + report);
	}
}
