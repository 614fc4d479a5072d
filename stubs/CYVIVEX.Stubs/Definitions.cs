// Stand-in for the CYVIVEX platform's plug-in contracts, system definitions and serializer helpers, which are
// the maker's and can't be had: only what the HotSpotting module names, plus the host's step that applies a
// module's system definitions to an environment.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using CYVIVEX.Kernel;

namespace CYVIVEX.Data
{
    public enum SystemObjects
    {
        Module
    }

    public class CYVIVEXClassList<T> : List<T>
    {
    }

    public class MetaProperty
    {
    }

    public class SelectiveList
    {
    }

    public abstract class SystemDefinitionsBase
    {
        public abstract Version Version { get; }

        public abstract CYVIVEXClassList<MetaClass> DefineSystemClassifications(CYVIVEXEnvironment environment);

        public abstract CYVIVEXClassList<MetaClass> DefineSystemMetaClasses(CYVIVEXEnvironment environment);

        public abstract CYVIVEXClassList<MetaProperty> DefineSystemMetaProperties(CYVIVEXEnvironment environment);

        public abstract CYVIVEXClassList<SelectiveList> DefineSystemSelectiveLists(CYVIVEXEnvironment environment);

        public abstract void UpdateSystemContent(CYVIVEXEnvironment environment);
    }

    public interface ISystemDefinitionProvider
    {
        Guid ModuleID { get; }

        /// <summary>The host's step: applies every definition to the environment.</summary>
        void Apply(CYVIVEXEnvironment environment);
    }

    public abstract class SystemDefinitionProviderBase : ISystemDefinitionProvider
    {
        private readonly SystemDefinitionsBase[] m_definitions;

        protected SystemDefinitionProviderBase(params SystemDefinitionsBase[] definitions)
        {
            m_definitions = definitions;
        }

        public abstract Guid ModuleID { get; }

        public void Apply(CYVIVEXEnvironment environment)
        {
            foreach (var definitions in m_definitions)
            {
                // The stand-in keeps no schema: the lists are asked for, as the host does, and not stored.
                definitions.DefineSystemClassifications(environment);
                definitions.DefineSystemMetaClasses(environment);
                definitions.DefineSystemMetaProperties(environment);
                definitions.DefineSystemSelectiveLists(environment);
                definitions.UpdateSystemContent(environment);
            }
        }
    }
}

namespace CYVIVEX.Injection
{
    using CYVIVEX.Data;

    public interface ICyvivexPlugin
    {
        void Initialize(CYVIVEXEnvironment environment);

        void Terminate();

        bool Initialized();
    }

    public interface ICyvivexModule : ICyvivexPlugin
    {
        ISystemDefinitionProvider SystemDefinitionsProvider { get; }
    }
}

namespace CYVIVEX.Service
{
    public static class CYVIVEXSerializer
    {
        /// <summary>The number string with a decimal comma turned into a point and blanks removed.</summary>
        public static string CleanNumberString(string number)
        {
            return number == null ? null : Regex.Replace(number, @"\s", "").Replace(',', '.');
        }
    }
}
