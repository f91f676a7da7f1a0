/*
 * Forwards a move-to-target request to the ActionOnContact singleton and does nothing when no
 * instance exists; the optional action and destroy flag pass through unchanged.
 */
using System;
using UnityEngine;

public static class ActionOnContactExtension
{
    public static void ActionOnContactMake(this Transform iMove, Transform targetPosition, Action makeMe = null, bool destroyOnContact = false)
    {
        if (ActionOnContact.Instance != null)
        {
            ActionOnContact.Instance.ActionOnContactProc(iMove, targetPosition, makeMe, destroyOnContact);
        }
    }
}
