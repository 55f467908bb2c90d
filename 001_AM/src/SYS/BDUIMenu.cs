/*
 * Gives BDUIMenu a public default sub-menu offset and an empty constructor.
 */
using System;
using UnityEngine;

namespace SYS
{
    public partial class BDUIMenu
    {
        public Vector3 MenuSubPos = new Vector3(800, -160);    // デフォルトのサブメニューの位置
        public BDUIMenu()
        {
        }
    }
}
