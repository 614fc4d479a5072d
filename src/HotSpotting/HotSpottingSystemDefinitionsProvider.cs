using System;
using System.ComponentModel.Composition;
using CYVIVEX.Data;
using CYVIVEX.Kernel;

namespace CYVIVEX.HotSpotting
{
    /// <summary>
    /// Class HotSpottingSystemDefinitionsProvider.
    /// Implements the <see cref="CYVIVEX.Data.SystemDefinitionProviderBase" />
    /// </summary>
    /// <seealso cref="CYVIVEX.Data.SystemDefinitionProviderBase" />
    public class HotSpottingSystemDefinitionsProvider : SystemDefinitionProviderBase
    {

        /// <summary>
        /// The instance
        /// </summary>
        private static HotSpottingSystemDefinitionsProvider instance;

        /// <summary>
        /// Gets the module identifier.
        /// </summary>
        /// <value>The module identifier.</value>
        public override Guid ModuleID
        {
            // Ties these definitions to the HotSpotting module's ID.
            get { return HotSpottingModule.ID; }
        }

        /// <summary>
        /// Gets the instance.
        /// </summary>
        /// <value>The instance.</value>
        public static HotSpottingSystemDefinitionsProvider Instance
        {
            // Created on first access and reused afterwards; the private constructor makes this
            // the only way in, always wrapping the V400 definitions.
            get { return instance ?? (instance = new HotSpottingSystemDefinitionsProvider()); }
        }

        /// <summary>
        /// Prevents a default instance of the <see cref="HotSpottingSystemDefinitionsProvider"/> class from being created.
        /// </summary>
        private HotSpottingSystemDefinitionsProvider()
            : base(new HotSpottingSystemDefinitions_V400())
        { }
    }
}
