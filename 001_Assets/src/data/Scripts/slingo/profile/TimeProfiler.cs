/*
 * Offers a disposable timing helper whose constructor, Start, Stop and Dispose have empty bodies
 * and whose IsRunning always returns false, so wrapping code in it measures and records nothing.
 */
using System;
using UnityEngine;

using com.pellano.slingo;
using com.pellano.utils;

namespace com.pellano.slingo.profile
{
    public class TimeProfiler : IDisposable
    {
        public TimeProfiler(string name, bool autostart = true)
        {
            
        }

        public bool IsRunning
        {
            get
            {
                return false;
            }
        }

        public void Dispose()
        {

        }
        
        public void Start()
        {

        }
        
        public void Stop()
        {

        }
    }
}
