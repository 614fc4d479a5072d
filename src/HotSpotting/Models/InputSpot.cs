using CYVIVEX.WinX.HotSpotting.Common;
using System.Runtime.Serialization;

namespace CYVIVEX.WinX.HotSpotting.Models
{
    /// <summary>
    /// Class InputSpot.
    /// Implements the <see cref="CYVIVEX.WinX.HotSpotting.Models.ValueHotSpot" />
    /// </summary>
    /// <seealso cref="CYVIVEX.WinX.HotSpotting.Models.ValueHotSpot" />
    [DataContract(IsReference = true)]
    public class InputSpot : ValueHotSpot
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="InputSpot"/> class.
        /// </summary>
        /// <param name="layer">The layer.</param>
        public InputSpot(IHotSpottingLayer layer)
            : base(layer)
        {
            // Replaces the shape left by HotSpot's constructor; LinkHotSpot and ObjectHotSpot keep
            // that default instead.
            Shape = HotSpotShape.Angular; 
        }
    }
}
