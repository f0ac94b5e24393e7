/*
 * Event data with no fields of its own beyond EventArgs.
 */
using System;

namespace WP7.Cydemex.Imaging.Effects
{
    public class EffectProcessStartedEventArgs : EventArgs
    {
    }
}
