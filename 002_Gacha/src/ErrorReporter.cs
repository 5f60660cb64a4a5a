using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

/// <summary>
/// Watches the engine log for exceptions and errors. It keeps the last exception and the last
/// error log with their stack traces (shown by BattleDebug), calls the registered callbacks on
/// each exception, and sends a report through the game's send-log connection.
/// </summary>
public class ErrorReporter : SingletonMonoBehaviour<ErrorReporter>
{
	// The field names keep their original spelling; BattleDebug reads them.
	public string ErrorCondtion = string.Empty;
	public string ErrorStackTrace = string.Empty;
	public string LogErrorCondtion = string.Empty;
	public string LogErrorStackTrace = string.Empty;

	private List<Action> m_OnExceptionList = new List<Action>();
	private bool m_InCallback = false;

	protected override void Init()
	{
		DontDestroyOnLoad(gameObject);
		Application.logMessageReceived += HandleLog;
	}

	void OnDestroy()
	{
		Application.logMessageReceived -= HandleLog;
	}

	/// <summary>
	/// Forgets the kept errors and the registered callbacks.
	/// </summary>
	public void Clear()
	{
		ErrorCondtion = string.Empty;
		ErrorStackTrace = string.Empty;
		LogErrorCondtion = string.Empty;
		LogErrorStackTrace = string.Empty;
		m_OnExceptionList.Clear();
	}

	/// <summary>
	/// proc runs on every exception seen from now on, until Clear.
	/// </summary>
	public void AddCallBackOnException(Action proc)
	{
		if (proc != null && !m_OnExceptionList.Contains(proc))
		{
			m_OnExceptionList.Add(proc);
		}
	}

	/// <summary>
	/// Adds a log entry with report and the kept exception, saves the log and sends it with the
	/// game's send-log connection (ConnectSendLog).
	/// </summary>
	public void AddReportToServer(string report)
	{
		JsonData entry = new JsonData();
		entry["datetime"] = UtilityFunc.GetNowTimeUnix().ToString();
		entry["error_condition"] = ErrorCondtion;
		entry["error_stack_trace"] = ErrorStackTrace;
		entry["report"] = report;
		LogManager.AddLog(entry.ToJson());
		LogManager.Save(true, false, false);
		new ConnectSendLog(this, null);
	}

	private void HandleLog(string condition, string stackTrace, LogType type)
	{
		if (type == LogType.Exception)
		{
			ErrorCondtion = condition;
			ErrorStackTrace = stackTrace;
			// A callback that throws must not bring us back here again.
			if (m_InCallback)
			{
				return;
			}
			m_InCallback = true;
			try
			{
				foreach (Action proc in m_OnExceptionList.ToArray())
				{
					try
					{
						proc();
					}
					catch (Exception)
					{
						// The report is best effort; a failing callback must not throw into the log.
					}
				}
			}
			finally
			{
				m_InCallback = false;
			}
		}
		else if (type == LogType.Error || type == LogType.Assert)
		{
			LogErrorCondtion = condition;
			LogErrorStackTrace = stackTrace;
		}
	}
}
