/*
 * Progress arguments for an effect; the one-argument constructor passes a null user state.
 */
using System.ComponentModel;

namespace WP7.Cydemex.Imaging.Effects
{
    public class EffectProgressChangedEventArgs : ProgressChangedEventArgs
    {
        public EffectProgressChangedEventArgs(int progressPercentage) : base(progressPercentage, null) { }

        public EffectProgressChangedEventArgs(int progressPercentage, object userState) : base(progressPercentage, userState) { }
    }
}
