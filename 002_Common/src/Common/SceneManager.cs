/*
 * Tracks additively loaded scenes keyed by SceneNames, each entry holding its arguments, load
 * operation and controller. AddScene records the entry before starting Unity's async load. The
 * scene's SceneControllerBase later registers from Awake, which runs any queued ready callback and
 * emits onAddScene. RemoveScene waits for the load to finish, unloads the scene, then drops the
 * entry. A controller unregistering emits onRemoveScene. Start subscribes a logger to every change
 * in the table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Common
{
	public partial class SceneManager : SingletonMonoBehaviour< SceneManager >
	{
		public delegate void OnReadyAction();

		//===============================================================
		// class
		//===============================================================
		private class SceneInfo
		{
			public SceneManager.ISceneArgs? args       = null;
			public SceneControllerBase? controller = null;
			public AsyncOperation? loader     = null;
		}

		//===============================================================
		// プロパティ
		//===============================================================
		public IObservable<Unit> onStartFinish => _onStartFinish;
		public IObservable< SceneNames > onAddScene => m_onAddScene;
		public IObservable< SceneNames > onRemoveScene => m_onRemoveScene;
		public static SceneNames startScene { get; set; }

		//===============================================================
		// 変数
		//===============================================================
		public Subject< Unit > _onStartFinish = new Subject<Unit>();
		private Subject< SceneNames > m_onAddScene = new Subject< SceneNames >();
		private Subject< SceneNames > m_onRemoveScene = new Subject< SceneNames >();

		/// <summary>
		/// Holds one entry per scene requested through AddScene, kept from load start until unload
		/// completes; ContainsScene reads it to reject duplicate loads.
		/// </summary>
		private readonly ReactiveDictionary< SceneNames, SceneInfo > m_sceneInfoTbl = new ReactiveDictionary< SceneNames, SceneInfo >();
		/// <summary>
		/// Holds callbacks waiting for a scene's controller to register, at most one per scene
		/// because Dictionary.Add throws on a duplicate key.
		/// </summary>
		private readonly Dictionary< SceneNames, OnReadyAction > _onReadyActionTbl = new Dictionary<SceneNames, OnReadyAction>();

		//===============================================================
		// 関数
		//===============================================================
		public void Start()
		{
			// Logs every add, remove or replace in the scene table; AddTo ends the subscription
			// with this component.
			Observable.Merge(
						  m_sceneInfoTbl.ObserveAdd().Select( x => x.ToString() ),
						  m_sceneInfoTbl.ObserveRemove().Select( x => x.ToString() ),
						  m_sceneInfoTbl.ObserveReplace().Select( x => x.ToString() )
					  ).Subscribe( x => DebugLog.Log( "Scene Changed\n" + string.Join( "\n", x ), DebugLog.LogColors.lime ) )
					  .AddTo( this );

			// Subject does not replay, so subscribers added after Start miss this notification.
			_onStartFinish.OnNext( Unit.Default );
		}

		public void RegisterSceneController( SceneControllerBase _sc )
		{
			var info = FindInfo( _sc.sceneName );
			// A controller whose scene has no table entry is not tracked, and neither its ready
			// callback nor onAddScene fires.
			if	( info is null )
			{
				return;
			}
			info.controller = _sc;

			// Runs the queued ready callback, then clears it so a later registration does not
			// repeat it.
			if ( _onReadyActionTbl.TryGetValue(_sc.sceneName, out var action) && action != null )
			{
				action();
			}
			_onReadyActionTbl.Remove( _sc.sceneName );

			m_onAddScene.OnNext( _sc.sceneName );
		}

		public void UnregisterSceneController( SceneControllerBase _sc )
		{
			var info = FindInfo( _sc.sceneName );
			if	( info is null )
			{
				return;
			}

			// Emits while the controller is still stored, before clearing it.
			m_onRemoveScene.OnNext( _sc.sceneName );

			info.controller = null;
		}

		public T? GetArgs< T >( SceneNames _sceneName ) where T : class,ISceneArgs
		{
			return FindInfo( _sceneName )?.args as T;
		}
		public T? GetSceneController< T > () where T : SceneControllerBase
		{
			// Compares exact runtime types, so a subclass of T is not found; returns null when no
			// match is registered.
			return m_sceneInfoTbl.Values.Select(x => x.controller ).FirstOrDefault( x => x?.GetType() == typeof( T ) ) as T;
		}

		//! シーンがすでに存在しているかどうか
		public bool ContainsScene( SceneNames _sceneName )
		{
			return m_sceneInfoTbl.ContainsKey( _sceneName );
		}

		public AsyncOperation? AddScene( SceneNames _sceneName, ISceneArgs _args = null )
		{
			// Returns null instead of loading the same scene twice.
			if( ContainsScene( _sceneName ) )
			{
				return null;
			}

			var info = new SceneInfo
					   {
						   args = _args
					   };
			// Stored before LoadSceneAsync, so a second AddScene during the load is rejected and
			// the controller's Awake finds the entry.
			m_sceneInfoTbl[ _sceneName ] = info;

			var loader = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(
								 _sceneName.ToString(),
								 LoadSceneMode.Additive
							 );
			info.loader = loader;

			return loader;
		}

		public async UniTask RemoveScene( SceneNames _sceneName )
		{
			if ( m_sceneInfoTbl.TryGetValue( _sceneName, out var info ) )
			{
				// Waits for the pending load so the unload is never requested mid-load.
				await UniTask.WaitUntil( () => info.loader.isDone );

				await UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync( _sceneName.ToString() ).ToUniTask();

				// Removed only after the unload completes, so ContainsScene stays true until then.
				m_sceneInfoTbl.Remove( _sceneName );
			}
			else
			{
				DebugLog.LogError( $"not exist scene {_sceneName}" );
			}
		}

		public UniTask RemoveAllScene()
		{
			// Keys are copied to an array first because each RemoveScene removes from the table
			// while the removals run concurrently.
			return UniTask.WhenAll( m_sceneInfoTbl.Keys.ToArray().Select( x => RemoveScene( x ) ) );
		}

		public async UniTask ChangeScene( string _sceneName )
		{
			await RemoveAllScene();
		}

		public void AddOnReadyAction( SceneNames sceneName, OnReadyAction callback )
		{
			// A registered controller means the callback runs at once; otherwise it is queued for
			// RegisterSceneController, and queuing a second one for the same scene throws.
			if ( FindInfo( sceneName )?.controller != null )
			{
				callback?.Invoke();
				return;
			}
			_onReadyActionTbl.Add( sceneName, callback );
		}

		private SceneInfo? FindInfo( SceneNames _sceneName )
		{
			m_sceneInfoTbl.TryGetValue( _sceneName, out var info );
			return info;
		}
	}
}
