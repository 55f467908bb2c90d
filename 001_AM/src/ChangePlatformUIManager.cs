/*
 * Holds an Inspector-set MobileButtonFlg; its Awake does nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChangePlatFormUIManager : MonoBehaviour
{
    [SerializeField]
    bool MobileButtonFlg;


    void Awake()
    {
    }
}
