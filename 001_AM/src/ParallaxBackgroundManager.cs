using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The scrolling background of battles and cut scenes: layers that follow the scroll position,
/// each by its own factor (far layers move less), and the background sprite that a cut scene
/// sets.
/// </summary>
public class ParallaxBackgroundManager : MonoBehaviour
{
    [Serializable]
    private class Layer
    {
        public SpriteRenderer RENDERER;
        /// <summary>
        /// 1 moves with the scroll, 0 stays still.
        /// </summary>
        public float FACTOR = 1f;
        [NonSerialized] public Vector3 BasePos;
    }

    [SerializeField] private List<Layer> _layers = new List<Layer>();
    [SerializeField] private int _baseSortingOrder;

    void Awake()
    {
        foreach (var layer in _layers)
        {
            layer.BasePos = layer.RENDERER.transform.localPosition;
        }
    }

    /// <summary>
    /// A cut scene's background: every layer shows bg, sorted orderOffset above the base order,
    /// back at its start position.
    /// </summary>
    public void CutSceneInitialized(Sprite bg, int orderOffset = 0)
    {
        foreach (var layer in _layers)
        {
            layer.RENDERER.sprite = bg;
            layer.RENDERER.sortingOrder = _baseSortingOrder + orderOffset;
            layer.RENDERER.transform.localPosition = layer.BasePos;
            layer.RENDERER.gameObject.SetActive(bg != null);
        }
    }

    /// <summary>
    /// Horizontal scroll: each layer moves against the scroll position's x by its factor.
    /// </summary>
    public void StartScroll(Vector3 scrollPos)
    {
        foreach (var layer in _layers)
        {
            layer.RENDERER.transform.localPosition = layer.BasePos + new Vector3(-scrollPos.x * layer.FACTOR, 0f, 0f);
        }
    }

    /// <summary>
    /// Vertical scroll, as StartScroll on y.
    /// </summary>
    public void StartScrollY(Vector3 scrollPos)
    {
        foreach (var layer in _layers)
        {
            layer.RENDERER.transform.localPosition = layer.BasePos + new Vector3(0f, -scrollPos.y * layer.FACTOR, 0f);
        }
    }

    /// <summary>
    /// No background: every layer is emptied and back at its start.
    /// </summary>
    public void ClaerBG()
    {
        foreach (var layer in _layers)
        {
            layer.RENDERER.sprite = null;
            layer.RENDERER.transform.localPosition = layer.BasePos;
            layer.RENDERER.gameObject.SetActive(false);
        }
    }
}
