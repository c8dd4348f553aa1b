/*
 * Copies every Unity log message into a static in-memory StringBuilder and into a log file in the
 * data folder, one file per day and process id. Awake must run first: until it sets the path,
 * messages are dropped.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using UnityEngine;

public class Logger : MonoBehaviour {
    public static StringBuilder log = new StringBuilder();
    private static string m_logPath;

    public void Awake() {
        m_logPath = Application.dataPath;
        Application.logMessageReceived += HandleLog;
    }

    public void OnDestroy() {
        Application.logMessageReceived -= HandleLog;
    }

    public void HandleLog(string logString, string stackTrace, LogType type) {
        if (string.IsNullOrEmpty(m_logPath)) return;

        // Dump.
        var message = type + " " + logString + Environment.NewLine;
        // Only errors, exceptions and warnings carry their stack trace.
        if (type == LogType.Error || type == LogType.Exception ||
            type == LogType.Warning) {
            message += stackTrace + Environment.NewLine;
        }

        log.Append(message);

        // Log.
        var path = Path.Combine(m_logPath, "starcombat-battle-server_log_"
                + DateTime.Now.ToString("MM-dd-yy") + "_PID-"
                + Process.GetCurrentProcess().Id + ".log");
        // The file is opened and written once for each message.
        if (File.Exists(path)) {
            File.AppendAllText(path, message, Encoding.UTF8);
        } else {
            File.WriteAllText(path, message, Encoding.UTF8);
        }
    }
}
