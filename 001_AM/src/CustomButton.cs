/*
 * Moves a shared selection pointer onto this object when the UI event system selects it, then
 * fires the registered listeners. Three flags choose which pointer UtilityManager places: general,
 * main or dungeon. The Change methods keep those flags exclusive. OnSelect checks two disable
 * flags and starts CoSetPointer, which waits a frame or _wait seconds before placing the pointer.
 * It invokes the listeners right away, so they run before the pointer moves.
 */
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

using System.Collections;

public class CustomButton : MonoBehaviour, ISelectHandler
{
	[SerializeField] public float _posX;

	[SerializeField] public float _posY;

	[SerializeField] bool _setPointer = true;

	[SerializeField] bool _setPointerMain;

	[SerializeField] bool _setDungeonPointer;

	bool _disableOnSelect;

	bool _disableIndividualOnSelect;

	[SerializeField] float _wait;


	/// <summary>
	/// Immediate form of CoSetPointer. When the dungeon flag is set it first clears the other two,
	/// so only the dungeon pointer is placed even if the inspector set several flags.
	/// </summary>
	public void SetPointer()
	{
		if (_setDungeonPointer)
		{
			ChangeDungeonPointer();
		}

		Debug.Log("Call SetPointer");
		Debug.Log(gameObject.name);

		Debug.Log(_disableOnSelect + " _disableOnSelect was selected");			
		Debug.Log(_disableIndividualOnSelect + " _disableIndividualOnSelect was selected");

		if (_disableOnSelect) return;
		if (_disableIndividualOnSelect) return;

		if (_setPointer)
		{
			UtilityManager.Ins.SetPointer(gameObject, _posX, _posY);
		}
		if (_setPointerMain)
		{
			UtilityManager.Ins.SetPointerMain(gameObject, _posX, _posY);
		}

		if (_setDungeonPointer)
		{
			SetDungeonPointer();
		}
	}

	/// <summary>
	/// A _wait of 0 yields one frame; any other value waits that many seconds, so 0.2 delays by 0.2
	/// s. The disable flags are read after the wait, so disabling during the delay stops the
	/// pointer move.
	/// </summary>
	public IEnumerator CoSetPointer()
    {
		if(_wait == 0)
        {
			yield return null;
        }
        else
        {
			yield return new WaitForSeconds(_wait);
        }
		if (_setDungeonPointer)
		{
			ChangeDungeonPointer();
		}

		Debug.Log("Call SetPointer");
		Debug.Log(gameObject.name);

		Debug.Log(_disableOnSelect + " _disableOnSelect was selected");
		Debug.Log(_disableIndividualOnSelect + " _disableIndividualOnSelect was selected");

		if (_disableOnSelect) yield break;
		if (_disableIndividualOnSelect) yield break;			

		if (_setPointer)
		{
			UtilityManager.Ins.SetPointer(gameObject, _posX, _posY);
		}
		if (_setPointerMain)
		{
			UtilityManager.Ins.SetPointerMain(gameObject, _posX, _posY);
		}

		if (_setDungeonPointer)
		{
			SetDungeonPointer();
		}
	}

	/// <summary>
	/// Only toggles the general pointer and leaves the main and dungeon flags as they are.
	/// </summary>
	public void ChangePointer(bool flg)
	{
		_setPointer = flg;
	}

	public void ChangePointer()
	{
		_setPointer = true;
		_setPointerMain = false;
		_setDungeonPointer = false;
	}
	public void ChangeMainPointer()
	{
		_setPointer = false;
		_setPointerMain = true;
		_setDungeonPointer = false;
	}
	public void ChangeDungeonPointer()
	{
		_setPointer = false;
		_setPointerMain = false;
		_setDungeonPointer = true;
	}

	/// <summary>
	/// Needs a DungeonRoomManager on the same object. The room Id is also stored as the dungeon's
	/// selected room.
	/// </summary>
	public void SetDungeonPointer()
	{
		UtilityManager.Ins.SetDungeonPointer(gameObject, _posX, _posY);
		Debug.Log("SetDungeonPointer : ID :" + gameObject.GetComponent<DungeonRoomManager>().RoomData.Id);
		DUNGEON.DungeonManager.Ins.SelectRoomPos = gameObject.GetComponent<DungeonRoomManager>().RoomData.Id;
	}

	public void SetBattlePointer()
	{

	}

	UnityEvent _selectEvent = new UnityEvent();

	public void RemoveAllAndAddListenerOnSelect(UnityAction _cb)
	{
		_selectEvent.RemoveAllListeners();
		_selectEvent.AddListener(_cb);
	}

	public void RemoveAllListenerOnSelect()
	{
		_selectEvent.RemoveAllListeners();
	}

	public void AddListenerOnSelect(UnityAction _cb)
	{
		_selectEvent.AddListener(_cb);
	}


	/// <summary>
	/// If either disable flag is set, neither the pointer nor the listeners run.
	/// </summary>
	public void OnSelect(BaseEventData eventData)
	{		
		Debug.Log(gameObject.name + " was selected");
		Debug.Log(_disableOnSelect + " _disableOnSelect was selected");
		Debug.Log(_disableIndividualOnSelect + " _disableIndividualOnSelect was selected");

		if (_disableOnSelect) return;
		if (_disableIndividualOnSelect) return;			

		StartCoroutine(CoSetPointer());

		_selectEvent.Invoke();
	}

	/// <summary>
	/// Both enable states are stored inverted, so a new button with both fields false reacts to
	/// selection.
	/// </summary>
	public void EnableIndividualOnSelect(bool enable)
	{
		_disableIndividualOnSelect = !enable;
	}

	public void EnableOnSelect(bool enable)
	{
		_disableOnSelect = !enable;
	}
}
