/*
 * Runs work on the UI thread.
 */
using System;
using System.Windows;

namespace Tools
{
    public static class ThreadHelper
    {
        public static void ViewThreadExecute(Action action)
        {
            Application.Current.Dispatcher.Invoke(action);
        }
    }
}
