/*
 * ScriptableObject asset, created from the Masters/Lacrima menu, that holds an inspector-edited
 * list of Lacrima records.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LA
{
	[CreateAssetMenu(fileName = "Lacrima", menuName = "Masters/Lacrima", order = 0)]
	public class LacrimaMaster : ScriptableObject
	{
		public List<Lacrima> Lacrimas = new List<Lacrima>()
		{
		};
	}

	/// <summary>
	/// One serializable record keyed by ELACRIMAID, holding its name, description, icon, BUYC value
	/// and type.
	/// </summary>
	[Serializable]
	public class Lacrima
	{

		public ELACRIMAID ID;
		public string NAME;

		public string DESCRIPTION;

		public Sprite ICON;

		public int BUYC;

		public ELACRIMATYPE ELACRIMATYPE;
	}
}
