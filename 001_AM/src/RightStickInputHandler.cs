/*
 * Turns right-stick input into simulated pointer hover over four command buttons. Each frame
 * Update reads the look action and snaps it to up, down, left or right. It asks the
 * BUICommandManager on the same object for the button in that direction, then sends pointer-exit
 * to the old target and pointer-enter to the new one. Releasing the stick into the dead zone
 * clears the hover and the remembered direction.
 */
using COMDATA;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;

public class RightStickInputHandler : MonoBehaviour
{
    public InputActionReference lookAction;
    public float deadZoneThreshold = 0.6f;

    private Vector2 lastDirection = Vector2.zero;
    private GameObject currentTarget;

    void Update()
    {
        if (lookAction == null) return;

        Vector2 lookInput = lookAction.action.ReadValue<Vector2>();
        // The tutorial check comes before any focus change, so a target entered before the
        // tutorial stays entered.
        if (UtilityManager.Ins.IsTutorial())
        {
            return;
        }

        // Uses the magnitude with a default threshold of 0.6: (0.5, 0.3) is about 0.58 and stays
        // in the dead zone, while (0.6, 0) counts.
        if (lookInput.magnitude >= deadZoneThreshold)
        {
            Vector2 dir = Get4Direction(lookInput);

            // Holding the same direction does nothing more; only a new direction looks up a target
            // again.
            if (dir != lastDirection)
            {
                lastDirection = dir;
                GameObject target = GetTargetObjectInDirection(dir);

                if (target != currentTarget)
                {
                    // 前のターゲットからフォーカス外消す
                    if (currentTarget != null)
                    {
                        ExecuteEvents.Execute(currentTarget, new PointerEventData(EventSystem.current), ExecuteEvents.pointerExitHandler);
                    }

                    currentTarget = target;

                    if (currentTarget != null)
                    {
                        ExecuteEvents.Execute(currentTarget, new PointerEventData(EventSystem.current), ExecuteEvents.pointerEnterHandler);
                    }
                }
            }
        }
        else
        {
            // スティック戻したら消す
            if (currentTarget != null)
            {
                ExecuteEvents.Execute(currentTarget, new PointerEventData(EventSystem.current), ExecuteEvents.pointerExitHandler);
                currentTarget = null;
            }

            // Resetting the direction lets the next push in the same direction trigger again.
            lastDirection = Vector2.zero;
        }
    }

    Vector2 Get4Direction(Vector2 input)
    {
        // Ties go vertical: (0.5, 0.5) gives up and (0.5, -0.5) gives down.
        if (Mathf.Abs(input.x) > Mathf.Abs(input.y))
            return input.x > 0 ? Vector2.right : Vector2.left;

        return input.y > 0 ? Vector2.up : Vector2.down;
    }

    /// <summary>
    /// Needs a BUICommandManager on the same GameObject; returns whatever that manager gives for
    /// the pad direction.
    /// </summary>
    GameObject GetTargetObjectInDirection(Vector2 direction)
    {
        if (direction == Vector2.up) return gameObject.GetComponent<BUICommandManager>().GetCommand_PAD(COMMANDID.TOP);
        if (direction == Vector2.down) return gameObject.GetComponent<BUICommandManager>().GetCommand_PAD(COMMANDID.BOTTOM);
        if (direction == Vector2.left) return gameObject.GetComponent<BUICommandManager>().GetCommand_PAD(COMMANDID.LEFT);
        if (direction == Vector2.right) return gameObject.GetComponent<BUICommandManager>().GetCommand_PAD(COMMANDID.RIGHT);

        return null;
    }
}
