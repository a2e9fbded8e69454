using System;

namespace Home.Common
{
    /// <summary>
    /// Arguments des événements des view models
    /// </summary>
    public class MyEventArgs : EventArgs
    {
    }
}
