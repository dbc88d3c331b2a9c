// Stand-in for the analytics service: each metric is printed with the data set for it, and
// nothing is sent anywhere.
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using DeepThought;

/// <summary>
/// Metric data stays set until it is set again, so each metric is printed with everything set so
/// far (the wave and level of StartLevel are still there at EndLevel).
/// </summary>
[ObjectFactory("TrackingFacade")]
public class TrackingFacade : Neuron
{
	private Dictionary<string, string> _metricData = new Dictionary<string, string>();

	public TrackingFacade(Neuron parent, CreationParameters parameters) : base(parent, parameters)
	{
		Facades<TrackingFacade>.Register(this);
	}

	public void setMetricData(string key, string value)
	{
		_metricData[key] = value;
	}

	public void LogMetric(string metric)
	{
		logMetric(metric);
	}

	public void LogCustomMetric(string metric)
	{
		logMetric(metric);
	}

	private void logMetric(string metric)
	{
		StringBuilder data = new StringBuilder();
		foreach (KeyValuePair<string, string> pair in _metricData)
		{
			data.Append(" ").Append(pair.Key).Append("=").Append(pair.Value);
		}
		Debug.Log("TrackingFacade: Metric [" + metric + "]" + data);
	}
}
