/*
 * A component whose Start and Update have empty bodies.
 */
using UnityEngine;





public class buton : MonoBehaviour

{
       
    void Start()
    {
       
    }


    void Update()
    {
       
    }
}
