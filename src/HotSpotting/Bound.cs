namespace CYVIVEX.Module
{
    /// <summary>
    /// Class Bound.
    /// Implements the <see cref="CYVIVEX.WinX.HotSpotting.Common.IBounds" />
    /// </summary>
    /// <seealso cref="CYVIVEX.WinX.HotSpotting.Common.IBounds" />
    class Bound : WinX.HotSpotting.Common.IBounds
    {
        /// <summary>
        /// Gets or sets the height.
        /// </summary>
        /// <value>The height.</value>
        public double Height
        {
            // Plain value holder with no validation, so zero or negative sizes and any position
            // pass through unchanged to whoever reads the bounds.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the width.
        /// </summary>
        /// <value>The width.</value>
        public double Width
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the x.
        /// </summary>
        /// <value>The x.</value>
        public double X
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the y.
        /// </summary>
        /// <value>The y.</value>
        public double Y
        {
            get;
            set;
        }
    }
}
