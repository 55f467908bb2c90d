using UnityEngine;
using UnityEngine.UI;

namespace CALBETEC.UI
{
    /// <summary>
    /// A plain list button whose face is a single picture.
    /// </summary>
    public class CommonButtonController : MonoBehaviour
    {
        [SerializeField] private Image _image;

        public void SetImage(Sprite sprite)
        {
            _image.sprite = sprite;
        }
    }
}
