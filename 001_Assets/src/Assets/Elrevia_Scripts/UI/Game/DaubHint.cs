/*
 * Runs a one-shot ten-second countdown and raises DaubHintTimerElapsed when it runs out, but only
 * if something has subscribed. Callers restart the countdown with StartDaubHintTimer and cancel it
 * with StopDaubHintTimer. The System.Timers timer raises Elapsed on a thread-pool thread, not on
 * Unity's main thread.
 */
using System;
using System.Runtime.CompilerServices;
using System.Timers;
using UnityEngine;

internal class DaubHint {
	/// <summary>
	/// Countdown length in milliseconds, passed straight to the Timer.
	/// </summary>
	private const int HINT_TIME = 10000;

	private Timer daubTimer;

	private TimerElaspsedEventHandler hintTimerElapsed;

    public delegate void TimerElaspsedEventHandler();

    public event TimerElaspsedEventHandler DaubHintTimerElapsed {
        [MethodImpl(MethodImplOptions.Synchronized)]
        add {
            this.hintTimerElapsed = (TimerElaspsedEventHandler) Delegate.Combine(this.hintTimerElapsed, value);
        }
        [MethodImpl(MethodImplOptions.Synchronized)]
        remove {
            this.hintTimerElapsed = (TimerElaspsedEventHandler) Delegate.Remove(this.hintTimerElapsed, value);
        }
    }

    public DaubHint() {
		this.daubTimer = new Timer(HINT_TIME);
		// One-shot: without this the event would repeat every ten seconds until the timer is
		// stopped.
		this.daubTimer.AutoReset = false;
		this.daubTimer.Elapsed += this.OnTimerElapsed;
	}

	~DaubHint() {
		this.daubTimer.Elapsed -= this.OnTimerElapsed;
		this.daubTimer.Dispose();
		this.daubTimer = null;
    }

	public void StartDaubHintTimer() {
		// Stopping first makes a restart count the full ten seconds from now instead of carrying
		// on with the earlier countdown.
		this.StopDaubHintTimer();
		this.daubTimer.Start();
    }

	public void StopDaubHintTimer() {
		if (this.daubTimer.Enabled) {
			this.daubTimer.Stop();
        }
    }

	private void OnTimerElapsed(object sender, ElapsedEventArgs e) {
		if (this.hintTimerElapsed != null) {
			Debug.Log("hint timer elapsed");
			this.hintTimerElapsed();
        }
    }
}
