using System.Runtime.Serialization;
using CYVIVEX.WinX.HotSpotting.Common;

namespace CYVIVEX.WinX.HotSpotting.Models
{
    /// <summary>
    /// Class ScanSpot.
    /// Implements the <see cref="CYVIVEX.WinX.HotSpotting.Models.MediaSpot" />
    /// </summary>
    /// <seealso cref="CYVIVEX.WinX.HotSpotting.Models.MediaSpot" />
    [DataContract(IsReference = true)]
    public class ScanSpot : MediaSpot
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ScanSpot"/> class.
        /// </summary>
        /// <param name="layer">The layer.</param>
        public ScanSpot(IHotSpottingLayer layer) : base(layer)
        {
        }
    }
}
