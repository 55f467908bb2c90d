/*
 * Base component for per-scene controllers. In Awake it registers itself with SceneManager under
 * its sceneName, and when destroyed it unregisters. It also reads the arguments SceneManager
 * stored for that scene.
 */
using System;
using Cysharp.Threading.Tasks;
using UniRx;
using UnityEngine;

namespace Common
{
	[DisallowMultipleComponent]
	public abstract class SceneControllerBase : MonoBehaviour
	{
		public abstract SceneNames sceneName { get; }

		protected virtual void Awake()
		{
			SceneManager.Ins.RegisterSceneController( this );
		}
		protected virtual void OnDestroy()
		{
			// Skips unregistering when no SceneManager instance exists.
			if( !SceneManager.HasInstance )
			{
				return;
			}

			SceneManager.Ins.UnregisterSceneController( this );
		}
		protected virtual void OnEnable(){ }
		protected virtual void OnDisable(){ }
		protected virtual void OnApplicationFocus(bool focus){ }
		protected virtual void OnApplicationPause(bool pause){ }

		/// <summary>
		/// Falls back to a new T when no arguments were stored for this scene or they are of
		/// another type (the `as T` cast yields null), so callers never get null.
		/// </summary>
		protected T GetArgs< T >() where T : class, SceneManager.ISceneArgs , new()
		{
			T ? result = SceneManager.Ins.GetArgs< T >( sceneName );
			if( result is null )
			{
				result = new T();
			}

			return result;
		}

		protected async UniTask ReplaceScene( SceneNames _next, SceneManager.ISceneArgs ? _args = null )
		{
			await SceneManager.Ins.RemoveScene( sceneName );
		}
	}
}
