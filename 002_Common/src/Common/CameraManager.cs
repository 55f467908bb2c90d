/*
 * Exposes a camera assigned in the Inspector through a singleton.
 */
using UnityEngine;

namespace Common
{
	public class CameraManager : SingletonMonoBehaviour< CameraManager >
	{
		[SerializeField] private Camera? _mainCamera;
		public Camera mainCamera => _mainCamera;
	}
}
