/*
 * Binds the shared Base64 layer storage to HotSpottingLayer arrays kept under the HOTSPOTS
 * property; HotSpotThumbnailMerger.Instance loads its layers through it.
 */
using CYVIVEX.Content;
using System.Reflection;
using CYVIVEX.Kernel;
using CYVIVEX.WinX.HotSpotting.Models;

namespace CYVIVEX.Module.HotSpotting.Module
{
    public class HotSpotting : BaseHotSpotting<HotSpottingLayer>
    {
        public const string DATA_PROPERTY = "HOTSPOTS";

        #region BaseHotspotting Override
        protected override string DataProperty
        {
            get { return DATA_PROPERTY; }
        }
        #endregion BaseHotspotting Override
    }
}
