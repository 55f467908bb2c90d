/*
 * Input for the guild selection screen; its EndEvent starts empty and TouchBack invokes it.
 */
using UnityEngine.Events;


public class SelectGuildManager_In
{
    public UnityEvent EndEvent = new UnityEvent();
}
