using System.Collections.Generic;
using COMDATA;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The action order of the round: one face per fighter, top to bottom in acting order. Fighters
/// whose turn is over are dimmed and the one acting now stands out.
/// </summary>
public class BUIActionOrderList : MonoBehaviour
{
    [SerializeField] private GameObject _orderObjectPrefab;
    [SerializeField] private GameObject _content;
    [SerializeField] private Color _colorTurnEnd = new Color(0.5f, 0.5f, 0.5f, 0.5f);
    [SerializeField] private float _currentScale = 1.2f;

    private readonly List<GameObject> _orderObjects = new List<GameObject>();

    public void Init()
    {
        TerminateOrder();
    }

    /// <summary>
    /// A face per entry of orders, in order; each entry keeps its face in OrderObject.
    /// </summary>
    public void NewOrderList(List<OrderList> orders)
    {
        TerminateOrder();
        float offsetY = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.ScreenBDUI.BUIActionOrderListVariable.OrderObjectYPosOffset;
        for (int i = 0; i < orders.Count; i++)
        {
            var order = orders[i];
            var obj = Instantiate(_orderObjectPrefab);
            obj.transform.SetParent(_content.transform, false);
            obj.transform.localPosition = new Vector3(0, -i * offsetY, 0);
            obj.GetComponent<Image>().sprite = GetFace(order);
            order.OrderObject = obj;
            _orderObjects.Add(obj);
        }
        UpdateOrderList(orders);
    }

    /// <summary>
    /// Dims the faces whose turn is over and enlarges the first one still to act.
    /// </summary>
    public void UpdateOrderList(List<OrderList> orders)
    {
        bool currentFound = false;
        foreach (var order in orders)
        {
            if (order.OrderObject == null)
            {
                continue;
            }
            order.OrderObject.GetComponent<Image>().color = order.TurnEndFlg ? _colorTurnEnd : Color.white;
            bool current = !currentFound && !order.TurnEndFlg;
            if (current)
            {
                currentFound = true;
            }
            order.OrderObject.transform.localScale = current ? new Vector3(_currentScale, _currentScale, 1f) : Vector3.one;
        }
    }

    /// <summary>
    /// Takes every face away.
    /// </summary>
    public void TerminateOrder()
    {
        foreach (var obj in _orderObjects)
        {
            if (obj != null)
            {
                Destroy(obj);
            }
        }
        _orderObjects.Clear();
    }

    private static Sprite GetFace(OrderList order)
    {
        var gameManager = SingletonMonoBehaviour<GameManager>.Ins;
        if (order.eCHARATYPE == ECHARATYPE.PLAYER)
        {
            var chara = gameManager.charaMaster.Charas.Find(c => c.ID == order.PID);
            return chara != null ? chara.IMGFACE : null;
        }
        var enemy = gameManager.enemyMaster.ENEMYs.Find(e => e.ID == order.EID);
        return enemy != null ? enemy.IMGENEMY : null;
    }
}
