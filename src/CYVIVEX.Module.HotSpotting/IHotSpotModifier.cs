/*
 * Contract for a hot-spot modifier: IsResponsible decides whether it applies, and Modify changes
 * the hot spot.
 */
using CYVIVEX.WinX.HotSpotting.Common;

namespace CYVIVEX.Module.HotSpotting
{
    public interface IHotSpotModifier
    {
        bool IsResponsible(IHotSpot hotspot);
        void Modify(IHotSpot hotspot);
    }
}
