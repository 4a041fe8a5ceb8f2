/*
 * Forwards Unity's application quit, pause and focus callbacks to C# events, so other code can
 * react to them without being a MonoBehaviour itself. Each event's add and remove accessors
 * combine into, or remove from, a private delegate. Each Unity callback invokes that delegate with
 * the status it received and skips the call when the delegate is null.
 */
using System;
using UnityEngine;

public class EventForwarder : MonoBehaviour {
    public delegate void EventHandler();
    public delegate void EventHandler<T>(T e);

    private EventHandler applicationQuit;
    /// <summary>
    /// Starts with an empty handler that outside code cannot remove, so this delegate stays
    /// non-null. The quit and focus delegates start as null.
    /// </summary>
    private EventHandler<bool> applicationPause = ((bool b) => { });
    private EventHandler<bool> applicationFocus;

    public event EventHandler ApplicationQuitEvent {
        add {
            applicationQuit = (EventHandler)Delegate.Combine(applicationQuit, value);
        }
        remove {
            applicationQuit = (EventHandler)Delegate.Remove(applicationQuit, value);
        }
    }

    public event EventHandler<bool> ApplicationPauseEvent {
        add {
            applicationPause = (EventHandler<bool>)Delegate.Combine(applicationPause, value);
        }
        remove {
            applicationPause = (EventHandler<bool>)Delegate.Remove(applicationPause, value);
        }
    }

    public event EventHandler<bool> ApplicationFocusEvent {
        add {
            applicationFocus = (EventHandler<bool>)Delegate.Combine(applicationFocus, value);
        }
        remove {
            applicationFocus = (EventHandler<bool>)Delegate.Remove(applicationFocus, value);
        }
    }

    public void OnApplicationQuit() {
        if (applicationQuit != null) {
            applicationQuit();
        }
    }

    public void OnApplicationPause(bool pauseStatus) {
        if (applicationPause != null) {
            applicationPause(pauseStatus);
        }
    }

    public void OnApplicationFocus(bool focusStatus) {
        if (applicationFocus != null) {
            applicationFocus(focusStatus);
        }
    }
}
