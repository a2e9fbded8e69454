/*
 * Event data carrying the new spy mode state and its exit hot key text; App copies both onto the
 * main window when the view model raises SpyModeChanged.
 */
using System;

namespace Home.Common
{
    /// <summary>
    /// Changement des options du mode Spy
    /// </summary>
    public class SpyModeChangedEventArgs : EventArgs
    {
        public SpyModeChangedEventArgs(bool spyModeActivated, string hotKeySpyModeExit)
        {
            this.SpyModeActivated = spyModeActivated;
            this.HotKeySpyModeExit = hotKeySpyModeExit;
        }

        public bool SpyModeActivated { get; private set; }

        public string HotKeySpyModeExit { get; private set; }
    }
}
