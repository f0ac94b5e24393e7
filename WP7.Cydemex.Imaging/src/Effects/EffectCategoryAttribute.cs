using System;

namespace WP7.Cydemex.Imaging.Effects
{
    // Effects attributes

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class EffectCategoryAttribute : Attribute
    {
        // Class Methods and Properties

        public EffectCategoryAttribute() : this(EffectCategory.Unknown, false) { }

        /// <summary>
        /// The effect has settings and is marked as synchronous.
        /// </summary>
        public EffectCategoryAttribute(EffectCategory category) : this(category, true, false) { }

        /// <summary>
        /// The form with named arguments (color, register, creatable); nothing reads those three.
        /// </summary>
        public EffectCategoryAttribute(EffectCategory category, bool configurable = false, bool workAsync = false, bool color = false, bool register = true, bool creatable = true)
            : this(category, configurable, workAsync) { }

        /// <summary>
        /// The effect is marked as synchronous.
        /// </summary>
        public EffectCategoryAttribute(EffectCategory category, bool configurable) : this(category, configurable, false) { }

        /// <summary>
        /// Describes an effect class: its category, whether it has settings, and whether it runs
        /// asynchronously. It is allowed once per class and is not inherited, so each effect
        /// declares its own.
        /// </summary>
        public EffectCategoryAttribute(EffectCategory category, bool configurable, bool workAsync)
        {
            Category = category;
            Configurable = configurable;
            WorkAsynchronous = workAsync;
        }

        public EffectCategory Category
        {
            get;
            private set;
        }

        public bool Configurable
        {
            get;
            private set;
        }

        public bool WorkAsynchronous
        {
            get;
            private set;
        }
    }
}
