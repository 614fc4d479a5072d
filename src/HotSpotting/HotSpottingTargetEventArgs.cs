using CYVIVEX.WinX.HotSpotting.Common;

namespace CYVIVEX.WinX.HotSpotting
{
    /// <summary>
    /// Class HotSpottingTargetEventArgs.
    /// Implements the <see cref="System.EventArgs" />
    /// Implements the <see cref="CYVIVEX.WinX.HotSpotting.Common.IHotSpottingTargetEventArgs" />
    /// </summary>
    /// <seealso cref="System.EventArgs" />
    /// <seealso cref="CYVIVEX.WinX.HotSpotting.Common.IHotSpottingTargetEventArgs" />
    public class HotSpottingTargetEventArgs : System.EventArgs, IHotSpottingTargetEventArgs
    {
        /// <summary>
        /// Gets or sets the hot spot.
        /// </summary>
        /// <value>The hot spot.</value>
        public IHotSpot HotSpot { get; set; }
    }
}
