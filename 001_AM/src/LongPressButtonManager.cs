using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// Runs onLongPress when the pointer is kept down on the object for pressTime seconds; letting
/// go or leaving the object earlier cancels it. Disabled, it ignores presses.
/// </summary>
public class LongPressButtonManager : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
{
    [SerializeField] private float _pressTime = 0.5f;
    [SerializeField] private UnityEvent _onLongPress = new UnityEvent();

    private bool _pressing;
    private float _elapsed;

    public void OnPointerDown(PointerEventData eventData)
    {
        _pressing = enabled;
        _elapsed = 0f;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        _pressing = false;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        _pressing = false;
    }

    private void Update()
    {
        if (!_pressing)
        {
            return;
        }
        _elapsed += Time.deltaTime;
        if (_elapsed >= _pressTime)
        {
            _pressing = false;
            _onLongPress.Invoke();
        }
    }
}
