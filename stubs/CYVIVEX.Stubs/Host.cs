// Stand-in for the CYVIVEX platform (the host: kernel, environment, object model, file system), which is the
// maker's and can't be had. It holds only the members the HotSpotting module calls, plus the constructors the
// host's part needs: an environment over a folder on disk, classes with their properties and relations, and
// documents whose files lie in that folder. It is not the platform.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using CYVIVEX.Content;
using CYVIVEX.Data;
using CYVIVEX.Document;
using CYVIVEX.Kernel;

namespace CYVIVEX.Kernel
{
    public static class CYVIVEXKernel
    {
        public static void LogException(int code, object sender, Exception exception)
        {
            Log("EXCEPTION", code, sender, exception?.GetType().Name + ": " + exception?.Message);
        }

        public static void LogDebugOutput(MethodBase method, int code, string message, object sender)
        {
            Log("DEBUG", code, sender, method?.Name + ": " + message);
        }

        public static void LogWarning(MethodBase method, int code, object sender, string message)
        {
            Log("WARNING", code, sender, method?.Name + ": " + message);
        }

        public static void ThrowAssertion(MethodBase method, int code, object sender)
        {
            Log("ASSERTION", code, sender, method?.Name);
        }

        private static void Log(string kind, int code, object sender, string text)
        {
            Console.Error.WriteLine("CYVIVEX {0} {1} {2}: {3}", kind, code, sender?.GetType().Name, text);
        }
    }

    public class CYVIVEXEnvironment
    {
        private readonly Dictionary<SystemObjects, MetaClass> m_systemClasses = new Dictionary<SystemObjects, MetaClass>();

        public CYVIVEXEnvironment(string folder, params string[] languages)
        {
            Folder = Path.GetFullPath(folder);
            FileSystem = new FileSystem(Path.Combine(Folder, "temp") + Path.DirectorySeparatorChar);
            LanguageManager = new LanguageManager(languages);
        }

        public string Folder { get; }

        public FileSystem FileSystem { get; }

        public LanguageManager LanguageManager { get; }

        public MetaClass GetSystemMetaClass(SystemObjects systemObject)
        {
            if (!m_systemClasses.TryGetValue(systemObject, out MetaClass metaClass))
            {
                m_systemClasses[systemObject] = metaClass = new MetaClass(this, systemObject.ToString());
            }
            return metaClass;
        }

        public DocumentManager GetDocumentManager()
        {
            return new DocumentManager();
        }
    }

    public class FileSystem
    {
        public FileSystem(string tempFilePath)
        {
            TempFilePath = tempFilePath;
            Directory.CreateDirectory(tempFilePath);
        }

        /// <summary>The folder for temporary files, ending in a separator.</summary>
        public string TempFilePath { get; }

        public byte[] ReadAllBytes(string path)
        {
            return File.ReadAllBytes(path);
        }

        public bool UploadFromStream(string path, Stream stream)
        {
            using (var file = File.Create(path))
            {
                stream.CopyTo(file);
            }
            return true;
        }
    }

    public class LanguageManager
    {
        private readonly string[] m_languages;

        public LanguageManager(string[] languages)
        {
            m_languages = languages;
        }

        public bool TryGetLanguageIndex(string code, out int index)
        {
            index = Array.IndexOf(m_languages, code);
            return index >= 0;
        }
    }

    public class DocumentManager
    {
        public Stream GetDocumentStream(DocumentClass document, object version)
        {
            return new MemoryStream(File.ReadAllBytes(document.DocumentFullPath()));
        }
    }

    public class MetaClass
    {
        private readonly Dictionary<Guid, BaseClass> m_instances = new Dictionary<Guid, BaseClass>();

        /// <param name="properties">The properties its instances hold, such as ANNOTATIONS and HOTSPOTS.</param>
        public MetaClass(CYVIVEXEnvironment environment, string name, params string[] properties)
        {
            Environment = environment;
            Name = name;
            Properties = properties;
        }

        public CYVIVEXEnvironment Environment { get; }

