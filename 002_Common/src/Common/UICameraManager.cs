/*
 * Singleton exposing the Inspector-assigned UI camera, which may be null.
 */
using UnityEngine;

namespace Common
{
	public class UICameraManager : SingletonMonoBehaviour< UICameraManager >
	{
		[SerializeField] private Camera? _UICamera;
		public Camera? UICamera => _UICamera;
	}
}
