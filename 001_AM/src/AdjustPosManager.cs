/*
 * Unity component with an inspector-assigned list of target objects and a positioning method that
 * takes a command id.
 */
using System.Collections.Generic;
using UnityEngine;

public class AdjustPosManager : MonoBehaviour
{
    [SerializeField]
    public List<GameObject> _targets;
    public void SetPos(COMDATA.COMMANDID cOMMANDID)
    {

    }
}
