/*
 * Three small enums; each puts NONE first at 0, so a default value reads NONE.
 */
using UnityEngine;

namespace CINEMA
{
	public enum CINEMA_FACETYPE
	{
		NONE			,
		JOY				,
		ANGER			,
		SURPRISE		,
		SUSPICIOUS		,
	}
	public enum CINEMA_TALKPOS
	{
		NONE			,
		RIGHT			,
		LEFT			,
	}
	public enum CINEMA_TALKPREVTYPE
	{
		NONE			,
		HARF			,
		STAY			,
	}
}
