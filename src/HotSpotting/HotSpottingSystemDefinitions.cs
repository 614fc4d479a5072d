using System;
using CYVIVEX.Data;
using CYVIVEX.Kernel;

namespace CYVIVEX.HotSpotting
{
    /// <summary>
    /// Class HotSpottingSystemDefinitions_V400.
    /// Implements the <see cref="CYVIVEX.Data.SystemDefinitionsBase" />
    /// </summary>
    /// <seealso cref="CYVIVEX.Data.SystemDefinitionsBase" />
    public class HotSpottingSystemDefinitions_V400 : SystemDefinitionsBase
    {
        /// <summary>
        /// The version
        /// </summary>
        public static readonly Version VERSION = new Version(4, 0, 0, 0);

        /// <summary>
        /// Gets the version.
        /// </summary>
        /// <value>The version.</value>
        public override Version Version
        {
            get { return VERSION; }
        }

        /// <summary>
        /// Defines the system classifications.
        /// </summary>
        /// <param name="environment">The environment.</param>
        /// <returns>CYVIVEXClassList&lt;MetaClass&gt;.</returns>
        public override CYVIVEXClassList<MetaClass> DefineSystemClassifications(CYVIVEXEnvironment environment)
        {
            // No classifications are defined; each call returns a new empty list, never null.
            return new CYVIVEXClassList<MetaClass>();
        }

        /// <summary>
        /// Defines the system meta classes.
        /// </summary>
        /// <param name="environment">The environment.</param>
        /// <returns>CYVIVEXClassList&lt;MetaClass&gt;.</returns>
        public override CYVIVEXClassList<MetaClass> DefineSystemMetaClasses(CYVIVEXEnvironment environment)
        {
            // No meta classes are defined; a new empty list is returned on every call.
            return new CYVIVEXClassList<MetaClass>();
        }

        /// <summary>
        /// Defines the system meta properties.
        /// </summary>
        /// <param name="environment">The environment.</param>
        /// <returns>CYVIVEXClassList&lt;MetaProperty&gt;.</returns>
        public override CYVIVEXClassList<MetaProperty> DefineSystemMetaProperties(CYVIVEXEnvironment environment)
        {
            // No meta properties are defined; a new empty list is returned on every call.
            return new CYVIVEXClassList<MetaProperty>();
        }

        /// <summary>
        /// Defines the system selective lists.
        /// </summary>
        /// <param name="environment">The environment.</param>
        /// <returns>CYVIVEXClassList&lt;SelectiveList&gt;.</returns>
        public override CYVIVEXClassList<SelectiveList> DefineSystemSelectiveLists(CYVIVEXEnvironment environment)
        {
            // No selective lists are defined; a new empty list is returned on every call.
            return new CYVIVEXClassList<SelectiveList>();
        }

        /// <summary>
        /// Updates the system content.
        /// </summary>
        /// <param name="environment">The environment.</param>
        public override void UpdateSystemContent(CYVIVEXEnvironment environment)
        {
            // Only the module record itself is written by this definitions version.
            UpdateModuleDefinition(environment);
        }

        /// <summary>
        /// Updates the module definition.
        /// </summary>
        /// <param name="environment">The environment.</param>
        protected void UpdateModuleDefinition(CYVIVEXEnvironment environment)
        {
            // Looked up by the module ID, so repeated updates work on one record rather than
            // adding another.
            BaseClass moduleBase = environment.GetSystemMetaClass(SystemObjects.Module).GetOrCreateInstance(HotSpottingModule.ID);
            moduleBase.Name = "HotSpotting";
            moduleBase.Namespace = "HotSpotting";

            int LANGUAGEINDEX_GERMAN;
            // A description is set only for languages the manager knows; with neither "de" nor
            // "en" the record is saved without one.
            if (environment.LanguageManager.TryGetLanguageIndex("de", out LANGUAGEINDEX_GERMAN))
            {
                moduleBase.SetInternationalDescription(LANGUAGEINDEX_GERMAN, "CYVIVEX HotSpotting Module. (C) Fentalin GmbH");
            }

            int LANGUAGEINDEX_ENGLISH;
            if (environment.LanguageManager.TryGetLanguageIndex("en", out LANGUAGEINDEX_ENGLISH))
            {
                moduleBase.SetInternationalDescription(LANGUAGEINDEX_ENGLISH, "CYVIVEX HotSpotting Module. (C) Fentalin GmbH");
            }

            // Saved once, after name, namespace and every available description are set.
            moduleBase.Save();
        }
    }
}
