/*
 * Prefixes a message with the app name, the object name and the tag, each in brackets and each
 * left out when empty, and then sends it to Debug.Log.
 */
using UnityEngine;

public class DebugLogger
{
	private static void Log(string message, string tag, MonoBehaviour _mObject)
	{
		string _appId = Application.bundleIdentifier;
		string[] tempAppArr = _appId.Split('.');
		// Keeps the last dot-separated segment of the bundle identifier, so "com.example.game"
		// becomes "GAME" once it is upper-cased below.
		_appId = tempAppArr.Length > 1 ? tempAppArr[tempAppArr.Length - 1] : tempAppArr[0];

		// Prefixes are added innermost first, so the final order is app, object, tag, then
		// message.
		message = (tag == string.Empty ? string.Empty : "[" + tag + "] ") + message;
		message = (_mObject == null ? string.Empty : "[" + _mObject.name + "] ") + message;
		message = (_appId == string.Empty ? string.Empty : "[" + _appId.ToUpper() + "] ") + message;
		Debug.Log(message);
	}
	/// <summary>
	/// Debug-level messages, and all overloads routing here, reach Debug.Log.
	/// </summary>
	public static void LogDebug(string message, string tag = "", MonoBehaviour _mObject = null)
	{ Log(message, tag, _mObject); }
	/// <summary>
	/// Routes to the same Log call as LogDebug, so retail and debug messages are not told apart.
	/// </summary>
	public static void LogRetail(string message, string tag = "", MonoBehaviour _mObject=null)
	{ Log(message, tag, _mObject); }
	/// <summary>
	/// These overloads fill in an empty tag or a null object and then forward.
	/// </summary>
	public static void LogDebug(string message, MonoBehaviour _mObject)
	{
		LogDebug(message, string.Empty, _mObject);
	}
	public static void LogDebug(string message, string tag)
	{
		LogDebug(message, tag, null);
	}
	public static void LogRetail(string message, MonoBehaviour _mObject)
    {
        LogRetail(message, string.Empty, _mObject);
    }
	public static void LogRetail(string message, string tag)
	{
		LogRetail(message, tag, null);
	}
}
