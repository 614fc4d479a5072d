using CYVIVEX.WinX.HotSpotting.Common;
using System;

namespace CYVIVEX.WinX.HotSpotting
{
    /// <summary>
    /// Class ValueHotSpotChangedEventArgs.
    /// Implements the <see cref="System.EventArgs" />
    /// Implements the <see cref="CYVIVEX.WinX.HotSpotting.Common.IValueHotSpotChangedEventArgs" />
    /// </summary>
    /// <seealso cref="System.EventArgs" />
    /// <seealso cref="CYVIVEX.WinX.HotSpotting.Common.IValueHotSpotChangedEventArgs" />
    public class ValueHotSpotChangedEventArgs : EventArgs, IValueHotSpotChangedEventArgs
    {
        /// <summary>
        /// Gets or sets the old value.
        /// </summary>
        /// <value>The old value.</value>
        public object OldValue { get; set; }

        /// <summary>
        /// Gets or sets the new value.
        /// </summary>
        /// <value>The new value.</value>
        public object NewValue { get; set; }
    }
}
