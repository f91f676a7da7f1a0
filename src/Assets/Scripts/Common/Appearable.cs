/*
 * Shows and hides a panel by switching its own Canvas together with the child raycasters and
 * canvases collected when Start runs. Open and Close call Start themselves if the main canvas is
 * not cached yet, so they work before Unity calls Start. Opened returns false when there is no
 * Canvas.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Класс для упрощения доступа к управлению объектами, отображающими панели/окна.
/// </summary>
public class Appearable : MonoBehaviour
{
    protected Canvas _mainCanvas;
    protected List<GraphicRaycaster> _raycastes = new List<GraphicRaycaster>();
    protected List<Canvas> _canvases = new List<Canvas>();

    public bool Opened
    {
        get
        {
            if (_mainCanvas == null)
            {
                return false;
            }

            return _mainCanvas.enabled;
        }
    }

    /// <summary>
    /// Отключает отображение объекта.
    /// </summary>
    public void Close()
    {
        if (_mainCanvas == null)
        {
            Start();
        }

        _mainCanvas.enabled = false;
        _raycastes.ForEach(x => x.enabled = false);
        _canvases.ForEach(x => x.enabled = false);
    }

    /// <summary>
    /// Включает отображение объекта.
    /// </summary>
    public void Open()
    {
        if (_mainCanvas == null)
        {
            Start();
        }

        _mainCanvas.enabled = true;
        _raycastes.ForEach(x => x.enabled = true);
        _canvases.ForEach(x => x.enabled = true);
    }

    private void Start()
    {
        _mainCanvas = GetComponent<Canvas>();
        // Raycasters are gathered from inactive children as well (true); canvases only from active
        // ones, including this object's own Canvas.
        _raycastes.AddRange(gameObject.GetComponentsInChildren<GraphicRaycaster>(true));
        _canvases.AddRange(gameObject.GetComponentsInChildren<Canvas>());
        // A canvas disabled in the scene makes Start disable every collected raycaster and canvas
        // to match.
        if (_mainCanvas != null && !_mainCanvas.enabled)
        {
            Close();
        }
    }

    private void Update()
    {
    }
}