        public string Name { get; }

        public string[] Properties { get; }

        public List<Relationship> AllRelations { get; } = new List<Relationship>();

        public BaseClass CreateNewInstance(BaseClass parent = null, bool initialize = false)
        {
            return new DocumentClass(this);
        }

        public BaseClass GetOrCreateInstance(Guid id)
        {
            if (!m_instances.TryGetValue(id, out BaseClass instance))
            {
                m_instances[id] = instance = new BaseClass(this) { ID = id };
            }
            return instance;
        }
    }

    public class Relationship
    {
        public Relationship(string name, MetaClass targetTypeRight)
        {
            Name = name;
            TargetTypeRight = targetTypeRight;
        }

        public string Name { get; }

        public MetaClass TargetTypeRight { get; }
    }

    public class BaseClass
    {
        private readonly Dictionary<int, string> m_descriptions = new Dictionary<int, string>();
        private bool m_saved;

        public BaseClass(MetaClass metaClass)
        {
            MetaClass = metaClass;
        }

        public Guid ID { get; set; } = Guid.NewGuid();

        public MetaClass MetaClass { get; }

        public string Name { get; set; }

        public string Namespace { get; set; }

        public string Description { get; set; }

        public void SetInternationalDescription(int languageIndex, string text)
        {
            m_descriptions[languageIndex] = text;
        }

        public string GetInternationalDescription(int languageIndex)
        {
            m_descriptions.TryGetValue(languageIndex, out string text);
            return text;
        }

        public bool Save()
        {
            return m_saved = true;
        }

        public void Delete()
        {
            m_saved = false;
        }

        public bool IsSaved()
        {
            return m_saved;
        }
    }
}

namespace CYVIVEX.Content
{
    /// <summary>A property bag holding only the properties its MetaClass defines.</summary>
    public class ContentClass : BaseClass
    {
        private readonly Dictionary<string, object> m_values = new Dictionary<string, object>();

        public ContentClass(MetaClass metaClass) : base(metaClass)
        {
        }

        public bool TryGetValue<T>(string name, out T value)
        {
            value = m_values.TryGetValue(name, out object stored) && stored is T typed ? typed : default(T);
            return Defines(name);
        }

        public bool TrySetValue<T>(string name, T value)
        {
            if (!Defines(name))
            {
                return false;
            }
            m_values[name] = value;
            return true;
        }

        private bool Defines(string name)
        {
            return Array.IndexOf(MetaClass.Properties, name) >= 0;
        }
    }
}

namespace CYVIVEX.Document
{
    public class DocumentClass : ContentClass
    {
        private string m_base64;

        public DocumentClass(MetaClass metaClass) : base(metaClass)
        {
        }

        public string FileType { get; set; }

        public string FullPath { get; set; }

        public string LocalFullPath => DocumentFullPath();

        public bool IsLocalDoc { get; set; }

        /// <summary>The documents related to this one.</summary>
        public List<DocumentClass> Documents { get; } = new List<DocumentClass>();

        public CYVIVEXEnvironment Environment => MetaClass.Environment;

        /// <summary>How often the host's renderer was asked for a new thumbnail.</summary>
        public int ThumbnailUpdates { get; private set; }

        public string DocumentFullPath()
        {
            return string.IsNullOrEmpty(FullPath) ? Path.Combine(Environment.Folder, ID.ToString()) : FullPath;
        }

        public void AddRelation(Relationship relationship, DocumentClass document)
        {
            Documents.Add(document);
        }

        public string GetContentAsBase64()
        {
            return m_base64;
        }

        public void SetContentAsBase64(string content)
        {
            m_base64 = content;
            File.WriteAllBytes(DocumentFullPath(), Convert.FromBase64String(content));
        }

        public void SetContent(Stream stream)
        {
            Environment.FileSystem.UploadFromStream(DocumentFullPath(), stream);
        }

        public void UpdateThumbnailImage()
        {
            ThumbnailUpdates++;
        }
    }
}
