/*
 * Forwards messages to Unity's console; the coloured Log overload wraps the message in a rich-text
 * color tag whose value ToColorCode picks from LogColors.
 */
using UnityEngine;

/// <summary>
/// Thin wrapper of Debug.Log that tints the message with a rich-text colour.
/// </summary>
public static class DebugLog
{
	public enum LogColors
	{
		black,
		Gray,
		cyan,
		lightblue,
		lime,
		magenta,
		violet,
		Tutorial,
	}

	public static void Log( object _message )
	{
		Debug.Log( _message );
	}

	public static void Log( object _message, LogColors _color )
	{
		// Example: Log("x", LogColors.Gray) prints <color=grey>x</color>, and the tag takes effect
		// only where the console renders rich text.
		Debug.Log( $"<color={ToColorCode( _color )}>{_message}</color>" );
	}

	public static void LogWarning( object _message )
	{
		Debug.LogWarning( _message );
	}

	public static void LogError( object _message )
	{
		Debug.LogError( _message );
	}

	private static string ToColorCode( LogColors _color )
	{
		switch ( _color )
		{
			case LogColors.black:     return "black";
			case LogColors.Gray:      return "grey";
			case LogColors.cyan:      return "cyan";
			case LogColors.lightblue: return "#add8e6";
			case LogColors.lime:      return "lime";
			case LogColors.magenta:   return "magenta";
			case LogColors.violet:    return "#ee82ee";
			case LogColors.Tutorial:  return "orange";
		}
		// Any value outside the listed cases, such as an integer cast to LogColors, falls back to
		// white.
		return "white";
	}
}
