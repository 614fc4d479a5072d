using CYVIVEX.WinX.HotSpotting.Common;
using System.Runtime.Serialization;

namespace CYVIVEX.WinX.HotSpotting.Models
{
    /// <summary>
    /// Class SignatureSpot.
    /// Implements the <see cref="CYVIVEX.WinX.HotSpotting.Models.InkSpot" />
    /// </summary>
    /// <seealso cref="CYVIVEX.WinX.HotSpotting.Models.InkSpot" />
    [DataContract(IsReference = true)]
    public class SignatureSpot : InkSpot
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SignatureSpot"/> class.
        /// </summary>
        /// <param name="layer">The layer.</param>
        public SignatureSpot(IHotSpottingLayer layer)
            : base(layer)
        {
            // Set after InkSpot and InputSpot assigned the same shape, so all three constructors
            // agree.
            Shape = HotSpotShape.Angular;
        }
    }
}
