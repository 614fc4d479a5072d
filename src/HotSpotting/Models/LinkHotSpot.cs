using CYVIVEX.WinX.HotSpotting.Common;
using System.Runtime.Serialization;

namespace CYVIVEX.WinX.HotSpotting.Models
{
    /// <summary>
    /// Class LinkHotSpot.
    /// Implements the <see cref="CYVIVEX.WinX.HotSpotting.Models.ValueHotSpot" />
    /// </summary>
    /// <seealso cref="CYVIVEX.WinX.HotSpotting.Models.ValueHotSpot" />
    [DataContract(IsReference = true)]
    public class LinkHotSpot : ValueHotSpot
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LinkHotSpot"/> class.
        /// </summary>
        /// <param name="layer">The layer.</param>
        public LinkHotSpot(IHotSpottingLayer layer)
            : base(layer)
        {
        }
    }
}
