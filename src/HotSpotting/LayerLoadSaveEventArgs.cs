using CYVIVEX.WinX.HotSpotting.Common;
using System;

namespace CYVIVEX.WinX.HotSpotting
{
    /// <summary>
    /// Class LayerLoadSaveEventArgs.
    /// Implements the <see cref="System.EventArgs" />
    /// Implements the <see cref="CYVIVEX.WinX.HotSpotting.Common.ILayerLoadSaveEventArgs" />
    /// </summary>
    /// <seealso cref="System.EventArgs" />
    /// <seealso cref="CYVIVEX.WinX.HotSpotting.Common.ILayerLoadSaveEventArgs" />
    public class LayerLoadSaveEventArgs : EventArgs, ILayerLoadSaveEventArgs
    {
        /// <summary>
        /// Gets or sets the data.
        /// </summary>
        /// <value>The data.</value>
        public byte[] Data { get; set; }
    }
}
