using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Runs an action when a moving object reaches its target (see ActionOnContactExtension), e.g. when a
/// window slid by SmoothMove has arrived; the moving object may then be destroyed.
/// </summary>
public class ActionOnContact : MonoBehaviour
{
    public static ActionOnContact Instance;

    /// <summary>
    /// Closer than this the objects touch (SmoothMove stops as close).
    /// </summary>
    public float contactDistance = 0.05f;

    void Awake()
    {
        if (Instance == null || !Instance.isActiveAndEnabled)
        {
            Instance = this;
        }
    }

    void OnEnable()
    {
        Awake();
    }

    public void ActionOnContactProc(Transform iMove, Transform target, Action makeMe, bool destroyOnContact)
    {
        StartCoroutine(WaitForContact(iMove, target, makeMe, destroyOnContact));
    }

    IEnumerator WaitForContact(Transform iMove, Transform target, Action makeMe, bool destroyOnContact)
    {
        while (iMove != null && target != null && Vector3.Distance(iMove.position, target.position) > contactDistance)
        {
            yield return null;
        }

        if (iMove == null || target == null)
        {
            yield break;
        }

        if (makeMe != null)
        {
            makeMe();
        }

        if (destroyOnContact)
        {
            Destroy(iMove.gameObject);
        }
    }
}
