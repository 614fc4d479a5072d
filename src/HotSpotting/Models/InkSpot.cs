using CYVIVEX.WinX.HotSpotting.Common;
using System.Runtime.Serialization;

namespace CYVIVEX.WinX.HotSpotting.Models
{
    /// <summary>
    /// Class InkSpot.
    /// Implements the <see cref="CYVIVEX.WinX.HotSpotting.Models.InputSpot" />
    /// </summary>
    /// <seealso cref="CYVIVEX.WinX.HotSpotting.Models.InputSpot" />
    [DataContract(IsReference = true)]
    public class InkSpot : InputSpot
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="InkSpot"/> class.
        /// </summary>
        /// <param name="layer">The layer.</param>
        public InkSpot(IHotSpottingLayer layer)
            : base(layer)
        {
            // Repeats the angular shape InputSpot already set, so ink spots stay angular whatever
            // the base constructor assigns.
            Shape = HotSpotShape.Angular;
        }
    }
}
